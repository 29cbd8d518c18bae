/*
 * Runs one purchase-entry window with two routes into the same save call, objDB.CreatePurchase. On
 * the manual tab, picking a distributor puts its key in lblDistID and reveals stkMain. The user
 * then picks new-or-existing product mode, and switchView locks or clears the product fields to
 * match. The LostFocus handlers rerun CalcTotals, which writes tax, net rate and total into
 * labels; btnAdd_Click later parses those labels back into decimals, so the labels act as shared
 * state between calculation and save. On the import tab, validateCSV must pass the whole file
 * before ReadCSV parses it and each row is priced with the same formula and saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValneFen.DAL.Data;
using Microsoft.Win32;
using System.IO;

namespace ValriTia
{
    public partial class PurchaseReg : Window
    {
        /// <summary>
        /// Filled from the "LoggedUser" application property and passed as the user to every
        /// CreatePurchase and LogError call.
        /// </summary>
        String LogonUser = "";
        /// <summary>
        /// Created once in the constructor; every product, distributor and purchase read or write
        /// in this window goes through it.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// Holds only the manual purchases saved from this window instance, for display in grdList.
        /// Its column names must match the ones fillProductDetails writes to.
        /// </summary>
        private DataTable PurchaseDetail = new DataTable();
        /// <summary>
        /// Set when a purchase is submitted in New Product mode, so that the next switch to
        /// Existing Product reloads cmbProducts and the new product appears in it.
        /// </summary>
        bool ProductListRefreshRequired;

        /// <summary>
        /// Reads shared settings from Application.Current.Properties, binds the product and
        /// distributor combos, hides the entry panel until a distributor is chosen, and builds the
        /// PurchaseDetail schema. Any exception is swallowed, so a missing property key leaves the
        /// window open with empty combos.
        /// </summary>
        public PurchaseReg()
        {
            InitializeComponent();
            try
            {
                // Each of these three keys must already be set on the application; ToString on a
                // missing one throws and skips everything below.
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string ConnStr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(ConnStr, SqlitePath);

                // The session grid stays hidden until btnAdd_Click adds its first row.
                grdList.Visibility = Visibility.Hidden;
                DataTable dtProds = objDB.getProductsCombo();
                if (dtProds.Rows.Count > 0)
                {
                    cmbProducts.ItemsSource = dtProds.DefaultView;
                    cmbProducts.SelectedValuePath = "PKID";
                    cmbProducts.DisplayMemberPath = "ProductName";
                }

                // One DataTable view is bound to both tabs' distributor combos, so both offer the
                // same list.
                DataTable dtdist = objDB.getDistributorsCombo();
                if (dtdist.Rows.Count > 0)
                {
                    cmbDist.ItemsSource = dtdist.DefaultView;
                    cmbDist.SelectedValuePath = "PKID";
                    cmbDist.DisplayMemberPath = "DName";
                    lblDist.Content = "Click 'Add Distributor' if distributor is not in dropdown list";
                    cmbDist2.ItemsSource = dtdist.DefaultView;
                    cmbDist2.SelectedValuePath = "PKID";
                    cmbDist2.DisplayMemberPath = "DName";
                    lblDist2.Content = "Click 'Add Distributor' if distributor is not in dropdown list";
                }
                else
                {
                    // With no distributors, only the manual tab gets this prompt; lblDist2 stays
                    // empty.
                    lblDist.Content = "Please add distributor before purchasing.";
                }

                // The product picker is shown only in Existing Product mode, and stkMain only
                // after cmbDist_SelectionChanged fires.
                blkProducts.Visibility = Visibility.Hidden;
                cmbProducts.Visibility = Visibility.Hidden;
                stkMain.Visibility = Visibility.Hidden;

                // Eleven columns in the order fillProductDetails fills them: strings, an int
                // quantity and decimal amounts and GST percentages.
                PurchaseDetail.Columns.Add("ProductName", typeof(string));
                PurchaseDetail.Columns.Add("BatchNo", typeof(string));
                PurchaseDetail.Columns.Add("Qty", typeof(int));
                PurchaseDetail.Columns.Add("MRP", typeof(decimal));
                PurchaseDetail.Columns.Add("DiscountAmt", typeof(decimal));
                PurchaseDetail.Columns.Add("StateGstP", typeof(decimal));
                PurchaseDetail.Columns.Add("CenterGstP", typeof(decimal));
                PurchaseDetail.Columns.Add("TaxAmount", typeof(decimal));
                PurchaseDetail.Columns.Add("NetRate", typeof(decimal));
                PurchaseDetail.Columns.Add("TotalAmt", typeof(decimal));
                PurchaseDetail.Columns.Add("ExpDate", typeof(String));
                PurchaseDetail.AcceptChanges();

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Transaction Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Copies the bundled CSV template to a path the user chooses, so that imports start from
        /// the expected column layout.
        /// </summary>
        private void btnTemplateFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resolved against the process's current directory, so the template is found only
                // when the app runs from a folder that contains AppData.
                string StrFile = Environment.CurrentDirectory + "\\AppData\\PurchasesTemplate.csv";
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                // Set filter for file extension and default file extension 
                dlg.DefaultExt = ".csv";
                dlg.Filter = "Microsoft Excel CSV files (*.csv)|*.csv";
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    if (dlg.FileName != null && dlg.FileName.Length > 0)
                    {
                        // The dialog has already asked before an existing file is replaced, so
                        // File.Copy overwrites it.
                        File.Copy(StrFile, dlg.FileName, true);
                        MessageBox.Show("Microsoft Excel CSV template file has been saved at " + dlg.FileName, "File Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Please provide a file name to proceed.", "Select File", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Transaction Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Switches between New Product (index 0) and Existing Product (index 1). It shows or hides
        /// the product picker and locks or clears the product fields through switchView.
        /// </summary>
        private void cmbExisting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbExisting.SelectedIndex == 1)
                {
                    blkProducts.Visibility = Visibility.Visible;
                    cmbProducts.Visibility = Visibility.Visible;
                    switchView(false);
                    // The flag is set by btnAdd_Click in New Product mode. Reloading here picks up
                    // products created since the window opened.
                    if (ProductListRefreshRequired == true)
                    {
                        DataTable dtProds = objDB.getProductsCombo();
                        if (dtProds.Rows.Count > 0)
                        {
                            cmbProducts.ItemsSource = dtProds.DefaultView;
                            cmbProducts.SelectedValuePath = "PKID";
                            cmbProducts.DisplayMemberPath = "ProductName";
                        }
                    }
                }
                else
                {
                    // SelectedIndex="0" in the XAML raises this event while the window is still
                    // loading, before later-declared controls are assigned. The null check stops
                    // that first call from touching them.
                    if (cmbProducts != null && blkProducts != null)
                    {
                        blkProducts.Visibility = Visibility.Hidden;
                        cmbProducts.Visibility = Visibility.Hidden;
                        switchView(true);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Fills the form from the chosen product's stored details. Identity fields stay read-only,
        /// while GST and price remain editable for this purchase.
        /// </summary>
        private void cmbProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // After the ItemsSource is rebound, SelectedValue can be null; ToString then
                // throws and the empty catch ignores the event.
                String StrPKID = cmbProducts.SelectedValue.ToString();
                DataTable dtProduct = objDB.getProductDetails(StrPKID);
                if (dtProduct.Rows.Count > 0)
                {
                    // Locking before filling keeps the name, packing, company, code and HSN fixed
                    // to the stored product; switchView(false) does not clear the text.
                    switchView(false);
                    txtProduct.Text = dtProduct.Rows[0]["PName"].ToString();
                    txtPacking.Text = dtProduct.Rows[0]["Packing"].ToString();
                    txtCompany.Text = dtProduct.Rows[0]["Company"].ToString();
                    lblPCode.Content = dtProduct.Rows[0]["PCode"].ToString();
                    txtCGst.Text = dtProduct.Rows[0]["CenterGstP"].ToString();
                    txtSGst.Text = dtProduct.Rows[0]["StateGstP"].ToString();
                    // CalcTotals is not called here, so the tax and total labels update only on
                    // the next LostFocus of a GST, price, quantity or discount box.
                    txtMRP.Text = dtProduct.Rows[0]["MRP"].ToString();
                    String StrHSN = dtProduct.Rows[0]["HSN"].ToString();
                    // The HSN flag is stored as a string; any case of "Y" ticks the box and
                    // anything else clears it.
                    if (StrHSN.ToUpper() == "Y")
                    {
                        chkHSN.IsChecked = true;
                    }
                    else
                    {
                        chkHSN.IsChecked = false;
                    }
                }
                else
                {
                    // An unknown key falls back to an empty, editable form, as if New Product were
                    // chosen.
                    switchView(true);
                }

            }
            catch (Exception) { }

        }

        /// <summary>
        /// With isNew true, enables the product identity fields and clears every entry field and
        /// computed label, giving a blank form. With false, only disables the identity fields and
        /// leaves all values as they are.
        /// </summary>
        private void switchView(bool isNew)
        {
            if (isNew == true)
            {
                txtProduct.IsEnabled = true;
                txtPacking.IsEnabled = true;
                txtCompany.IsEnabled = true;
                lblPCode.IsEnabled = true;
                chkHSN.IsEnabled = true;
                txtProduct.Text = "";
                txtPacking.Text = "";
                txtCompany.Text = "";
                lblPCode.Content = "";
                txtSGst.Text = "";
                txtCGst.Text = "";
                txtMRP.Text = "";
                lblNetRate.Content = "";
                lblTotalAmt.Content = "";
                lblTax.Content = "";
                txtBatch.Text = "";
                txtQty.Text = "";
                dtExpiry.Text = "";
                chkHSN.IsChecked = false;
                lblTaxAmt.Content = "";
                txtDisc.Text = "";
                txtReQty.Text = "";
                txtPO.Text = "";

            }
            else
            {
                // Only the five identity controls are locked; GST, price, batch, quantity, expiry,
                // discount, re-order and PO stay editable.
                txtProduct.IsEnabled = false;
                txtPacking.IsEnabled = false;
                txtCompany.IsEnabled = false;
                lblPCode.IsEnabled = false;
                chkHSN.IsEnabled = false;
            }
        }

        /// <summary>
        /// Validates the form, saves one purchase through CreatePurchase, then adds the same values
        /// to the session grid. The form is not cleared afterwards, so pressing Add again submits
        /// the same data again.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String IsNewProd = "N";
                String IsHSN = "N";
                String PopLog = "Purchase added";
                String PopLogDesc = "";
                // The mode combo decides whether the save is marked as a new product ("Y") or an
                // existing one ("N").
                if (cmbExisting.SelectedIndex == 0)
                {
                    IsNewProd = "Y";
                    PopLogDesc = PopLogDesc + "New Product ";
                    // Set before validation, so even a rejected or failed save in New mode causes
                    // a product list reload on the next switch to Existing.
                    ProductListRefreshRequired = true;
                }
                else
                {
                    PopLogDesc = PopLogDesc + "Existing Product ";
                }
                if (chkHSN.IsChecked == true)
                {
                    IsHSN = "Y";
                }
                if (isFormReady() == true)
                {
                    // The log text takes its amount from lblTotalAmt, so it shows whatever
                    // CalcTotals last computed.
                    PopLogDesc = PopLogDesc + "Purchased " + txtQty.Text.Trim() + " " + txtProduct.Text.Trim() + " from " + 
                        txtCompany.Text.Trim() + " for amount " + lblTotalAmt.Content.ToString().Trim();
                    // An empty discount box is saved as 0, while the other numeric boxes are
                    // required by isFormReady.
                    decimal disc = 0;
                    if (txtDisc.Text.Trim().Length > 0)
                    {
                        disc = Convert.ToDecimal(txtDisc.Text.Trim());
                    }
                    String reQty = txtReQty.Text.Trim();
                    String pcode = "";
                    // New products have an empty code label, so an empty string is passed as the
                    // product code.
                    if (lblPCode.Content != null)
                    {
                        pcode = lblPCode.Content.ToString().Trim();
                    }

                    // An empty GST box counts as 0, as in CalcTotals; isFormReady needs only one.
                    if (txtSGst.Text.Trim().Length == 0) { txtSGst.Text = "0"; }
                    if (txtCGst.Text.Trim().Length == 0) { txtCGst.Text = "0"; }
                    // Net rate, total and tax amount are parsed from labels that only CalcTotals
                    // fills. If it has not run since the form was cleared, those labels are empty,
                    // Convert.ToDecimal throws, and the outer catch shows the error. The
                    // distributor key comes from lblDistID, which a distributor combo selection
                    // sets.
                    if (objDB.CreatePurchase(pcode, txtBatch.Text.Trim(), Convert.ToInt32(txtQty.Text.Trim()), Convert.ToDecimal(txtMRP.Text.Trim()),
                        disc, Convert.ToDecimal(txtSGst.Text.Trim()), Convert.ToDecimal(txtCGst.Text.Trim()),
                        Convert.ToDecimal(lblNetRate.Content.ToString().Trim()), Convert.ToDecimal(lblTotalAmt.Content.ToString().Trim()),
                        dtExpiry.Text.Trim(), Convert.ToDecimal(lblTaxAmt.Content.ToString().Trim()), Convert.ToInt32(lblDistID.Content.ToString().Trim()),
                        LogonUser, IsNewProd, txtProduct.Text.Trim(), txtPacking.Text.Trim(), IsHSN, txtCompany.Text.Trim(), PopLog, PopLogDesc, reQty, txtPO.Text.Trim()) == true)
                    {
                        MessageBox.Show("Purchase completed and added to the system", "Transaction Success", MessageBoxButton.OK, MessageBoxImage.Information);
                        // The array order must match the index order fillProductDetails reads:
                        // name, batch, qty, price, discount, SGST, CGST, tax, net rate, total and
                        // expiry.
                        fillProductDetails(new string[] {txtProduct.Text.Trim(), txtBatch.Text.Trim(), txtQty.Text.Trim(),txtMRP.Text.Trim(),disc.ToString(),
                                txtSGst.Text.Trim(),txtCGst.Text.Trim(),lblTaxAmt.Content.ToString().Trim(), lblNetRate.Content.ToString().Trim(),
                                lblTotalAmt.Content.ToString().Trim(), dtExpiry.Text.Trim()});
                        // Rebinding after each add keeps the grid pointed at the growing
                        // PurchaseDetail table.
                        if (PurchaseDetail.Rows.Count > 0)
                        {
                            grdList.Visibility = Visibility.Visible;
                            grdList.ItemsSource = PurchaseDetail.DefaultView;
                        }
                        else
                        {
                            grdList.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        MessageBox.Show("There was an error in completing the Purchase", "Transaction Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Transaction Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Collects the label of every empty required field into a single warning, so the user sees
        /// all gaps at once. Returns false if any field is empty. Only emptiness is checked;
        /// numeric format problems surface later as conversion errors in btnAdd_Click.
        /// </summary>
        private Boolean isFormReady()
        {
            String MissingText = "";
            bool bRes = true;
        
            try
            {
                if (txtPO.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "PO # \n";
                }
                if (txtBatch.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Batch No \n";
                }
                if (txtQty.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Quantity \n";
                }
                if (dtExpiry.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Expiry Date \n";
                } 
                if (txtProduct.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Product Name \n";
                }
                if (txtPacking.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Packing \n";
                }
                // GST counts as present when either box has text, so a purchase with only State or
                // only Center GST passes.
                if(txtSGst.Text.Trim().Length ==0 && txtCGst.Text.Trim().Length ==0)
                {
                    MissingText = MissingText + "State or Center GST or Both \n";
                }
                if (txtCompany.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Company \n";
                }
                if (txtMRP.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Price/Rate \n";
                }
                if (txtReQty.Text.Trim().Length == 0)
                {
                    MissingText = MissingText + "Minimum quantity level for re-order \n";
                }
                // For example, an empty batch and empty quantity give "Batch No \nQuantity \n", a
                // non-empty list, so the result is false and the warning lists both.
                if(MissingText.Length >0)
                {
                    bRes = false;
                    MessageBox.Show("Please enter required information as below: \n" + MissingText, 
                        "Missing required information", MessageBoxButton.OK, MessageBoxImage.Warning);
                }                
            }
            catch (Exception ex)
            {
                // On an exception the message goes to the distributor label, and bRes keeps
                // whatever value it had, which is true unless a missing field was already found.
                lblDist.Content = "Error: " + ex.Message;
            }
            return bRes;
        }

        /// <summary>
        /// Adds one saved purchase to PurchaseDetail from a string array in the fixed order
        /// btnAdd_Click builds. Numeric fields are parsed back from their display strings, and a
        /// parse failure is shown in a message box without adding the row.
        /// </summary>
        private void fillProductDetails(String[] rowDetails)
        {
            try
            {
                DataRow newRow = PurchaseDetail.NewRow();
                newRow["ProductName"] = rowDetails[0];
                newRow["BatchNo"] = rowDetails[1];
                // DataTable column lookup ignores case, so "QTY" reaches the "Qty" column.
                newRow["QTY"] = Convert.ToInt32(rowDetails[2]);
                newRow["MRP"] = Convert.ToDecimal(rowDetails[3]);
                newRow["DiscountAmt"] = Convert.ToDecimal(rowDetails[4]);
                newRow["StateGstP"] = Convert.ToDecimal(rowDetails[5]);
                newRow["CenterGstP"] = Convert.ToDecimal(rowDetails[6]);
                newRow["TaxAmount"] = Convert.ToDecimal(rowDetails[7]);
                newRow["NetRate"] = Convert.ToDecimal(rowDetails[8]);
                newRow["TotalAmt"] = Convert.ToDecimal(rowDetails[9]);
                newRow["ExpDate"] = rowDetails[10];
                PurchaseDetail.Rows.Add(newRow);
                // Committing each row keeps the table free of pending changes; the grid displays
                // it either way.
                PurchaseDetail.AcceptChanges();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Stores the selected distributor's key for btnAdd_Click and reveals the entry panel the
        /// first time a distributor is chosen.
        /// </summary>
        private void cmbDist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebinding the list clears the selection, and with it the stored key.
            lblDistID.Content = cmbDist.SelectedValue?.ToString();
            if (stkMain.Visibility != Visibility.Visible)
            {
                stkMain.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Accepts only digits and '.' for the percentage and price boxes; e.Handled drops any
        /// other character. Only the first character of each input chunk is tested, and a second
        /// dot is not blocked, so a value such as "1.2.3" reaches CalcTotals, whose
        /// Convert.ToDecimal failure is reported on lblDist.
        /// </summary>
        private void txtSGst_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if (!(Char.IsDigit(ch) || ch == '.'))
            {
                e.Handled = true;
            }
        }

        private void txtCGst_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if (!(Char.IsDigit(ch) || ch == '.'))
            {
                e.Handled = true;
            }
        }

        private void txtMRP_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if (!(Char.IsDigit(ch) || ch == '.'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Quantity accepts digits only, with no sign or decimal point.
        /// </summary>
        private void txtQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if (!Char.IsDigit(ch))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared by the Add Distributor buttons on both tabs. Opens admDistributors modally, then
        /// reloads both tabs' distributor combos if that window reports an addition. All status
        /// text goes to lblDist.
        /// </summary>
        private void btnDist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                admDistributors objWin = new admDistributors();
                objWin.ShowDialog();
                // popDistAdded is read after ShowDialog returns; while false, the list is left as
                // it was.
                if (objWin.popDistAdded == true)
                {
                    DataTable dtdist = objDB.getDistributorsCombo();
                    if (dtdist.Rows.Count > 0)
                    {
                        cmbDist.ItemsSource = dtdist.DefaultView;
                        cmbDist.SelectedValuePath = "PKID";
                        cmbDist.DisplayMemberPath = "DName";
                        cmbDist2.ItemsSource = dtdist.DefaultView;
                        cmbDist2.SelectedValuePath = "PKID";
                        cmbDist2.DisplayMemberPath = "DName";
                        lblDist.Content = "Distributor has been added to dropdown list";
                    }
                    else
                    {
                        lblDist.Content = "Please add distributor before purchasing.";
                    }
                }
                else
                {
                    lblDist.Content = "Distributor was not added";
                }

            }
            catch (Exception ex)
            {
                lblDist.Content = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Computes tax, net unit rate and line total from the GST, price, quantity and discount
        /// boxes, and writes them into the labels that btnAdd_Click later saves. Blank boxes count
        /// as zero. For example, SGST 6, CGST 6, price 100, qty 3 and discount 10 give rate 12, tax
        /// 12, net 112, total 336, less 33.6, so lblTotalAmt shows 302.4.
        /// </summary>
        private void CalcTotals()
        {
            decimal SGp = 0;
            decimal CGp = 0, mrp = 0;
            int Qty = 0;
            decimal discount = 0;

            try
            {
                if (txtCGst.Text.Trim().Length > 0)
                {
                    CGp = Convert.ToDecimal(txtCGst.Text.Trim());
                }
                if (txtSGst.Text.Trim().Length > 0)
                {
                    SGp = Convert.ToDecimal(txtSGst.Text.Trim());
                }

                if (txtQty.Text.Trim().Length > 0)
                {
                    // The same whole-number range as the quantity the save converts with ToInt32.
                    Qty = Convert.ToInt32(txtQty.Text.Trim());
                }
                if (txtDisc.Text.Trim().Length > 0)
                {
                    discount = Convert.ToDecimal(txtDisc.Text.Trim());
                }

                // The two GST percentages are simply added, and the tax is that combined
                // percentage of the unit price.
                decimal Rate = SGp + CGp;
                if (txtMRP.Text.Trim().Length > 0)
                {
                    mrp = Convert.ToDecimal(txtMRP.Text.Trim());
                }
                // With no positive price, only the tax percentage is shown and the amount labels
                // are blanked, so a save attempt then fails to parse them.
                if (mrp > 0)
                {
                    decimal TaxAmt = (mrp * Rate) / 100;
                    decimal NetTotal = mrp + TaxAmt;
                    lblTax.Content = Rate.ToString() + " %";
                    lblTaxAmt.Content = TaxAmt.ToString().Trim();
                    lblNetRate.Content = NetTotal.ToString().Trim();
                    // Without a quantity the unit tax and net rate still display, but the total is
                    // blanked.
                    if (Qty > 0)
                    {
                        decimal Total = (Qty * NetTotal);
                        // The discount is a percentage of the whole line total after tax, not of
                        // the unit price.
                        if (discount > 0)
                        {
                            decimal subTotal = (discount * Total) / 100;
                            Total = Total - subTotal;
                        }
                        lblTotalAmt.Content = Total.ToString().Trim();
                    }
                    else
                    {
                        lblTotalAmt.Content = "";
                    }
                }
                else
                {
                    lblTax.Content = Rate.ToString() + "%";
                    lblNetRate.Content = "";
                    lblTotalAmt.Content = "";
                    lblTaxAmt.Content = "";
                }
            }
            catch (Exception ex)
            {
                // Calculation errors are shown on the distributor label, because this window has
                // no other status area.
                lblDist.Content = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Each GST, price, quantity and discount box recalculates when it loses focus, so the
        /// totals reflect the last box the user left.
        /// </summary>
        private void txtSGst_LostFocus(object sender, RoutedEventArgs e)
        {
            CalcTotals();
        }

        private void txtCGst_LostFocus(object sender, RoutedEventArgs e)
        {
            CalcTotals();
        }

        private void txtMRP_LostFocus(object sender, RoutedEventArgs e)
        {
            CalcTotals();
        }

        private void txtQty_LostFocus(object sender, RoutedEventArgs e)
        {
            CalcTotals();
        }

        private void txtDisc_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if (!(Char.IsDigit(ch) || ch == '.'))
            {
                e.Handled = true;
            }
        }

        private void txtDisc_LostFocus(object sender, RoutedEventArgs e)
        {
            CalcTotals();
        }

        /// <summary>
        /// Clears the entry form through switchView(true) and unlocks the identity fields, but
        /// leaves the mode combo and session grid unchanged.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            switchView(true);
        }

        /// <summary>
        /// The re-order level box takes digits only; the value is passed as a string and not
        /// included in CalcTotals.
        /// </summary>
        private void txtReQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if (!Char.IsDigit(ch))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects the import tab's distributor in the manual tab's combo too, whose selection
        /// sets lblDistID, the label the manual save reads, so the manual save goes to the
        /// distributor that tab shows; it also reveals the manual entry panel. The import itself
        /// reads cmbDist2.SelectedValue directly.
        /// </summary>
        private void cmbDist2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmbDist.SelectedValue = cmbDist2.SelectedValue;
            if (stkMain.Visibility != Visibility.Visible)
            {
                stkMain.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Imports purchases from a CSV file: a distributor must be selected, the whole file must
        /// pass validateCSV, and then each parsed row is priced and saved on its own. Rows whose
        /// save returns false are counted, and the total is reported at the end. Exceptions are
        /// logged through objDB.LogError and shown.
        /// </summary>
        private void btnFileImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cmbDist2.SelectedValue != null)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "Microsoft Excel CSV files (*.csv)|*.csv";
                    dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    dlg.Multiselect = false;
                    if (dlg.ShowDialog() == true)
                    {
                        lblFile.Content = dlg.FileName;
                        // Validation reads the whole file first; a single bad row stops the import
                        // before anything is saved.
                        if (validateCSV(dlg.FileName) == true)
                        {
                            List<PurchaseItem> PurchaseItems = ReadCSV(dlg.FileName);
                            int lineCountSuccess = 0;
                            int lineCountFail = 0;
                            if (PurchaseItems != null && PurchaseItems.Count > 0)
                            {
                                // The grid shows every parsed row before saving starts, so it
                                // lists rows whether or not their save later succeeds.
                                grdList2.ItemsSource = PurchaseItems;
                                decimal SGp = 0;
                                decimal CGp = 0, mrp = 0;
                                Int32 Qty = 0;
                                decimal discount = 0;
                                decimal TaxAmt = 0;
                                decimal Rate = 0;
                                decimal NetTotal = 0;
                                decimal FinalTotal = 0;
                                // Each row uses the CalcTotals formula with the discount always
                                // applied. For example, price 50, SGST 2.5, CGST 2.5, qty 10 and
                                // discount 5 give tax 2.5, net 52.5, total 525, less 26.25, which
                                // is 498.75.
                                foreach (PurchaseItem itm in PurchaseItems)
                                {
                                    SGp = itm.StateGst;
                                    CGp = itm.CentreGst;
                                    mrp = itm.Price;
                                    Qty = itm.Quantity;
                                    discount = itm.DiscPercent;
                                    Rate = SGp + CGp;
                                    TaxAmt = (mrp * Rate) / 100;
                                    NetTotal = mrp + TaxAmt;
                                    FinalTotal = Qty * NetTotal;
                                    decimal subTotal = (discount * FinalTotal) / 100;
                                    FinalTotal = FinalTotal - subTotal;

                                    String PopLog = "Purchase added";
                                    String IsNewProd = "Y";
                                    // A product counts as existing when the lookup by name and
                                    // company returns a non-empty code. That code is then passed
                                    // to the save and the row is marked "N".
                                    String pcode = objDB.getProductCodeIfExists(itm.ProdName, itm.Company);
                                    if (pcode.Length > 0)
                                    {
                                        IsNewProd = "N";
                                    }
                                    String PopLogDesc = (IsNewProd == "Y" ? "New Product" : "Existing Product") + " purchased (CSV File import) " + Qty.ToString() + " " + itm.ProdName + " from " + itm.Company + " for amount " + FinalTotal.ToString();
                                    // The same CreatePurchase signature as the manual save, with
                                    // the re-order quantity passed as text.
                                    if (objDB.CreatePurchase(pcode, itm.BatchNo.Trim(), itm.Quantity, itm.Price,
                                            itm.DiscPercent, itm.StateGst, itm.CentreGst,
                                            NetTotal, FinalTotal,
                                            itm.ExpiryDate, TaxAmt, Convert.ToInt32(cmbDist2.SelectedValue.ToString()),
                                            LogonUser, IsNewProd, itm.ProdName, itm.Packing, itm.IsHSN, itm.Company, PopLog, 
                                            PopLogDesc, itm.ReOrderQty.ToString(), itm.PO) == true)
                                    {
                                        lineCountSuccess += 1;
                                    }
                                    else { 
                                        lineCountFail += 1; 
                                    }
                                }
                                // Full success needs every parsed row to have saved; otherwise the
                                // number of rows whose save returned false is reported.
                                if (lineCountSuccess == PurchaseItems.Count)
                                {
                                    MessageBox.Show("All the lines in the file have been imported in purchases.", "Purchase import successful", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                else
                                {
                                    MessageBox.Show(lineCountFail.ToString() + " lines in the file had error in data and were not imported in purchases.", "Purchase import successful", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select a file to import", "Select file",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Please select distributor for this purchase. If it is not in the dropdown list, then add it before proceeding further.", "Add Distributor",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
                    
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "PurchaseReg", "btnFileImport", LogonUser);
                MessageBox.Show("Error: " + ex.Message, "Transaction Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Parses each non-header line into a PurchaseItem, passing its thirteen comma-separated
        /// fields in file order to AddItem, with the quantity, the four decimal columns and the
        /// re-order quantity converted first. It expects validateCSV to have accepted the file. A
        /// parse error is logged and ends reading, returning the items parsed up to that point.
        /// </summary>
        public List<PurchaseItem> ReadCSV(String fileName)
        {
            List<PurchaseItem> PurchaseItems = new List<PurchaseItem>();

            try
            {
                // Path.ChangeExtension forces a ".csv" extension, so the file read is the chosen
                // path with that extension.
                string[] csvlines = File.ReadAllLines(Path.ChangeExtension(fileName, ".csv"));
                for (int i = 0; i < csvlines.Length; i++)
                {
                    string[] parts = csvlines[i].Split(',');
                    // Any line whose first field is "ProdName", in any letter case, is treated as
                    // a header row and skipped, wherever it occurs.
                    if (parts[0].ToUpper() != "PRODNAME")
                    {
                        PurchaseItem item = new PurchaseItem();
                        // Fields are split on every comma with no quote handling, so each line
                        // must have at least thirteen fields in the template's order.
                        item.AddItem(parts[0], parts[1], parts[2], parts[3], parts[4], Convert.ToInt16(parts[5]),
                            Convert.ToDecimal(parts[6]), Convert.ToDecimal(parts[7]), Convert.ToDecimal(parts[8]),
                            Convert.ToDecimal(parts[9]), parts[10], parts[11], Convert.ToInt16(parts[12]));
                        PurchaseItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "PurchaseReg", "ReadCSV", LogonUser);
            }
            return PurchaseItems;
        }

        /// <summary>
        /// Checks every non-header line of the file and builds one error report listing the empty
        /// or malformed fields of each line. Returns true only when no line produced an error.
        /// Expected columns: 0 product name, 1 batch, 2 PO, 3 company, 4 packing, 5 quantity, 6
        /// price, 7 discount, 8 Centre GST, 9 State GST, 10 HSN flag, 11 expiry date, 12 re-order
        /// quantity.
        /// </summary>
        internal bool validateCSV(String fileName)
        {
            bool bRes = false;
            String MissingData = "";
            String FinalMessage = "";
            try
            {
                string[] csvlines = File.ReadAllLines(Path.ChangeExtension(fileName, ".csv"));
                for (int i = 0; i < csvlines.Length; i++)
                {
                    string[] parts = csvlines[i].Split(',');
                    if (parts[0].ToUpper() != "PRODNAME")
                    {
                        // String.Split never yields null entries, so in practice these tests catch
                        // only empty fields.
                        if (parts[0] == null || parts[0] == "")
                        {
                            MissingData = MissingData + "Product Name,";
                        }
                        if (parts[1] == null || parts[1] == "")
                        {
                            MissingData = MissingData + "Batch No,";
                        }
                        if (parts[2] == null || parts[2] == "")
                        {
                            MissingData = MissingData + "PO No,";
                        }
                        if (parts[3] == null || parts[3] == "")
                        {
                            MissingData = MissingData + "Company,";
                        }
                        if (parts[4] == null || parts[4] == "")
                        {
                            MissingData = MissingData + "Packing,";
                        }
                        if (parts[10] == null || parts[10] == "")
                        {
                            MissingData = MissingData + "Is HSN,";
                        }
                        if (parts[5] == null || parts[5] == "")
                        {
                            MissingData = MissingData + "Quantity,";
                        }
                        else
                        {
                            if (!IsInteger(parts[5]))
                            {
                                MissingData = MissingData + "Quantity must be a Number,";
                            }
                            else
                            {
                                // Convert.ToInt16 succeeds here because IsInteger just accepted
                                // the same text, so only a quantity below 1 is reported.
                                if (Convert.ToInt16(parts[5]) < 1)
                                {
                                    MissingData = MissingData + "Quantity must be at least 1,";
                                }
                            }
                        }
                        if (parts[6] == null || parts[6] == "")
                        {
                            MissingData = MissingData + "Price,";
                        }
                        else
                        {
                            if (!IsDecimal(parts[6]))
                            {
                                MissingData = MissingData + "Price must be a Decimal Point Number,";
                            }
                            else
                            {
                                // A price below 1 is rejected even though it is a valid decimal,
                                // for example 0.50.
                                if (Convert.ToDecimal(parts[6]) < 1)
                                {
                                    MissingData = MissingData + "Price must be at least 1 Rupee,";
                                }
                            }
                        }
                        if (parts[7] == null || parts[7] == "")
                        {
                            MissingData = MissingData + "Discount Percent,";
                        }
                        else
                        {
                            // Discount and GST values are checked only for format; negative
                            // numbers or percentages above 100 pass.
                            if (!IsDecimal(parts[7]))
                            {
                                MissingData = MissingData + "Discount Percent must be a Decimal Point Number,";
                            }
                        }
                        if (parts[8] == null || parts[8] == "")
                        {
                            MissingData = MissingData + "Centre GST,";
                        }
                        else
                        {
                            if (!IsDecimal(parts[8]))
                            {
                                MissingData = MissingData + "Centre GST must be a Decimal Point Number,";
                            }
                        }
                        if (parts[9] == null || parts[9] == "")
                        {
                            MissingData = MissingData + "State GST,";
                        }
                        else
                        {
                            if (!IsDecimal(parts[9]))
                            {
                                MissingData = MissingData + "State GST must be a Decimal Point Number,";
                            }
                        }
                        if (parts[11] == null || parts[11] == "")
                        {
                            MissingData = MissingData + "Expiry Date,";
                        }
                        else
                        {
                            // The expiry date is tested with DateTime.Parse under the current
                            // culture, and the raw text is passed to the save unchanged.
                            if (!IsValidDate(parts[11]))
                            {
                                MissingData = MissingData + "Expiry Date is not in correct format,";
                            }
                        }
                        // These two messages have no trailing comma because they are always the
                        // last ones added for a line.
                        if (parts[12] == null || parts[12] == "")
                        {
                            MissingData = MissingData + "Re-Order Quantity";
                        }
                        else
                        {
                            if (!IsInteger(parts[12]))
                            {
                                MissingData = MissingData + "Re-Order Quantity must be a Number";
                            }
                        }
                    }
                    // The index counts from zero and includes the header. With a header row, the
                    // first data line is reported as "Line: 1".
                    if (MissingData.Length > 0)
                    {
                        MissingData = "\nLine: " + i.ToString() + " - " + MissingData;
                    }
                    // Drops the comma after the last field name, so "Batch No,Quantity," becomes
                    // "Batch No,Quantity".
                    if (MissingData.EndsWith(",") == true)
                    {
                        MissingData = MissingData.Remove(MissingData.Length - 1);
                    }
                    FinalMessage = FinalMessage + MissingData;
                    // Reset for each line, so every line's errors appear under their own "Line:"
                    // prefix.
                    MissingData = "";
                }
            }
            catch (Exception ex)
            {
                // Read or indexing errors, such as a line with fewer than thirteen fields, are
                // logged and stop the scan; they are reported with the errors gathered from
                // earlier lines, so the file is not imported.
                objDB.LogError(ex, "validateCSV", "btnFileImport", LogonUser);
                FinalMessage = FinalMessage + "\n" + ex.Message;
            }
            // Any collected text fails the whole file and shows the report, so nothing is
            // imported.
            if (FinalMessage.Length > 0)
            {
                bRes = false;
                MessageBox.Show("Please enter correct data in following rows:\n" + FinalMessage + "\n\nPurchases in the file were not imported.",
                    "Errors in file", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Accepts text that Convert.ToInt16 parses, which means whole numbers from -32768 to
        /// 32767. For example, "40000" is rejected because the conversion overflows and throws.
        /// </summary>
        internal bool IsInteger(String IntVal)
        {
            try
            {
                Int16 inRes = Convert.ToInt16(IntVal);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts text that Convert.ToDecimal parses under the current culture; any exception
        /// means false.
        /// </summary>
        internal bool IsDecimal(String StrVal)
        {
            try
            {
                Decimal StrRes = Convert.ToDecimal(StrVal);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts any text DateTime.Parse understands under the current culture, so the accepted
        /// date layout depends on the machine's regional settings.
        /// </summary>
        internal bool IsValidDate(String StrVal)
        {
            try
            {
                DateTime StrRes = DateTime.Parse(StrVal);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
