/*
 * Finds a sale by a ten-character phone or invoice number and turns the quantities typed into the
 * Return column into a return invoice. A single match fills the header and loads the invoice lines
 * into tblDetail, which every later handler shares. Several matches go to grdPop instead, where
 * Enter or a double-click feeds the picked invoice number back through the same search. Cell edits
 * write the return quantity and line total straight into tblDetail, and the focus and current-cell
 * handlers re-add the totals into the labels. Saving reads those labels back and sends them with
 * tblDetail to create the return.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValneFen.DAL.Data;

namespace ValriTia
{
    public partial class SalesReturn : Window
    {
        /// <summary>
        /// Backs cmbSearch: SearchID is the value handed to SearchInvoices and SearchText is what
        /// the user sees. Row order matters, because index 1 is used elsewhere to mean INVOICE.
        /// </summary>
        private DataTable SearchByList = new DataTable();
        private DBSQL objDB;
        private string LogonUser = "";
        /// <summary>
        /// Lines of the single matched invoice. It is bound to grdList and edited in place, read by
        /// the totals handlers and passed whole to CreateInvoiceReturn. It stays null until a
        /// search finds exactly one invoice.
        /// </summary>
        private DataTable tblDetail;
        /// <summary>
        /// Last row whose cell edit was ending, kept so CurrentCellChanged can end that row's edit
        /// before summing. Once set it is never cleared.
        /// </summary>
        private DataRowView rowBeingEdited;

        public SalesReturn()
        {
            InitializeComponent();
            SearchByList.Columns.Add("SearchID",   typeof(string));
            SearchByList.Columns.Add("SearchText", typeof(string));
            DataRow dr1 = SearchByList.NewRow(); dr1["SearchID"] = "PHONE";   dr1["SearchText"] = "Phone Number";  SearchByList.Rows.Add(dr1);
            DataRow dr2 = SearchByList.NewRow(); dr2["SearchID"] = "INVOICE"; dr2["SearchText"] = "Invoice Number"; SearchByList.Rows.Add(dr2);
            SearchByList.AcceptChanges();
            cmbSearch.ItemsSource       = SearchByList.DefaultView;
            cmbSearch.SelectedValuePath = "SearchID";
            cmbSearch.DisplayMemberPath = "SearchText";
            cmbSearch.SelectedIndex     = 0;

            // All three application properties must be set before this window is built, because a
            // missing one makes ToString throw on null here.
            string SQLitepath = Application.Current.Properties["SqlitePath"].ToString();
            string DBconn     = Application.Current.Properties["DbConnStr"].ToString();
            LogonUser         = Application.Current.Properties["LoggedUser"].ToString();
            objDB             = new DBSQL(DBconn, SQLitepath);
            // The header, the Save button and the pick list stay hidden until a search decides
            // which of them applies.
            stkHeader.Visibility       = Visibility.Collapsed;
            btnSalesReturn.Visibility  = Visibility.Collapsed;
            stkList.Visibility         = Visibility.Collapsed;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { txtSearch.TabIndex = 0; txtSearch.Focus(); }
            catch (Exception) { }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable tblData = new DataTable();
                string strSearch  = txtSearch.Text.Trim();
                // Both search kinds need exactly ten characters after trimming, for example a
                // phone number 9876543210. Any other length shows the warning below without
                // querying.
                if (strSearch.Length == 10)
                {
                    string searchType = cmbSearch.SelectedValue.ToString().Trim();
                    tblData      = objDB.SearchInvoices(searchType.Trim(), strSearch.Trim());
                    if (tblData.Rows.Count == 0)
                    {
                        stkHeader.Visibility      = Visibility.Collapsed;
                        btnSalesReturn.Visibility = Visibility.Collapsed;
                        MessageBox.Show("No Sales Invoices found for " + searchType.Trim() + " = " + strSearch.Trim(), "Not Found", MessageBoxButton.OK, MessageBoxImage.Information);
                        txtSearch.Focus();
                    }
                    else if (tblData.Rows.Count == 1)
                    {
                        stkHeader.Visibility      = Visibility.Visible;
                        btnSalesReturn.Visibility = Visibility.Visible;
                        string details = "Invoice No: " + tblData.Rows[0]["BillNo"].ToString();
                        details = details + ", Invoice Date: " + tblData.Rows[0]["TransDt"].ToString();
                        details = details + ", Sold by: " + tblData.Rows[0]["SalesPerson"].ToString();
                        details = details + ", Total Items: " + tblData.Rows[0]["TotalItems"].ToString();
                        details = details + ", Total Tax: " + tblData.Rows[0]["TotalTax"].ToString();
                        details = details + ", Total Amount: " + tblData.Rows[0]["TotalAmt"].ToString();
                        txtDetails.Text  = details;
                        lblCustID.Content = tblData.Rows[0]["CustID"].ToString();
                        // A new invoice number is fetched as soon as one sale is matched, and
                        // saving reuses this label's text as the return's number.
                        string strNewBill = objDB.getNewInvoiceNo();
                        lblNewBill.Content = strNewBill;

                        tblDetail = objDB.getSRInvoicesItems(tblData.Rows[0]["BillNo"].ToString());
                        // The grid always shows this invoice's lines, none if it has none.
                        grdList.ItemsSource = tblDetail.DefaultView;
                        if (tblDetail.Rows.Count > 0)
                        {
                            // Before any edits, the totals describe the original sale: quantities
                            // and amounts over lines with a non-zero sold quantity. Compute yields
                            // DBNull when no row matches, and then the labels keep whatever they
                            // showed before.
                            object sumQty = tblDetail.Compute("SUM(QtySold)", "QtySold <> 0");
                            if (sumQty != DBNull.Value)
                                lblTotalQty.Content = sumQty.ToString().Trim();
                            object objTotalAmt = tblDetail.Compute("SUM(Amount)", "QtySold <> 0");
                            if (objTotalAmt != DBNull.Value)
                                lblTotalAmt.Content = objTotalAmt.ToString().Trim();
                            // Tax is never computed here; the label is fixed at 0.00 and is saved
                            // as such.
                            lblTotalTax.Content = "0.00";
                        }
                        else
                        {
                            lblTotalQty.Content = "0";
                            lblTotalAmt.Content = "0.00";
                        }
                    }
                    else
                    {
                        stkHeader.Visibility      = Visibility.Collapsed;
                        btnSalesReturn.Visibility = Visibility.Collapsed;
                        // Several matches fill the pick list with every returned column.
                        // grdPop_PreviewKeyDown or grdPop_MouseDoubleClick then turn the chosen
                        // row into an invoice search.
                        stkList.Visibility        = Visibility.Visible;
                        grdPop.ItemsSource        = tblData.DefaultView;
                    }
                }
                else
                {
                    MessageBox.Show("Please enter 10 digit Phone Number or Invoice/Bill Number.", "Missing Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtSearch.Focus();
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        #region Grid Events
        /// <summary>
        /// Recomputes the return totals when any cell of either grid loses focus, because both
        /// grids' cell styles use this handler. Only lines with a non-zero return count: lines
        /// returning 2 and 0 with Amounts 25.00 and 40.00 give Total Qty 2 and Total Amount 25.00.
        /// With no returns, the labels fall back to 0 and 0.00.
        /// </summary>
        private void OnCellLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tblDetail != null && tblDetail.Rows.Count > 0)
                {
                    object sumQty = tblDetail.Compute("SUM(QtyReturned)", "QtyReturned <> 0");
                    if (sumQty != DBNull.Value) { lblTotalQty.Content = sumQty.ToString().Trim(); }
                    else { lblTotalQty.Content = "0"; }

                    object objTotalAmt = tblDetail.Compute("SUM(Amount)", "QtyReturned <> 0");
                    if (objTotalAmt != DBNull.Value) { lblTotalAmt.Content = objTotalAmt.ToString().Trim(); }
                    else { lblTotalAmt.Content = "0.00"; }

                    lblTotalTax.Content = "0.00";
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        #endregion

        private void btnSalesReturn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isDataModified = false;
                // Saving needs at least one line whose return is positive and no more than was
                // sold; one such line is enough, so the loop stops at the first. Empty quantity
                // text makes Convert.ToInt32 throw, and the catch shows the exception message.
                if (tblDetail.Rows.Count > 0)
                {
                    foreach (DataRow dr in tblDetail.Rows)
                    {
                        int soldQty   = Convert.ToInt32(dr["QtySold"].ToString());
                        int returnQty = Convert.ToInt32(dr["QtyReturned"].ToString());
                        if (returnQty > 0 && soldQty >= returnQty) { isDataModified = true; break; }
                    }
                }

                if (isDataModified)
                {
                    // Totals and the new invoice number come from the labels and are not
                    // recomputed, so they are only as current as the last focus or cell change.
                    string BillDetails = "Invoice Return - " + lblNewBill.Content.ToString().Trim() +
                        " created for total Items " + lblTotalQty.Content.ToString().Trim() +
                        " and Amount " + lblTotalAmt.Content.ToString().Trim();
                    string strNewBill = lblNewBill.Content.ToString();
                    string custID     = lblCustID.Content.ToString();
                    string totalItems = lblTotalQty.Content.ToString();
                    // The label text is parsed with the current culture's number format.
                    decimal totalTax  = Convert.ToDecimal(lblTotalTax.Content.ToString());
                    decimal totalAmt  = Convert.ToDecimal(lblTotalAmt.Content.ToString());
                    string src        = "Invoice Return";

                    // All of tblDetail is passed, including lines with no return. On success the
                    // window closes; otherwise it stays open with the edits intact.
                    if (objDB.CreateInvoiceReturn(strNewBill, custID, totalItems, totalTax, totalAmt, LogonUser, src, BillDetails, tblDetail))
                    {
                        MessageBox.Show("Invoice Return processed successfully.", "Return Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("There was an error while saving invoice information.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else { MessageBox.Show("There is nothing to save. No changes detected.", "No Changes", MessageBoxButton.OK, MessageBoxImage.Warning); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        #region Grid Events
        /// <summary>
        /// Checks a committed Return cell and writes the result into the row by column position.
        /// Index 4 is read as the sold quantity and 8 as the unit price; 5 receives the return
        /// quantity and 11 the line total.
        /// </summary>
        private void grdList_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                DataRowView drv = e.Row.Item as DataRowView;
                rowBeingEdited  = drv;
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    DataRow dr       = (e.Row.Item as DataRowView).Row;
                    string  txtValue = ((TextBox)(e.EditingElement)).Text;
                    // Empty text is taken as a return of 0, so a corrected line drops its earlier
                    // return quantity and total.
                    if (txtValue == "") { txtValue = "0"; ((TextBox)(e.EditingElement)).Text = txtValue; }
                    if (((object)e.Column.Header).ToString().ToUpper() == "RETURN")
                    {
                        if (isNumeric(txtValue))
                        {
                            // Example: a line sold 5 at unit price 12.50 with a return of 3 stores
                            // 3 and 37.50. A return of 6 or of -1 is refused, the editor text
                            // becomes 0 and a message is shown.
                            int    soldqty     = Convert.ToInt32(dr[4].ToString());
                            decimal unitprice  = Convert.ToDecimal(dr[8].ToString());
                            int    returnqty   = Convert.ToInt32(txtValue);
                            if (returnqty > soldqty || returnqty < 0)
                            {
                                ((TextBox)(e.EditingElement)).Text = "0";
                                MessageBox.Show("Return quantity should not be negative or more than sold quantity.", "Please check return quantity", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                dr[5] = returnqty;
                                decimal newTotal = Convert.ToDecimal(returnqty) * unitprice;
                                dr[11] = newTotal;
                            }
                        }
                        else { ((TextBox)(e.EditingElement)).Text = "0"; }
                    }
                    // Runs for every committed column, not just Return, and makes the row's
                    // current values its original ones.
                    dr.AcceptChanges();
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// True when the trimmed text parses as a 32-bit integer. Letters, decimals such as 2.5 and
        /// values beyond the Int32 range all make Convert throw, which gives false.
        /// </summary>
        private bool isNumeric(string txtCurCell)
        {
            try { Convert.ToInt32(txtCurCell.Trim()); return true; }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Ends any pending edit on the last committed row so its new values are in tblDetail. It
        /// then recomputes the same return totals as OnCellLostFocus.
        /// </summary>
        private void grdList_CurrentCellChanged(object sender, EventArgs e)
        {
            if (rowBeingEdited != null)
            {
                rowBeingEdited.EndEdit();
                if (tblDetail.Rows.Count > 0)
                {
                    object sumQty = tblDetail.Compute("SUM(QtyReturned)", "QtyReturned <> 0");
                    if (sumQty != DBNull.Value) { lblTotalQty.Content = sumQty.ToString().Trim(); }
                    else { lblTotalQty.Content = "0"; }

                    object objTotalAmt = tblDetail.Compute("SUM(Amount)", "QtyReturned <> 0");
                    if (objTotalAmt != DBNull.Value) { lblTotalAmt.Content = objTotalAmt.ToString().Trim(); }
                    else { lblTotalAmt.Content = "0.00"; }

                    lblTotalTax.Content = "0.00";
                }
            }
        }

        /// <summary>
        /// Enter on a pick-list row takes the row's second column as the invoice number, switches
        /// the search kind to INVOICE at index 1 and reruns btnSearch_Click. A number that is not
        /// ten characters long therefore ends in the length warning. With no selected row, drv is
        /// null and the resulting exception is swallowed.
        /// </summary>
        private void grdPop_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key.Equals(Key.Enter))
                {
                    DataRowView drv = (DataRowView)grdPop.SelectedItem;
                    string invNo = drv.Row.ItemArray[1].ToString();
                    txtSearch.Text         = invNo.Trim();
                    cmbSearch.SelectedIndex = 1;
                    stkList.Visibility     = Visibility.Collapsed;
                    btnSearch_Click(this, e);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Works like pressing Enter: a double-click reruns the search with the selected row's
        /// second column as an invoice number.
        /// </summary>
        private void grdPop_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DataRowView drv = (DataRowView)grdPop.SelectedItem;
                string invNo = drv.Row.ItemArray[1].ToString();
                txtSearch.Text         = invNo.Trim();
                cmbSearch.SelectedIndex = 1;
                stkList.Visibility     = Visibility.Collapsed;
                btnSearch_Click(this, e);
            }
            catch (Exception) { }
        }
    }
        #endregion
}
