/*
 * Runs the billing window: it builds an in-memory table of bill lines, fills it from a held draft
 * or with one blank line, and keeps the quantity, tax and amount labels in step after every grid
 * edit, row add or delete. The patient and doctor boxes look records up through objDB and switch
 * their buttons between add and update captions, and the click handlers read those captions to
 * choose which call to make. Saving validates first, then writes the invoice and reward points and
 * marks a reopened draft as used. Printing and PDF export copy the table and shop details into
 * invDS and lay the page out with MigraDoc. Window_Loaded must run before any other handler,
 * because it creates objDB and the table columns that everything else uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValriTia
{
    public partial class SalesReg
    {
        /// <summary>
        /// Bill number of a held draft to reopen. It must be set before the window loads, because
        /// Window_Loaded reads it only once to choose between loading that draft and starting a new
        /// bill.
        /// </summary>
        public string draftBill { get; set; }
        /// <summary>
        /// Bill lines bound to grdList; every total, save, print and PDF reads from here. Lines
        /// with an empty BatchNo are blank entry rows, and the BatchNo &lt;&gt; '' filter used in
        /// every Compute call leaves them out of all sums.
        /// </summary>
        private DataTable BillingInfo = new DataTable();
        /// <summary>
        /// Read from the application properties when the window is constructed, so the LoggedUser
        /// key must exist by then; a missing key makes ToString fail on null and the window cannot
        /// be created. It is passed as the user on every log, save and draft call.
        /// </summary>
        private string LogonUser = System.Windows.Application.Current.Properties["LoggedUser"].ToString();
        /// <summary>
        /// Report data set that is cleared and refilled from BillingInfo and the form on each print
        /// or PDF; its BusinessDetails row supplies the shop name, address, GST and licence text
        /// read by the page layout methods.
        /// </summary>
        private AppData.DSRept invDS = new AppData.DSRept();
        /// <summary>
        /// Paper type from the settings, read in Window_Loaded; PreparePage lays out a page only
        /// for A4PLAINPAPER.
        /// </summary>
        private string invReportType = "";

        /// <summary>
        /// Reward percentage, read at construction in the current culture. Zero or less turns
        /// points off both in saveInvoice and on the printed bill. Example: 2 on a bill of 1250.00
        /// earns 25 points.
        /// </summary>
        private decimal RewardPercent = Convert.ToDecimal(System.Windows.Application.Current.Properties["RewardPct"].ToString());

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both connection values come from the application properties and go to the single
                // data helper built below; every later database call goes through that one
                // instance.
                string PathDB = System.Windows.Application.Current.Properties["SqlitePath"].ToString();
                string DBconn = System.Windows.Application.Current.Properties["DbConnStr"].ToString();

                // An empty or missing BILLCURR property leaves lblCurr blank; a value such as INR
                // shows as '*** All figures in INR ***'.
                string currShow = "";
                if (System.Windows.Application.Current.Properties["BILLCURR"] != null)
                {
                    currShow = System.Windows.Application.Current.Properties["BILLCURR"].ToString();
                }
                if (currShow.Trim().Length > 0) lblCurr.Content = "*** All figures in " + currShow.Trim() + " ***";

                // Every other method calls the database through this instance and logs errors
                // through it, so it has to exist before any button or grid handler runs.
                objDB = new ValneFen.DAL.Data.DBSQL(DBconn, PathDB);

                //**** Adding columns for full Datatable
                BillingInfo.Columns.Add("Product", typeof(string));
                // Column order matters: grdList_CellEditEnding reads and writes cells by position
                // (4 Qty, 5 Rate, 6 Disc, 7 NetRate, 8 Amt, 10 and 11 the GST rates, 14 TaxAmt, 15
                // TotalTax), the rowDetails arrays follow the same order, and the report copies
                // rows by ItemArray. Inserting or moving a column shifts all of these.
                BillingInfo.Columns.Add("BatchNo", typeof(string));
                BillingInfo.Columns.Add("ExpiryD", typeof(string));
                // Bill and Qty are integers; the placeholder arrays pass them as strings such as
                // '0' and '1', which the DataRow converts to the column type on assignment.
                BillingInfo.Columns.Add("Bill", typeof(int));
                BillingInfo.Columns.Add("Qty", typeof(int));
                BillingInfo.Columns.Add("Rate", typeof(decimal));
                BillingInfo.Columns.Add("Disc", typeof(decimal));
                BillingInfo.Columns.Add("NetRate", typeof(decimal));
                BillingInfo.Columns.Add("Amt", typeof(decimal));
                BillingInfo.Columns.Add("Status", typeof(string));
                BillingInfo.Columns.Add("StateGST", typeof(decimal));
                BillingInfo.Columns.Add("CenterGST", typeof(decimal));
                // BatchID links the line to a stock batch; it stays 0 on blank lines until a
                // product is picked.
                BillingInfo.Columns.Add("BatchID", typeof(int));
                // Holds 'Y' for an H1 drug; IsDataValid scans this column to force the
                // prescription sale type.
                BillingInfo.Columns.Add("H1Drug", typeof(string));
                // TaxAmt is the tax for one unit and TotalTax is that figure times the quantity;
                // the tax label and the saved invoice tax both sum TotalTax.
                BillingInfo.Columns.Add("TaxAmt", typeof(decimal));
                BillingInfo.Columns.Add("TotalTax", typeof(decimal));
                BillingInfo.Columns.Add("Packing", typeof(string));
                // PKID is the 1-based line number shown on the delete button in the first grid
                // column. GrdDelBtn_Click turns it back into a row index, so it must always equal
                // the row's position plus one.
                BillingInfo.Columns.Add("PKID", typeof(int));
                // Commits the new schema so the table starts with no pending changes before any
                // row is added.
                BillingInfo.AcceptChanges();

                // Patient and doctor detail boxes start hidden and appear only after a lookup by
                // phone or by doctor name.
                displayCustInfo("H", false);
                displayDocInfo("H", false);
                // Next line number; a new bill starts with one placeholder line numbered 1.
                PKID = 1;
                // *** Fill the default values ***
                if (this.draftBill != null)
                {
                    // A draft keeps its own bill number instead of taking a new one, and today's
                    // date is shown rather than the date it was held.
                    lblInv.Content = draftBill;
                    lblDt.Content = DateTime.Today.ToString("d");
                    // The draft header carries only the patient's phone and the doctor's ID; the
                    // patient and doctor records themselves are read again below.
                    DataTable invoiceHeader = objDB.getDraftHeaderDetails(draftBill);
                    if (invoiceHeader.Rows.Count > 0)
                    {
                        // The phone is put in the box whether or not a patient record is found for
                        // it, so a held bill always shows the number it was held under.
                        string customerPhone = invoiceHeader.Rows[0]["CustPhone"].ToString();
                        string doctorID = invoiceHeader.Rows[0]["DoctorID"].ToString();
                        txtcustPhone.Text = customerPhone;
                        // Same lookup and display as pressing Enter in the phone box; a phone with
                        // no saved patient leaves empty boxes with the Add caption.
                        DataTable custInfo = objDB.getCustDetail(customerPhone);
                        if (custInfo.Rows.Count > 0)
                        {
                            displayCustInfo("S", true);
                            lblCustID.Content = custInfo.Rows[0]["PKID"].ToString().Trim();
                            txtcustName.Text = custInfo.Rows[0]["custName"].ToString().Trim();
                            txtcustAddr.Text = custInfo.Rows[0]["custAddr"].ToString().Trim();
                            txtDues.Text = custInfo.Rows[0]["PastDues"].ToString().Trim();
                            // Turns the dues box red after displayCustInfo has made it green;
                            // calling them in the other order would hide the warning. A PastDues
                            // value that does not parse makes Parse throw and ends the whole load
                            // in the catch below.
                            if (decimal.Parse(custInfo.Rows[0]["PastDues"].ToString().Trim()) > 0)
                            {
                                txtDues.Background = System.Windows.Media.Brushes.Red;
                            }
                            custInfo.Clear();
                        }
                        else
                        {
                            displayCustInfo("S", false);
                            txtcustName.Text = "";
                            txtcustAddr.Text = "";
                            txtDues.Text = "0.00";
                            txtcustPhone.Text = customerPhone;
                        }
                        // Doctor info
                        if (doctorID.Trim().Length > 0 && doctorID.Trim() != "0")
                        {
                            // A doctor ID that is blank or '0' means no doctor was set when the
                            // bill was held, so the doctor list and button stay hidden.
                            DataTable docInfo = objDB.getDoctorbyID(doctorID.Trim());
                            if (docInfo.Rows.Count > 0)
                            {
                                lblDocID.Content = docInfo.Rows[0]["PKID"].ToString().Trim();
                                // Shows 'Doctor > Hospital' when a hospital is stored, else only
                                // the doctor's name.
                                if (docInfo.Rows[0]["HospName"].ToString().Trim().Length > 0)
                                {
                                    txtDoctor.Text = docInfo.Rows[0]["DocName"].ToString().Trim() + " > " + docInfo.Rows[0]["HospName"].ToString().Trim();
                                }
                                else
                                {
                                    txtDoctor.Text = docInfo.Rows[0]["DocName"].ToString().Trim();
                                }
                                // Setting SelectedIndex just below raises
                                // cmbDoctor_SelectionChanged, which rewrites lblDocID and
                                // txtDoctor from the first row of this list, so the text set above
                                // can be replaced.
                                DataTable doctors = objDB.getDoctors(docInfo.Rows[0]["DocName"].ToString().Trim(), "T");
                                cmbDoctor.ItemsSource = doctors.DefaultView;
                                cmbDoctor.SelectedIndex = 0;
                                displayDocInfo("S", true);
                            }
                        }
                    }
                    // Replaces the table built above with the stored draft lines, so from here the
                    // grid uses the schema returned by getDraftDetails; the positional indexes in
                    // grdList_CellEditEnding expect that table to keep the same column order.
                    BillingInfo = objDB.getDraftDetails(draftBill);

                    // Compute returns DBNull when no line has a batch, as on a draft held with
                    // only blank lines, so each label is set only when a sum exists and otherwise
                    // stays empty.
                    object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                    if (sumObj != System.DBNull.Value)
                    {
                        lblTotalQty.Content = sumObj.ToString().Trim();
                    }
                    object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                    if (sumObj1 != System.DBNull.Value)
                    {
                        lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                    }
                    object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                    if (sumObj2 != System.DBNull.Value)
                    {
                        lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                    }
                    // Renumbers PKID 1 to n, whatever numbers were stored, so each delete button
                    // maps to its row position.
                    for (int i = 0; i < BillingInfo.Rows.Count; i++)
                    {
                        BillingInfo.Rows[i]["PKID"] = i + 1;
                    }
                    BillingInfo.AcceptChanges();
                }
                else
                {
                    // New bill: takes the next invoice number and adds one blank line whose Status
                    // is FIRST.
                    fillInvoiceDefaults();
                    string PKIDs = PKID.ToString().Trim();
                    // The array follows the column order set up above: blank product, batch and
                    // expiry, Bill 0, Qty 1, zero rate, discount, net rate and amount, zero GST
                    // and batch ID, H1Drug N, zero tax, blank packing and the line number last.
                    // With Update false it is always appended.
                    fillProductDetails(new[] { "", "", "", "0", "1", "0", "0", "0", "0", "FIRST", "0", "0", "0", "N", "0", "0", "", PKIDs }, false);
                }
                // Bound only after both branches, because the draft branch swaps in a different
                // DataTable object that the grid must show.
                grdList.ItemsSource = BillingInfo.DefaultView;
                //*** End of Datatable **********************

                // *** Sales and payment type
                DataTable saleTypes = objDB.getSalesTypes();
                // The first sale type becomes the default; IsDataValid compares the selected
                // SaleTypeID with PS to decide whether patient and doctor details are required.
                if (saleTypes.Rows.Count > 0)
                {
                    cmbTranType.ItemsSource = saleTypes.DefaultView;
                    cmbTranType.SelectedValuePath = "SaleTypeID";
                    cmbTranType.DisplayMemberPath = "SaleTypeDesc";
                    cmbTranType.SelectedIndex = 0;
                }
                // The first payment type is selected by default, and saveInvoice sends the
                // selected PayTypeID with the invoice.
                DataTable PaymentTypes = objDB.getPaymentTypes();
                if (PaymentTypes.Rows.Count > 0)
                {
                    cmbPaymentType.ItemsSource = PaymentTypes.DefaultView;
                    cmbPaymentType.SelectedValuePath = "PayTypeID";
                    cmbPaymentType.DisplayMemberPath = "PayTypeDesc";
                    cmbPaymentType.SelectedIndex = 0;
                }

                // *** Fetch Invoice printing type
                invReportType = objDB.getInvoicePaperType();
                // An empty paper type only warns here; bills can still be saved, but PreparePage
                // then returns a document without any section.
                if (invReportType.Trim().Length == 0)
                {
                    System.Windows.MessageBox.Show("Please set the Invoice Paper size under settings before printing Invoice", "Printing Setup Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception excp)
            {
                // Any failure during loading lands here, including a missing application property
                // or a draft value that does not parse; the window stays open with whatever was
                // filled in so far.
                MessageBox.Show("Printing Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "Window_Loaded", LogonUser);
            }
        }

        /// <summary>
        /// Asks objDB for the next invoice number and shows today's date in the current culture's
        /// short format. Called for new bills and by btnNew_Click, but not for drafts, which keep
        /// their own number.
        /// </summary>
        private void fillInvoiceDefaults()
        {
            string invNo = objDB.getNewInvoiceNo();
            lblInv.Content = invNo;
            lblDt.Content = (DateTime.Today).ToString("d");
        }

        /// <summary>
        /// Collects every missing item into one message and returns false if there is any. An H1
        /// drug on any live line forces the sale type to PS, and PS then requires patient name,
        /// phone and doctor. Example: one H1 line with no doctor entered lists 'Prescribed by'
        /// followed by the H1 note. Any exception also returns false after showing its message.
        /// </summary>
        internal bool IsDataValid()
        {
            try
            {
                bool IsH1Drug = false;
                string MsgDetail = "";
                // A bill with no batched line has no AMT sum, which means no medicine has been
                // picked from the search yet.
                if (BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''") == System.DBNull.Value)
                {
                    MsgDetail = MsgDetail + "Quantity of items bought \n";
                }
                foreach (DataRow sRow in BillingInfo.Rows)
                {
                    // Deleted rows are skipped, because reading a field of a deleted DataRow
                    // throws.
                    if (sRow.RowState != DataRowState.Deleted && sRow["H1drug"].ToString().Trim() == "Y")
                    {
                        IsH1Drug = true;
                    }
                }
                if (IsH1Drug)
                {
                    // Overrides whatever sale type staff chose, and the change stays on the combo
                    // after validation, so the saved invoice carries PS.
                    cmbTranType.SelectedValue = "PS";
                }
                // Only the PS sale type demands patient and doctor details; bills of other types
                // pass with these boxes left blank.
                if (cmbTranType.SelectedValue.ToString() == "PS")
                {
                    if (txtcustName.Text.Trim().Length == 0)
                    {
                        MsgDetail = MsgDetail + "Patient Name \n";
                    }
                    if (txtcustPhone.Text.Trim().Length == 0)
                    {
                        MsgDetail = MsgDetail + "Patient Phone \n";
                    }
                    if (txtDoctor.Text.Trim().Length == 0)
                    {
                        MsgDetail = MsgDetail + "Prescribed by \n";
                    }
                }
                // The H1 note is appended only when something is already missing, so a complete H1
                // bill passes without any message.
                if (IsH1Drug && MsgDetail.Length > 0)
                {
                    MsgDetail = MsgDetail + "\n For H1 drug prescription is mandatory \n";
                }
                if (MsgDetail.Length == 0)
                {
                    return true;
                }
                else
                {
                    // One box lists every missing item at once, so staff can fix them all before
                    // trying again.
                    MessageBox.Show("Please check the following: \n" + MsgDetail, "Mandatory Information Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// 'H' hides the patient boxes and button; any other value shows them. custExists chooses
        /// green boxes with an Update caption for a found patient, or white boxes with an Add
        /// caption for a new one, and btnPatient_Click reads that caption to decide between adding
        /// and updating.
        /// </summary>
        private void displayCustInfo(string showOrHide, bool custExists)
        {
            if (showOrHide == "H")
            {
                txtcustName.Visibility = Visibility.Hidden;
                txtcustAddr.Visibility = Visibility.Hidden;
                txtDues.Visibility = Visibility.Hidden;
                lblPName.Visibility = Visibility.Hidden;
                lblPDues.Visibility = Visibility.Hidden;
                lblPAddr.Visibility = Visibility.Hidden;
                btnPatient.Visibility = Visibility.Hidden;
                // Brushes.LightGreen is a shared instance, so this reference check is true only
                // when displayDocInfo set the background from that same brush; hiding the patient
                // boxes also clears the doctor box's found-doctor colour.
                if (txtDoctor.Background == System.Windows.Media.Brushes.LightGreen)
                {
                    txtDoctor.Background = System.Windows.Media.Brushes.White;
                }
            }
            else
            {
                txtcustName.Visibility = Visibility.Visible;
                txtcustAddr.Visibility = Visibility.Visible;
                txtDues.Visibility = Visibility.Visible;
                lblPName.Visibility = Visibility.Visible;
                lblPDues.Visibility = Visibility.Visible;
                btnPatient.Visibility = Visibility.Visible;
                lblPAddr.Visibility = Visibility.Visible;
                // The green colour set here is later replaced by red in the callers when the
                // patient has past dues above zero.
                if (custExists)
                {
                    txtcustName.Background = System.Windows.Media.Brushes.LightGreen;
                    txtcustAddr.Background = System.Windows.Media.Brushes.LightGreen;
                    txtDues.Background = System.Windows.Media.Brushes.LightGreen;
                    btnPatient.Content = "Update";
                }
                else
                {
                    txtcustName.Background = System.Windows.Media.Brushes.White;
                    txtcustAddr.Background = System.Windows.Media.Brushes.White;
                    txtDues.Background = System.Windows.Media.Brushes.White;
                    btnPatient.Content = "Add";
                }
            }
        }

        /// <summary>
        /// 'H' hides the doctor list and button; any other value shows them. docExists gives a
        /// green name box with an Update caption, otherwise a white box with Add New, and
        /// btnDoctor_Click compares that caption with ADD NEW.
        /// </summary>
        private void displayDocInfo(string showOrHide, bool docExists)
        {
            if (showOrHide == "H")
            {
                cmbDoctor.Visibility = Visibility.Hidden;
                btnDoctor.Visibility = Visibility.Hidden;
            }
            else
            {
                cmbDoctor.Visibility = Visibility.Visible;
                btnDoctor.Visibility = Visibility.Visible;
                if (docExists)
                {
                    txtDoctor.Background = System.Windows.Media.Brushes.LightGreen;
                    btnDoctor.Content = "Update";
                }
                else
                {
                    txtDoctor.Background = System.Windows.Media.Brushes.White;
                    btnDoctor.Content = "Add New";
                }
            }
        }
        /// <summary>
        /// Writes one bill line from an array in the table's column order. With Update false, or on
        /// an empty table, it appends a new row with the values as given; with Update true it
        /// overwrites the last row and recomputes its amounts with whole-number rounding. Errors
        /// are logged and shown instead of being thrown to the caller.
        /// </summary>
        private void fillProductDetails(string[] rowDetails, bool Update)
        {
            try
            {
                decimal amountAftDisc = 0, amount = 0, rate = 0, discPer = 0, SGST = 0, CGST = 0, taxAmt = 0, totalTaxAmt = 0;
                int qty = 0;
                // The update branch needs an existing last row to overwrite, so an empty table
                // always takes the append branch whatever Update says.
                if (BillingInfo.Rows.Count == 0 || Update == false)
                {
                    DataRow listInfo = BillingInfo.NewRow();
                    listInfo["Product"] = rowDetails[0];
                    listInfo["BatchNo"] = rowDetails[1];
                    listInfo["ExpiryD"] = rowDetails[2];
                    listInfo["Bill"] = rowDetails[3];
                    // Qty and Amt are converted here; the other fields are assigned as strings and
                    // converted by the DataRow to each column's type, so a non-numeric rate or GST
                    // text throws on assignment.
                    listInfo["Qty"] = Convert.ToInt32(rowDetails[4]);
                    listInfo["Rate"] = rowDetails[5];
                    listInfo["Disc"] = rowDetails[6];
                    listInfo["NetRate"] = rowDetails[7];
                    listInfo["Amt"] = Convert.ToDecimal(rowDetails[8]);
                    listInfo["Status"] = rowDetails[9];
                    listInfo["StateGST"] = rowDetails[10];
                    listInfo["CenterGST"] = rowDetails[11];
                    listInfo["BatchID"] = rowDetails[12];
                    listInfo["H1Drug"] = rowDetails[13];
                    taxAmt = Convert.ToDecimal(rowDetails[14]);
                    listInfo["TaxAmt"] = taxAmt;
                    // TotalTax for an appended line is per-unit tax times quantity; the
                    // placeholder arrays pass 0 tax, so blank lines start at 0.
                    totalTaxAmt = (taxAmt) * Convert.ToInt32(rowDetails[4]);
                    listInfo["TotalTax"] = totalTaxAmt;
                    listInfo["Packing"] = rowDetails[16];
                    // The last array slot becomes the line number shown on the delete button.
                    listInfo["PKID"] = Convert.ToInt16(rowDetails[17]);
                    BillingInfo.Rows.Add(listInfo);
                }
                else
                {
                    // Always the last row of the table, which is not necessarily the row whose
                    // product box was typed in.
                    int toUpdate = BillingInfo.Rows.Count - 1;
                    // Math.Round on a decimal rounds to a whole number with ties going to the even
                    // value, so rate, tax, discount and net rate are all whole in this branch.
                    // Example: rate 105.60 with GST 6 + 6 and a 10 discount gives rate 106, tax
                    // round(12.72) = 13, discount round(10.6) = 11 and net rate round(106 + 13 -
                    // 11) = 108.
                    rate = Math.Round(Convert.ToDecimal(rowDetails[5]));
                    qty = Convert.ToInt32(rowDetails[4]);
                    // This value is replaced on both paths below, so the stored NetRate always
                    // comes from rate, tax and discount rather than from the array.
                    amountAftDisc = Math.Round(Convert.ToDecimal(rowDetails[7]));
                    discPer = Convert.ToDecimal(rowDetails[6]);
                    SGST = Convert.ToDecimal(rowDetails[10]);
                    CGST = Convert.ToDecimal(rowDetails[11]);
                    decimal totalGstP = SGST + CGST;
                    // Tax per unit is the whole-number rate times the combined GST percentage,
                    // rounded again to a whole number.
                    taxAmt = Math.Round(rate * totalGstP / 100);
                    if (discPer > 0)
                    {
                        decimal discAmt = Math.Round(rate * discPer / 100);
                        amountAftDisc = Math.Round((rate + taxAmt) - discAmt);
                    }
                    else
                    {
                        amountAftDisc = Math.Round(rate + taxAmt);
                    }

                    // With a quantity of 1 from the search, the example above gives Amt 108 and
                    // TotalTax 13; a zero quantity or a net rate of zero or less leaves Amt at 0,
                    // and no tax leaves TotalTax at 0.
                    if (qty > 0 && amountAftDisc > 0)
                    {
                        amount = Math.Round(qty * amountAftDisc);
                    }
                    if (qty > 0 && taxAmt > 0)
                    {
                        totalTaxAmt = Math.Round(qty * taxAmt);
                    }
                    BillingInfo.Rows[toUpdate]["Product"] = rowDetails[0];
                    BillingInfo.Rows[toUpdate]["BatchNo"] = rowDetails[1];
                    BillingInfo.Rows[toUpdate]["ExpiryD"] = rowDetails[2];
                    BillingInfo.Rows[toUpdate]["Bill"] = rowDetails[3];
                    BillingInfo.Rows[toUpdate]["Qty"] = qty;
                    BillingInfo.Rows[toUpdate]["Rate"] = rate;
                    BillingInfo.Rows[toUpdate]["Disc"] = discPer;
                    BillingInfo.Rows[toUpdate]["NetRate"] = amountAftDisc;
                    BillingInfo.Rows[toUpdate]["Amt"] = amount;
                    BillingInfo.Rows[toUpdate]["Status"] = rowDetails[9];
                    BillingInfo.Rows[toUpdate]["BatchID"] = rowDetails[12];
                    BillingInfo.Rows[toUpdate]["H1Drug"] = rowDetails[13];

                    BillingInfo.Rows[toUpdate]["StateGST"] = SGST;
                    BillingInfo.Rows[toUpdate]["CenterGST"] = CGST;
                    BillingInfo.Rows[toUpdate]["TaxAmt"] = taxAmt;
                    BillingInfo.Rows[toUpdate]["TotalTax"] = totalTaxAmt;
                    BillingInfo.Rows[toUpdate]["Packing"] = rowDetails[14];
                }
                // Marks the line as unchanged, so later AcceptChanges calls and the DataView treat
                // it as settled.
                BillingInfo.AcceptChanges();
            }
            catch (Exception exp)
            {
                objDB.LogError(exp, "SalesReg", "FillProductDetails", LogonUser);
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// On Tab or Enter, looks up a 10-digit phone and fills the patient boxes, or clears them
        /// for a new patient; any other length shows a reminder only. Exceptions are shown and
        /// logged; a failed lookup leaves the boxes as they were.
        /// </summary>
        private void txtcustPhone_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Enter)
                {
                    string custPhone = txtcustPhone.Text.Trim();
                    if (custPhone.Trim().Length == 10)
                    {
                        DataTable custInfo = objDB.getCustDetail(custPhone);
                        if (custInfo.Rows.Count > 0)
                        {
                            displayCustInfo("S", true);
                            lblCustID.Content = custInfo.Rows[0]["PKID"].ToString().Trim();
                            txtcustName.Text = custInfo.Rows[0]["custName"].ToString().Trim();
                            txtcustAddr.Text = custInfo.Rows[0]["custAddr"].ToString().Trim();
                            txtDues.Text = custInfo.Rows[0]["PastDues"].ToString().Trim();
                            // Red overrides the green just set by displayCustInfo, flagging a
                            // patient who still owes money.
                            if (decimal.Parse(custInfo.Rows[0]["PastDues"].ToString().Trim()) > 0)
                            {
                                txtDues.Background = System.Windows.Media.Brushes.Red;
                            }
                            custInfo.Clear();
                        }
                        else
                        {
                            // No match: the boxes show empty with dues 0.00 and the Add caption,
                            // so btnPatient_Click will create a patient under this phone.
                            displayCustInfo("S", false);
                            txtcustName.Text = "";
                            txtcustAddr.Text = "";
                            txtDues.Text = "0.00";
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please enter 10 digits for Phone number and press TAB/ENTER key.");
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "txtcustPhone_KeyDown", LogonUser);
            }
        }

        /// <summary>
        /// On Tab or Enter with at least 4 characters, searches doctors by name. One match fills
        /// the ID and name, several matches load all of them into cmbDoctor with the first chosen,
        /// and none shows the Add New mode. Errors are shown and logged.
        /// </summary>
        private void txtDoctor_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Enter)
                {
                    string doctor = txtDoctor.Text.Trim();
                    if (doctor.Trim().Length >= 4)
                    {
                        DataTable docInfo = objDB.getDoctors(doctor, "F");
                        // Exactly one match: the list is reloaded by that doctor's stored name
                        // using the T flag, so staff can still pick from it.
                        if (docInfo.Rows.Count == 1)
                        {
                            lblDocID.Content = docInfo.Rows[0]["PKID"].ToString().Trim();
                            if (docInfo.Rows[0]["HospName"].ToString().Trim().Length > 0)
                            {
                                txtDoctor.Text = docInfo.Rows[0]["DocName"].ToString().Trim() + " > " + docInfo.Rows[0]["HospName"].ToString().Trim();
                            }
                            else
                            {
                                txtDoctor.Text = docInfo.Rows[0]["DocName"].ToString().Trim();
                            }
                            DataTable doctors = objDB.getDoctors(docInfo.Rows[0]["DocName"].ToString().Trim(), "T");
                            cmbDoctor.ItemsSource = doctors.DefaultView;
                            // Selecting index 0 raises cmbDoctor_SelectionChanged, which takes
                            // lblDocID and txtDoctor from the first list row, so the 'name >
                            // hospital' text set above can be overwritten.
                            cmbDoctor.SelectedIndex = 0;
                            displayDocInfo("S", true);
                        }
                        else if (docInfo.Rows.Count > 1)
                        {
                            DataTable doctors = objDB.getDoctors(doctor, "T");
                            cmbDoctor.ItemsSource = doctors.DefaultView;
                            cmbDoctor.SelectedIndex = 0;
                            // With several matches the first listed doctor is used until staff
                            // pick another entry in cmbDoctor.
                            lblDocID.Content = doctors.Rows[0]["PKID"].ToString().Trim();
                            displayDocInfo("S", true);
                        }
                        else
                        {
                            displayDocInfo("S", false);
                            // Clears the list, so btnDoctor_Click's second value comes only from
                            // text typed into the editable combo.
                            cmbDoctor.ItemsSource = "";
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please enter at least 4 digits for Doctor's Name and press TAB/ENTER Key.");
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "txtDoctor_KeyDown", LogonUser);
            }

        }

        private void txtcustPhone_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Drops any typed character that is not a digit; together with MaxLength 10 in the
            // markup this keeps typed input to at most 10 digits.
            if (!Char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        /// <summary>
        /// Blocks the Space key before it reaches the phone box.
        /// </summary>
        private void txtcustPhone_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Adds or updates the patient depending on the caption that displayCustInfo set on the
        /// button. Past dues must parse as a decimal; an empty or malformed dues box throws before
        /// any database call and is reported by the catch.
        /// </summary>
        private void btnPatient_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal PastDues = decimal.Parse(txtDues.Text.Trim());
                if (btnPatient.Content.ToString().Trim().ToUpper() == "ADD")
                {
                    // This local PKID hides the line-number field of the same name, so adding a
                    // patient does not disturb grid numbering.
                    int PKID = objDB.addCustomer(txtcustPhone.Text.Trim(), txtcustName.Text.Trim(), txtcustAddr.Text.Trim(), PastDues);
                    // The returned ID goes into lblCustID even when it is 0 or less; saveInvoice
                    // sends that label as the customer ID, and 0 means no patient for reward
                    // points.
                    lblCustID.Content = PKID.ToString();
                    btnPatient.Content = "Update";
                    if (PKID > 0)
                    {
                        MessageBox.Show("Patient information Added", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    // The update is keyed by the phone number, not by lblCustID.
                    bool retValue = objDB.UpdateCustomer(txtcustPhone.Text.Trim(), txtcustName.Text.Trim(), txtcustAddr.Text.Trim(), PastDues);
                    if (retValue)
                    {
                        MessageBox.Show("Customer information Updated", "Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "btnPatient_Click", LogonUser);
            }
        }

        /// <summary>
        /// On Tab or Enter, enables the patient Add/Update button only when a name has been
        /// entered.
        /// </summary>
        private void txtcustName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Enter)
                {
                    if (txtcustName.Text.Trim().Length == 0)
                    {
                        btnPatient.IsEnabled = false;
                    }
                    else
                    {
                        btnPatient.IsEnabled = true;
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "txtcustName_keydown", LogonUser);
            }
        }

        private void txtDues_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Allows only digits and '.'; the dues text is parsed later by btnPatient_Click and
            // saveInvoice.
            char key = e.Text[0];
            if (!Char.IsDigit(key))
            {
                if (key != '.')
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Takes the doctor ID from column 0 of the chosen row and the name from column 2, keeping
        /// the part after the first '-'. Column 2 text without a '-' gives a one-element split, so
        /// index 1 throws and the error is shown and logged.
        /// </summary>
        private void cmbDoctor_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                System.Data.DataRowView drv = (System.Data.DataRowView)cmbDoctor.SelectedItem;
                if (drv != null)
                {
                    lblDocID.Content = drv.Row.ItemArray[0].ToString().Trim();
                    string doc = drv.Row.ItemArray[2].ToString().Trim();

                    string[] docName = doc.Split('-');
                    txtDoctor.Text = docName[1].Trim();
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "cmbDoctor_selectionChanged", LogonUser);
            }
        }

        /// <summary>
        /// Caption ADD NEW adds a doctor from the name box and the combo's typed text; any other
        /// caption updates the doctor whose ID is in lblDocID. As in btnPatient_Click, the local
        /// PKID hides the field.
        /// </summary>
        private void btnDoctor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (btnDoctor.Content.ToString().Trim().ToUpper() == "ADD NEW")
                {
                    int PKID = objDB.addDoctor(txtDoctor.Text.Trim(), cmbDoctor.Text.Trim());
                    lblDocID.Content = PKID.ToString();
                    btnDoctor.Content = "Update";
                    if (PKID > 0)
                    {
                        MessageBox.Show("Doctor information Added", "Added", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    bool RetIt = objDB.UpdateDoctor(txtDoctor.Text.Trim(), cmbDoctor.Text.Trim(), lblDocID.Content.ToString().Trim());
                    if (RetIt)
                    {
                        MessageBox.Show("Doctor information Updated", "Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "btnDoctor_Click", LogonUser);
            }
        }

        /// <summary>
        /// Saves the bill, then on success offers a fresh bill through btnNew_Click. InvoiceSaved
        /// is set by saveInvoice and cleared by btnNew_Click, so it holds for the bill on screen.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                saveInvoice();
                if (InvoiceSaved == true)
                {
                    MessageBoxResult result = MessageBox.Show("Invoice information saved in the system. Do you want to create another invoice?", "Invoice saved", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result.Equals(MessageBoxResult.Yes))
                    {
                        btnNew_Click(sender, e);
                        btnSave.IsEnabled = true;
                        btnPrint.IsEnabled = true;
                    }
                }
                else
                {
                    // Printing stays off until a save succeeds.
                    btnPrint.IsEnabled = false;
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "btnSave_Click", LogonUser);
            }
        }

        /// <summary>
        /// A bill already marked saved goes straight to PDF; otherwise it is validated, saved and
        /// then exported. saveInvoice shows its own errors and does not throw, so the PDF is made
        /// only when InvoiceSaved shows that the save succeeded.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (InvoiceSaved)
                {
                    CreateInvoicePdf();
                }
                else
                {
                    if (IsDataValid())
                    {
                        saveInvoice();
                        if (InvoiceSaved)
                        {
                            CreateInvoicePdf();
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "btnFile_Click", LogonUser);
            }
        }

        /// <summary>
        /// Prints a saved bill, first saving it when its number is not found in the database. An
        /// unsaved bill is validated, saved and printed. A bill whose save fails is not printed.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (InvoiceSaved)
                {
                    if (!objDB.existsInvoice(lblInv.Content.ToString().Trim()))
                    {
                        saveInvoice();
                    }
                    if (InvoiceSaved)
                    {
                        printInvoice();
                    }
                }
                else
                {
                    if (IsDataValid())
                    {
                        saveInvoice();
                        if (InvoiceSaved)
                        {
                            printInvoice();
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "btnPrint_Click", LogonUser);
            }
        }

        /// <summary>
        /// A double-click anywhere on the grid appends a blank NEW line numbered after the last row
        /// and refreshes the totals; the new line has no batch, so the sums do not change.
        /// </summary>
        private void grdList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Numbering by row count keeps PKID equal to position plus one, which
                // GrdDelBtn_Click relies on.
                PKID = BillingInfo.Rows.Count + 1;
                string PKIDs = PKID.ToString();
                fillProductDetails(new[] { "", "", "", "0", "1", "0", "0", "0", "0", "NEW", "0", "0", "0", "N", "0", "0", "", PKIDs }, false);
                // Rebinding and refreshing makes the grid show the added row straight away.
                grdList.ItemsSource = BillingInfo.DefaultView;
                grdList.Items.Refresh();
                //Total quantity
                object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                if (sumObj != System.DBNull.Value)
                {
                    lblTotalQty.Content = sumObj.ToString().Trim();
                }
                object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                if (sumObj1 != System.DBNull.Value)
                {
                    lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                }
                object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                if (sumObj2 != System.DBNull.Value)
                {
                    lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "grdList_MouseDoubleClick", LogonUser);
            }
        }

        /// <summary>
        /// Resets the window for the next bill: one blank FIRST line, cleared patient and doctor,
        /// hidden detail boxes, a new invoice number and InvoiceSaved cleared. The tax label, the
        /// discount box and the sale and payment types keep their current values.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnSave.IsEnabled = true;
                btnPrint.IsEnabled = true;
                // On an empty table no placeholder line is added, so the grid stays empty until
                // Enter or a double-click adds one.
                if (BillingInfo.Rows.Count > 0)
                {
                    BillingInfo.Rows.Clear();
                    PKID = 1;
                    string PKIDs = PKID.ToString();
                    fillProductDetails(new[] { "", "", "", "0", "1", "0", "0", "0", "0", "FIRST", "0", "0", "0", "N", "0", "0", "", PKIDs }, false);
                    BillingInfo.AcceptChanges();
                    grdList.ItemsSource = BillingInfo.DefaultView;
                    grdList.Items.Refresh();
                }
                txtcustName.Text = "";
                txtcustPhone.Text = "";
                // '0' is the no-patient value that saveInvoice and the reward code test for.
                lblCustID.Content = "0";
                txtDues.Text = "";
                txtDoctor.Text = "";
                cmbDoctor.ItemsSource = null;
                lblDocID.Content = "0";
                displayCustInfo("H", false);
                displayDocInfo("H", false);
                fillInvoiceDefaults();
                // Set to empty rather than null, so btnHold_Click treats the new bill as holdable
                // with a total quantity of 0.
                lblTotalAmt.Content = "";
                lblTotalQty.Content = "";
                InvoiceSaved = false;
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "btnNew_Click", LogonUser);
            }
        }

        /// <summary>
        /// When the current cell moves after an edit, commits the row recorded by
        /// grdList_CellEditEnding and recalculates the three total labels from the committed
        /// values.
        /// </summary>
        private void grdList_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (rowBeingEdited != null)
                {
                    // EndEdit pushes pending edits into the DataRow, so the Compute calls below
                    // see the new values.
                    rowBeingEdited.EndEdit();
                    object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                    if (sumObj != System.DBNull.Value)
                    {
                        lblTotalQty.Content = sumObj.ToString().Trim();
                    }
                    object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                    if (sumObj1 != System.DBNull.Value)
                    {
                        lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                    }
                    object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                    if (sumObj2 != System.DBNull.Value)
                    {
                        lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "grdList_CurrentCellChanged", LogonUser);
            }
        }

        /// <summary>
        /// True when the trimmed text converts to a decimal in the current culture. Decimal text
        /// passes too, so '2.5' is accepted for Qty and then Convert.ToInt32 throws into the
        /// handler's catch.
        /// </summary>
        private bool isNumeric(string txtCurCell)
        {
            try
            {
                Convert.ToDecimal(txtCurCell.Trim());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Performs the same conversion test as isNumeric.
        /// </summary>
        private bool isDeci(string txtCurCell)
        {
            try
            {
                Convert.ToDecimal(txtCurCell.Trim());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Recalculates a line when a Bill, Qty, Disc%, S GST% or C GST% cell is committed. The row
        /// still holds its pre-edit values while this runs, so the new entry is read from the
        /// editing TextBox and computed values are written to the row directly. Cells are addressed
        /// by position in the column order set up in Window_Loaded, and branches are chosen by the
        /// upper-cased column header from the markup, so renaming a header disables its branch.
        /// </summary>
        private void grdList_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                System.Data.DataRowView drv = e.Row.Item as System.Data.DataRowView;
                // Remembered so grdList_CurrentCellChanged can end the edit and refresh totals
                // when the user moves to another cell.
                rowBeingEdited = drv;
                if (e.EditAction == System.Windows.Controls.DataGridEditAction.Commit)
                {
                    DataRow BillingInfoRow = (e.Row.Item as DataRowView).Row;
                    // Every numeric cell of the line is parsed before any branch runs; a DBNull in
                    // any of them converts to an empty string, the conversion throws, and the
                    // whole recalculation is skipped.
                    int qty = Convert.ToInt32(BillingInfoRow[4].ToString());
                    decimal discPer = Convert.ToDecimal(BillingInfoRow[6].ToString());
                    decimal rate = Convert.ToDecimal(BillingInfoRow[5].ToString());
                    decimal amountAftDisc = Convert.ToDecimal(BillingInfoRow[7].ToString());
                    decimal amount = Convert.ToDecimal(BillingInfoRow[8].ToString());
                    decimal StateGST = Convert.ToDecimal(BillingInfoRow[10].ToString());
                    decimal CenterGST = Convert.ToDecimal(BillingInfoRow[11].ToString());
                    decimal TaxAmt = Convert.ToDecimal(BillingInfoRow[14].ToString());
                    decimal total = Convert.ToDecimal(BillingInfoRow[15].ToString());
                    decimal discAmt = 0;
                    string txtCurCell = ((TextBox)e.EditingElement).Text;
                    // An empty entry is cancelled, so the cell stays in edit mode and nothing is
                    // recomputed.
                    if (txtCurCell == "")
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        if (e.Column.Header.ToString().ToUpper() == "BILL")
                        {
                            // A non-numeric Bill entry is replaced by 0 in the editor, and that 0
                            // is what gets stored in the cell.
                            if (!isNumeric(txtCurCell))
                            {
                                ((TextBox)e.EditingElement).Text = "0";
                            }
                        }
                        if (e.Column.Header.ToString().ToUpper() == "QTY")
                        {
                            if (isNumeric(txtCurCell))
                            {
                                qty = Convert.ToInt32(txtCurCell);
                                // With a discount, net rate becomes the rate less its discount
                                // share. Example: rate 50 with a 10 discount gives 45.
                                if (discPer > 0)
                                {
                                    amountAftDisc = rate - ((rate * discPer) / 100);
                                    BillingInfoRow[7] = amountAftDisc;
                                }

                                // A zero or negative quantity skips the amount and tax update in
                                // this branch.
                                if (qty > 0)
                                {
                                    BillingInfoRow[4] = qty;
                                    // Amount is net rate times quantity and total tax is per-unit
                                    // tax times quantity, e.g. 45 times 2 gives 90.
                                    amount = amountAftDisc * qty;
                                    BillingInfoRow[8] = amount;
                                    total = qty * TaxAmt;
                                    BillingInfoRow[15] = total;
                                }
                            }
                            else
                            {
                                ((TextBox)e.EditingElement).Text = "1";
                            }
                        }
                        if (e.Column.Header.ToString().ToUpper() == "DISC%")
                        {
                            if (isNumeric(txtCurCell))
                            {
                                discPer = Convert.ToDecimal(txtCurCell);
                                if (discPer > 0)
                                {
                                    BillingInfoRow[6] = discPer;
                                    discAmt = rate * discPer / 100;
                                    // TaxAmt holds the per-unit tax amount from column 14, so net
                                    // rate is rate plus that tax less the
                                    // discount; e.g. rate 50, tax 6 and 10% discount give 51.
                                    amountAftDisc = rate + TaxAmt - discAmt;
                                    BillingInfoRow[7] = amountAftDisc;
                                }
                                else
                                {
                                    // A zero discount resets net rate to rate plus per-unit tax
                                    // and recomputes the amount at the current quantity.
                                    amountAftDisc = rate + TaxAmt;
                                    BillingInfoRow[7] = amountAftDisc;
                                    amount = amountAftDisc * qty;
                                    BillingInfoRow[8] = amount;
                                }
                                if (qty > 0)
                                {
                                    amount = amountAftDisc * qty;
                                    BillingInfoRow[8] = amount;
                                }
                            }
                            else
                            {
                                ((TextBox)e.EditingElement).Text = "0";
                            }
                        }
                        // The GST branches only store the new rate; the shared block below
                        // recomputes tax and amounts from both rates.
                        if (e.Column.Header.ToString().ToUpper() == "S GST%")
                        {
                            if (isNumeric(txtCurCell))
                            {
                                StateGST = Convert.ToDecimal(txtCurCell);
                                BillingInfoRow[10] = StateGST;
                            }
                            else
                            {
                                ((TextBox)e.EditingElement).Text = "0";
                            }
                        }
                        if (e.Column.Header.ToString().ToUpper() == "C GST%")
                        {
                            if (isNumeric(txtCurCell))
                            {
                                CenterGST = Convert.ToDecimal(txtCurCell);
                                BillingInfoRow[11] = CenterGST;
                            }
                            else
                            {
                                ((TextBox)e.EditingElement).Text = "0";
                            }
                        }
                        // Shared recalculation that runs after every branch, Bill included.
                        // Example: rate 50 with S 6% and C 6% gives tax 6 per unit; a 10% discount
                        // takes off 5, so net rate is 51, and quantity 2 gives Amt 102 and
                        // TotalTax 12. No rounding is applied here, unlike in fillProductDetails.
                        decimal TotalGstP = StateGST + CenterGST;
                        if (TotalGstP > 0)
                        {
                            // The discount is taken again from the current percentage, so a Qty or
                            // GST edit keeps it applied.
                            if (discPer > 0)
                            {
                                BillingInfoRow[6] = discPer;
                                discAmt = rate * discPer / 100;
                            }
                            // Per-unit tax is recomputed from the rate and the combined GST
                            // percentage and stored in column 14 for later edits.
                            TaxAmt = rate * TotalGstP / 100;
                            amountAftDisc = rate + TaxAmt - discAmt;
                            BillingInfoRow[7] = amountAftDisc;
                            BillingInfoRow[14] = TaxAmt;
                            if (qty > 0)
                            {
                                amount = amountAftDisc * qty;
                                BillingInfoRow[8] = amount;
                                total = qty * TaxAmt;
                                BillingInfoRow[15] = total;
                            }
                        }
                        else
                        {
                            // Without any GST the per-unit and total tax are cleared, and the net
                            // rate is the rate less the discount.
                            BillingInfoRow[14] = 0;
                            BillingInfoRow[15] = 0;
                            if (discPer > 0)
                            {
                                BillingInfoRow[6] = discPer;
                                discAmt = rate * discPer / 100;
                            }
                            amountAftDisc = rate - discAmt;
                            BillingInfoRow[7] = amountAftDisc;
                            if (qty > 0)
                            {
                                amount = amountAftDisc * qty;
                                BillingInfoRow[8] = amount;
                            }
                        }
                        // Marks the recomputed values as unchanged before the totals below are
                        // read.
                        BillingInfoRow.AcceptChanges();
                        //Total quantity
                        object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                        if (sumObj != System.DBNull.Value)
                        {
                            lblTotalQty.Content = sumObj.ToString().Trim();
                        }
                        //amount
                        object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                        if (sumObj1 != System.DBNull.Value)
                        {
                            lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                        }
                        object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                        if (sumObj2 != System.DBNull.Value)
                        {
                            lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "grdList_CellEditEnding", LogonUser);
            }
        }

        /// <summary>
        /// Enter anywhere in the grid, even while typing in a cell, appends a blank NEW line and
        /// refreshes the totals. Being the preview event, it runs before the cell itself handles
        /// the key.
        /// </summary>
        private void grdList_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key.Equals(Key.Enter))
                {
                    // Numbered from the row count, like the double-click handler, so PKID stays
                    // equal to position plus one.
                    PKID = BillingInfo.Rows.Count + 1;
                    string PKIDs = PKID.ToString();
                    fillProductDetails(new[] { "", "", "", "0", "1", "0", "0", "0", "0", "NEW", "0", "0", "0", "N", "0", "0", "", PKIDs }, false);
                    grdList.ItemsSource = BillingInfo.DefaultView;
                    grdList.Items.Refresh();
                    //Total quantity
                    object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                    // No DBNull check here: DBNull converts to an empty string, so the label goes
                    // blank when no line has a batch.
                    lblTotalQty.Content = sumObj.ToString().Trim();
                    object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                    if (sumObj1 != System.DBNull.Value)
                    {
                        lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                    }
                    object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                    if (sumObj2 != System.DBNull.Value)
                    {
                        lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "grdList_PreviewKeyDown", LogonUser);
            }
        }
        /// <summary>
        /// Refreshes the three total labels whenever any grid cell loses focus, through the style
        /// EventSetter in the markup. These recalculations replace any adjustment that
        /// txtDiscAdj_LostFocus made to the net amount.
        /// </summary>
        private void OnCellLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                //Total quantity
                object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                if (sumObj != System.DBNull.Value)
                {
                    lblTotalQty.Content = sumObj.ToString().Trim();
                }
                //amount
                object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                if (sumObj1 != System.DBNull.Value)
                {
                    lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                }
                object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                if (sumObj2 != System.DBNull.Value)
                {
                    lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "OnCellLostFocus", LogonUser);
            }
        }

        /// <summary>
        /// Tab in a product box with more than 3 characters opens the medicine search dialog. When
        /// it returns 9 values, they fill the last line of the table with quantity 1 and no
        /// discount, recomputed by fillProductDetails. Shorter text shows a reminder and keeps
        /// focus in the box.
        /// </summary>
        private void txtProdName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Tab && sender is System.Windows.Controls.TextBox)
                {
                    var tb = (TextBox)sender;
                    string medName = tb.Text.Trim();
                    if (medName.Length > 3)
                    {
                        PopMedicines pDialog = new PopMedicines();
                        pDialog.MedNameToSearch = medName;
                        pDialog.ShowDialog();
                        // A null MedDetails, or any count other than 9, leaves the bill unchanged.
                        if (pDialog.MedDetails != null)
                        {
                            if (pDialog.MedDetails.Count == 9)
                            {
                                List<string> Meds = pDialog.MedDetails;
                                // Search values map to line fields as the call below shows: 0
                                // product, 5 batch, 6 expiry, 3 rate, 1 state GST, 2 central GST,
                                // 7 batch ID, 8 H1 flag and 4 packing.
                                string[] detail = Meds.ToArray();
                                ///                      { "Product", "1",         "ExpiryD", "Bill","Qty",  "Rate", "Disc", "NetRate", "Amt", "Status", "StateGST", "CenterGST", "BatchID", "H1Drug", "Packing" }
                                fillProductDetails(new[] { detail[0], detail[5], detail[6], "0", "1", detail[3], "0", "0", "0", "NEW", detail[1], detail[2], detail[7], detail[8], detail[4] }, true);
                                // Clearing ItemsSource before rebinding makes the grid rebuild its
                                // rows from the updated table.
                                grdList.ItemsSource = null;
                                grdList.ItemsSource = BillingInfo.DefaultView;
                                grdList.Items.Refresh();
                                //Total quantity
                                object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                                lblTotalQty.Content = sumObj.ToString().Trim();
                                object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                                if (sumObj1 != System.DBNull.Value)
                                {
                                    lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                                }
                                object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                                if (sumObj2 != System.DBNull.Value)
                                {
                                    lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please enter at least 4 digits for Product Name and press TAB/ENTER Key.");
                        tb.Text = medName.Trim();
                        tb.Focus();
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("Error: " + excp.Message);
                objDB.LogError(excp, "SalesReg", "txtProdName_KeyDown", LogonUser);
            }
        }

        /// <summary>
        /// Validates, refreshes the totals, shows past dues, then writes header and lines in one
        /// CreateInvoice call. On success it adds reward points for a known patient, sets
        /// InvoiceSaved, enables printing, turns Save off until a new bill and marks the source
        /// draft as used. InvoiceSaved is cleared first, so invalid data, which returns after
        /// IsDataValid's message, and failures, which show a message and are logged, never
        /// thrown, leave it false.
        /// </summary>
        private void saveInvoice()
        {
            try
            {
                InvoiceSaved = false;
                if (IsDataValid())
                {
                    //Total items
                    object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                    if (sumObj != System.DBNull.Value)
                    {
                        lblTotalQty.Content = sumObj.ToString().Trim();
                    }
                    //Final Taxable amount
                    object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                    if (sumObj1 != System.DBNull.Value)
                    {
                        lblTotalAmt.Content = Convert.ToDecimal(sumObj1).ToString("0.00");
                    }
                    // less the bill discount typed in txtDiscAdj
                    txtDiscAdj_LostFocus(this, null);
                    //Tax Amount
                    object sumObj2 = BillingInfo.Compute("SUM(TotalTax)", "BatchNo <> ''");
                    if (sumObj2 != System.DBNull.Value)
                    {
                        lblTotalTax.Content = Convert.ToDecimal(sumObj2).ToString("0.00");
                    }

                    // Past dues are only shown as a reminder; they are not added to the bill
                    // amount.
                    if (txtDues.Text.ToString().Length > 0)
                    {
                        decimal pastDues = Convert.ToDecimal(txtDues.Text.ToString().Trim());
                        if (pastDues > 0)
                        {
                            MessageBox.Show("Past dues to be paid: " + pastDues.ToString().Trim(), "Past Dues", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }

                    // The tax sent with the invoice is the TotalTax sum; IsDataValid has already
                    // required at least one batched line.
                    decimal totalTaxAmt = Convert.ToDecimal(sumObj2.ToString().Trim());

                    // Log text records bill number, total quantity and net amount as shown on the
                    // labels at this moment.
                    string LogMsg = "Invoice - " + lblInv.Content.ToString().Trim() + " created for total Items " + lblTotalQty.Content.ToString().Trim() +
                        " and Amount " + lblTotalAmt.Content.ToString().Trim();
                    string CustID = "";
                    if (lblCustID.Content == null)
                    {
                        CustID = "0";
                    }
                    else
                    {
                        CustID = lblCustID.Content.ToString().Trim();
                    }

                    string DoctorID = "";
                    if (lblDocID.Content == null)
                    {
                        DoctorID = "0";
                    }
                    else
                    {
                        DoctorID = lblDocID.Content.ToString().Trim();
                    }

                    // Sends the net amount from lblTotalAmt, which includes any txtDiscAdj
                    // adjustment, together with the whole BillingInfo table, blank lines included.
                    bool retStatus = objDB.CreateInvoice(lblInv.Content.ToString().Trim(), CustID, DoctorID,
                        lblTotalQty.Content.ToString().Trim(), totalTaxAmt, Convert.ToDecimal(lblTotalAmt.Content.ToString().Trim()),
                        cmbTranType.SelectedValue.ToString().Trim(), cmbPaymentType.SelectedValue.ToString().Trim(), LogonUser, "Invoice Header", LogMsg, BillingInfo);
                    if (retStatus)
                    {
                        // Points need a positive reward percentage and a known patient ID.
                        // Example: 2% of 1250.00 gives 25 points; Math.Round takes ties to even,
                        // so 2% of 625.00 is 12.5 and becomes 12.
                        if (RewardPercent > 0 && CustID.Length > 0 && CustID != "0")
                        {
                            decimal billAmount = Convert.ToDecimal(lblTotalAmt.Content.ToString().Trim());
                            int PointsToAdd = Convert.ToInt32(Math.Round(RewardPercent * billAmount / 100));
                            string RewardComment = PointsToAdd.ToString() + " Points added to customer ID " + CustID + " for Bill No " + lblInv.Content.ToString().Trim();
                            objDB.UpdateCustRewardPoints(Convert.ToInt32(CustID), PointsToAdd, lblInv.Content.ToString().Trim(), billAmount, LogonUser, RewardComment);
                        }

                        InvoiceSaved = true;
                        btnPrint.IsEnabled = true;
                        btnSave.IsEnabled = false;
                        // A reopened draft is marked as used only after the invoice itself has
                        // been saved.
                        if(this.draftBill != null)
                        {
                            objDB.UpdateDraftStatus(this.draftBill);
                        }
                    }
                    else
                    {
                        // A failed save clears InvoiceSaved, so Print and PDF will try to save
                        // again.
                        btnPrint.IsEnabled = false;
                        InvoiceSaved = false;
                        MessageBox.Show("There was an error while saving invoice information.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show("There was an error while saving invoice information.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                objDB.LogError(excp, "SalesReg", "saveInvoice", LogonUser);
            }
        }

        /// <summary>
        /// Copies the bill and shop details into invDS, builds the page and asks where to save the
        /// PDF. It passes 20 as the item count, so an A4 PDF always uses the single-copy layout.
        /// Rendering and saving errors are handled by the inner catch, errors while filling invDS
        /// by the outer one.
        /// </summary>
        private void CreateInvoicePdf()
        {
            try
            {
                // Clearing first stops rows from an earlier print or PDF from piling up in the
                // report tables.
                invDS.Clear();
                foreach (DataRow brows in BillingInfo.Rows)
                {
                    // ItemArray copies values by position, so the SalesInvoice table must have its
                    // columns in the same order as BillingInfo.
                    invDS.Tables["SalesInvoice"].Rows.Add(brows.ItemArray);
                }
                DataRow invHrows = invDS.Tables["InvoiceHeader"].NewRow();
                invHrows["PatientName"] = txtcustName.Text.Trim().ToUpper();
                invHrows["BillNo"] = lblInv.Content.ToString().Trim().ToUpper();
                invHrows["DoctorName"] = txtDoctor.Text.Trim().ToUpper();
                // The bill date comes from lblDt, while the page header prints today's date
                // instead.
                invHrows["InvoiceDate"] = lblDt.Content.ToString().Trim();

                invDS.Tables["InvoiceHeader"].Rows.Add(invHrows);

                // Unlike printInvoice, shop details are added here whatever the paper type.
                DataRow invBrows = invDS.Tables["BusinessDetails"].NewRow();
                invBrows["BusName"] = System.Windows.Application.Current.Properties["BusName"].ToString();
                invBrows["BusAddr"] = System.Windows.Application.Current.Properties["BusAddr"].ToString();
                invBrows["BusLogo"] = System.Windows.Application.Current.Properties["BusLogo"].ToString();
                invBrows["RegistNo"] = System.Windows.Application.Current.Properties["BusRegistNo"].ToString();
                invBrows["DLNo"] = System.Windows.Application.Current.Properties["BusDL"].ToString();
                invBrows["BusPhone"] = System.Windows.Application.Current.Properties["BusPhone"].ToString();
                invBrows["BusMobile"] = System.Windows.Application.Current.Properties["BusMobile"].ToString();
                invBrows["GSTNo"] = System.Windows.Application.Current.Properties["BusGST"].ToString();

                invDS.Tables["BusinessDetails"].Rows.Add(invBrows);
                invDS.AcceptChanges();

                MigraDoc.DocumentObjectModel.Document doc = PreparePage(invReportType.ToUpper().Trim(), 20);

                PdfSharp.Pdf.PdfDocument pdf = new PdfSharp.Pdf.PdfDocument();
                MigraDoc.Rendering.PdfDocumentRenderer render = new MigraDoc.Rendering.PdfDocumentRenderer();
                try
                {
                    render.PdfDocument = pdf;
                    render.Document = doc;
                    // The document is rendered fully before the dialog opens, so a cancelled
                    // dialog discards the finished work.
                    render.RenderDocument();

                    Microsoft.Win32.SaveFileDialog sfdlg = new Microsoft.Win32.SaveFileDialog();
                    sfdlg.DefaultExt = ".pdf";
                    sfdlg.Filter = "Pdf files (*.pdf)|*.pdf";
                    // The dialog only opens in this folder; staff can save anywhere.
                    sfdlg.InitialDirectory = @"C:\Temp";
                    if (sfdlg.ShowDialog() == true)
                    {
                        pdf.Save(sfdlg.FileName);
                        MessageBox.Show("Pdf file of the bill saved on your system.", "Digital Bill (pdf)", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Please select file location for saving to your system.", "Digital Bill (pdf)", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                catch (Exception excp)
                {
                    MessageBox.Show(excp.Message, "Pdf creation", MessageBoxButton.OK, MessageBoxImage.Error);
                    objDB.LogError(excp, "SalesReg", "CreateInvoicePdf", LogonUser);
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, "Pdf creation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                objDB.LogError(excp, "SalesReg", "CreateInvoicePdf", LogonUser);
            }
        }

        /// <summary>
        /// Fills invDS as CreateInvoicePdf does, builds the page and sends it to the printer
        /// through MigraDocPrintDocument with default printer settings. The row count, blank lines
        /// included, picks the layout: fewer than 11 rows give two copies on one A4 sheet, more
        /// give one.
        /// </summary>
        private void printInvoice()
        {
            try
            {
                // Clears results of an earlier print or PDF before copying the current lines in.
                invDS.Clear();
                foreach (DataRow brows in BillingInfo.Rows)
                {
                    invDS.Tables["SalesInvoice"].Rows.Add(brows.ItemArray);
                }
                DataRow invHrows = invDS.Tables["InvoiceHeader"].NewRow();
                invHrows["PatientName"] = txtcustName.Text.Trim().ToUpper();
                invHrows["BillNo"] = lblInv.Content.ToString().Trim().ToUpper();
                invHrows["DoctorName"] = txtDoctor.Text.Trim().ToUpper();
                invHrows["InvoiceDate"] = lblDt.Content.ToString().Trim();

                invDS.Tables["InvoiceHeader"].Rows.Add(invHrows);

                if (invReportType.ToUpper().Trim() == "A4PLAINPAPER")
                {
                    // Only for A4 paper
                    DataRow invBrows = invDS.Tables["BusinessDetails"].NewRow();
                    // Shop details are needed by the header and footer, which read the first
                    // BusinessDetails row.
                    invBrows["BusName"] = System.Windows.Application.Current.Properties["BusName"].ToString();
                    invBrows["BusAddr"] = System.Windows.Application.Current.Properties["BusAddr"].ToString();
                    invBrows["BusLogo"] = System.Windows.Application.Current.Properties["BusLogo"].ToString();
                    invBrows["RegistNo"] = System.Windows.Application.Current.Properties["BusRegistNo"].ToString();
                    invBrows["DLNo"] = System.Windows.Application.Current.Properties["BusDL"].ToString();
                    invBrows["BusPhone"] = System.Windows.Application.Current.Properties["BusPhone"].ToString();
                    invBrows["BusMobile"] = System.Windows.Application.Current.Properties["BusMobile"].ToString();
                    invBrows["GSTNo"] = System.Windows.Application.Current.Properties["BusGST"].ToString();

                    invDS.Tables["BusinessDetails"].Rows.Add(invBrows);
                }
                invDS.AcceptChanges();
                // Counts every row, including blank lines without a batch, so blank lines can push
                // a bill into the single-copy layout.
                int iCount = BillingInfo.Rows.Count;
                MigraDoc.DocumentObjectModel.Document doc = PreparePage(invReportType.ToUpper().Trim(), iCount);

                MigraDoc.Rendering.Printing.MigraDocPrintDocument pdoc = new MigraDoc.Rendering.Printing.MigraDocPrintDocument();
                MigraDoc.Rendering.DocumentRenderer pRender = new MigraDoc.Rendering.DocumentRenderer(doc);
                try
                {
                    // PrepareDocument lays the pages out before the renderer is handed to the
                    // print document.
                    pRender.PrepareDocument(null);
                    pdoc.Renderer = pRender;

                    pdoc.Print();
                    MessageBox.Show("Printing done", "Printing", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception excp)
                {
                    MessageBox.Show(excp.Message, "Printing Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    objDB.LogError(excp, "SalesReg", "PrintInvoice", LogonUser);
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, "Printing Error", MessageBoxButton.OK, MessageBoxImage.Error);
                objDB.LogError(excp, "SalesReg", "PrintInvoice", LogonUser);
            }
        }

        private void btnHold_Click(object sender, RoutedEventArgs e)
        {
            // ***** Putting invoice on hold means it will is kept as draft in cons sales table
            string CustID = "0";
            // CustID and DoctorID fall back to '0' when their labels hold nothing.
            if (lblCustID.Content != null)
            {
                CustID = lblCustID.Content.ToString().Trim();
            }
            string DoctorID = "0";
            if (lblDocID.Content != null)
            {
                DoctorID = lblDocID.Content.ToString().Trim();
            }
            // Log text names the bill number and the phone the draft is stored under.
            string LogMsg = "Draft saved for Invoice No " + lblInv.Content.ToString() + " and customer Phone " + txtcustPhone.Text.Trim();

            // A null quantity label, as on a fresh window before any total was computed, counts as
            // nothing to hold; an empty label, as after btnNew_Click, still holds with a quantity
            // of 0.
            if (lblTotalQty.Content != null)
            {
                int totalQty = 0;
                if (lblTotalQty.Content.ToString().Trim().Length > 0) { totalQty = Convert.ToInt32(lblTotalQty.Content.ToString().Trim()); }
                try
                {
                    // The phone is required because the draft is reopened later by its patient
                    // phone and bill number.
                    if (txtcustPhone.Text.Trim().Length == 0)
                    {
                        MessageBox.Show("Please enter Patient Phone Number for putting invoice on Hold.", "Phone Number Required", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (objDB.CreateDraft(lblInv.Content.ToString(), txtcustPhone.Text.Trim(), CustID, DoctorID, totalQty, "DRAFT", LogonUser, "Draft added", LogMsg, BillingInfo))
                    {
                        // After a successful hold, staff may start a new bill at once; otherwise
                        // the held bill stays on screen.
                        MessageBoxResult result = MessageBox.Show("Invoice has been put on HOLD in the system. Do you want to create another invoice?", "Invoice Hold", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result.Equals(MessageBoxResult.Yes))
                        {
                            btnNew_Click(sender, e);
                            btnSave.IsEnabled = true;
                            btnPrint.IsEnabled = true;
                        }
                    }
                    else
                    {
                        MessageBox.Show("There was an error while putting this invoice on Hold.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception excp)
                {
                    objDB.LogError(excp, "SalesReg", "btnPrint_Click", LogonUser);
                    MessageBox.Show("There was an error while putting this invoice on Hold.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("There is nothing to put on Hold.", "No Hold applicable", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtDiscAdj_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Same filter as the dues box: only digits and '.' are accepted.
            char key = e.Text[0];
            if (!Char.IsDigit(key))
            {
                if (key != '.')
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Sets the net amount label to the lines' total less the discount box each time the box
        /// loses focus, so leaving it twice gives the same amount: 500.00 with 20 becomes 480.00.
        /// Any grid total refresh recomputes the label from the lines and drops the adjustment, and
        /// saveInvoice takes it off again. With no batched line the label is left as it is.
        /// </summary>
        private void txtDiscAdj_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal discAdj = 0;
                decimal billTotal = 0;
                // An empty box subtracts 0, which only reformats the label to two decimals.
                if (txtDiscAdj.Text.Length > 0)
                {
                    discAdj = Convert.ToDecimal(txtDiscAdj.Text.Trim());
                }
                object sumObj1 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                if (sumObj1 != System.DBNull.Value)
                {
                    billTotal = Convert.ToDecimal(sumObj1);
                    billTotal = billTotal - discAdj;
                    lblTotalAmt.Content = billTotal.ToString("0.00");
                }
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "txtDiscAdj_lostFocus", LogonUser);
                MessageBox.Show("There was an error while calculating discount.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Sets Verdana as the base font, a right tab stop at 2cm for the header style and a
        /// centred one for the footer style, a 9-point 'Table' style used by the item tables, and a
        /// spaced 'Reference' style.
        /// </summary>
        private void DefineStyles(MigraDoc.DocumentObjectModel.Document document)
        {
            document.Styles["Normal"].Font.Name = "Verdana";

            document.Styles["Header"].ParagraphFormat.AddTabStop("2cm", MigraDoc.DocumentObjectModel.TabAlignment.Right);
            document.Styles["Footer"].ParagraphFormat.AddTabStop("2cm", MigraDoc.DocumentObjectModel.TabAlignment.Center);

            MigraDoc.DocumentObjectModel.Style style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Verdana";
            style.Font.Size = 9;

            MigraDoc.DocumentObjectModel.Style tableStyle = document.Styles.AddStyle("Reference", "Normal");
            tableStyle.ParagraphFormat.SpaceBefore = "5mm";
            tableStyle.ParagraphFormat.SpaceAfter = "5mm";
            tableStyle.ParagraphFormat.TabStops.AddTabStop("2cm", MigraDoc.DocumentObjectModel.TabAlignment.Right);
        }
        /// <summary>
        /// Places the first-copy header on the first section at fixed distances from the page top:
        /// logo, title and licence text, shop name at 1.5cm, address at 1.9cm, then patient,
        /// doctor, bill number and today's date at 2.4cm. It reads the first BusinessDetails row of
        /// invDS, so the caller must add that row first.
        /// </summary>
        private void addHeaderInfo(MigraDoc.DocumentObjectModel.Document document)
        {
            try
            {
                MigraDoc.DocumentObjectModel.Section section = document.Sections[0];
                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfName = section.AddTextFrame();
                tfName.Height = "1.0cm";
                tfName.Width = "5.0cm";
                tfName.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                // Relative to the page, so each MarginTop below is a distance from the page top
                // rather than following earlier content.
                tfName.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfName.MarginTop = "0.5";
                tfName.MarginLeft = "0.5cm";

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfTitle = section.AddTextFrame();
                tfTitle.Height = "1.0cm";
                tfTitle.Width = "6.0cm";
                tfTitle.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Center;
                tfTitle.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfTitle.MarginTop = "0.5";

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfDL = section.AddTextFrame();
                tfDL.Height = "1.0cm";
                tfDL.Width = "7.0cm";
                tfDL.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                tfDL.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfDL.MarginTop = "0.5";

                // The default logo is the icon in AppData beside the running assembly; the
                // LOGOPATH setting replaces it only when it is non-blank and the file exists.
                string LogoPath = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName + "\\AppData\\Applogo.ico";
                DataTable appSettings = objDB.getAppUserSettings();
                if (appSettings.Rows.Count > 0)
                {
                    DataRow[] setrows = appSettings.Select("SettName='LOGOPATH'");
                    if (setrows.Length != 0)
                    {
                        if (setrows[0]["CurrVal"].ToString().Trim().Length > 0 && File.Exists(setrows[0]["CurrVal"].ToString().Trim()))
                        {
                            LogoPath = setrows[0]["CurrVal"].ToString().Trim();
                        }
                    }
                }
                MigraDoc.DocumentObjectModel.Paragraph pName = tfName.AddParagraph();
                MigraDoc.DocumentObjectModel.Shapes.Image aLogo = pName.AddImage(LogoPath);
                aLogo.Height = "1.0cm";
                aLogo.Width = "1.0cm";
                aLogo.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Line;
                aLogo.RelativeHorizontal = MigraDoc.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                aLogo.Top = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Top;
                aLogo.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                // WrapStyle.Through lets text run over the logo instead of flowing around it.
                aLogo.WrapFormat.Style = MigraDoc.DocumentObjectModel.Shapes.WrapStyle.Through;
                pName.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                MigraDoc.DocumentObjectModel.Paragraph pTitle = tfTitle.AddParagraph();
                pTitle.AddText("GST INVOICE");
                pTitle.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                pTitle.Format.Font.Italic = true;

                MigraDoc.DocumentObjectModel.Paragraph pDL = tfDL.AddParagraph();
                // GSTIN and licence number go on two lines in the right-hand frame.
                pDL.AddText("GSTIN : " + invDS.Tables["BusinessDetails"].Rows[0]["GSTNo"].ToString() + "\nD.L.No. : " + invDS.Tables["BusinessDetails"].Rows[0]["DLNo"].ToString());
                pDL.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfBusName = section.AddTextFrame();
                tfBusName.Height = "0.75cm";
                tfBusName.Width = "18.0cm";
                tfBusName.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Center;
                tfBusName.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfBusName.MarginTop = "1.5cm";

                MigraDoc.DocumentObjectModel.Paragraph pBus = tfBusName.AddParagraph();
                pBus.AddText(invDS.Tables["BusinessDetails"].Rows[0]["BusName"].ToString());
                pBus.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                pBus.Format.Font.Bold = true;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfBusDetails = section.AddTextFrame();
                tfBusDetails.Height = "0.5cm";
                tfBusDetails.Width = "18.0cm";
                tfBusDetails.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfBusDetails.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfBusDetails.MarginTop = "1.90cm";

                MigraDoc.DocumentObjectModel.Paragraph pBusDetails = tfBusDetails.AddParagraph();
                pBusDetails.AddText(invDS.Tables["BusinessDetails"].Rows[0]["BusAddr"].ToString() + ", Phone : " + invDS.Tables["BusinessDetails"].Rows[0]["BusPhone"].ToString());
                pBusDetails.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                string pName1 = "";
                if (txtcustName.Text.Length > 0) pName1 = txtcustName.Text.Trim();
                string docName1 = "";
                if (txtDoctor.Text.Length > 0) docName1 = txtDoctor.Text.Trim();
                string BillNo = "";
                if (lblInv.Content != null)
                {
                    BillNo = lblInv.Content.ToString().Trim();
                }
                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfCust = section.AddTextFrame();
                tfCust.Height = "0.5cm";
                tfCust.Width = "7.0cm";
                tfCust.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfCust.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfCust.MarginTop = "2.40cm";
                MigraDoc.DocumentObjectModel.Paragraph pCust = tfCust.AddParagraph();
                // Patient and doctor share one frame, one per line.
                pCust.AddText("Patient Name : " + pName1 + "\n\rPresc. by Dr. : " + docName1);
                pCust.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfOrdBy = section.AddTextFrame();
                tfOrdBy.Height = "0.5cm";
                tfOrdBy.Width = "7.0cm";
                tfOrdBy.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                tfOrdBy.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfOrdBy.RelativeHorizontal = MigraDoc.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                tfOrdBy.MarginTop = "2.40cm";
                MigraDoc.DocumentObjectModel.Paragraph pOrdBy = tfOrdBy.AddParagraph();
                // The printed date is today's date, not lblDt, so a reprint on a later day shows
                // the new date.
                pOrdBy.AddText("Bill No. : " + BillNo + "\n\rDate : " + (DateTime.Today).ToShortDateString());
                pOrdBy.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "addHeaderInfo", LogonUser);
                MessageBox.Show("There was an error while printing header of the invoice.", "Error - Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Builds the line table inside a frame placed topMargin from the page top: a heading row,
        /// one row per bill line showing net rate and amount, a totals row, an optional points row
        /// and a currency note. Every row of BillingInfo is printed, blank lines included, while
        /// the totals count only lines with a batch.
        /// </summary>
        private void addMedDetailsTable(MigraDoc.DocumentObjectModel.Document document, string topMargin)
        {
            try
            {
                string currShow = ""; string currShowStr = "";
                if (System.Windows.Application.Current.Properties["BILLCURR"] != null)
                {
                    currShow = System.Windows.Application.Current.Properties["BILLCURR"].ToString();
                }
                // Without BILLCURR the note falls back to Indian rupees.
                if (currShow.Trim().Length > 0)
                {
                    currShowStr = "*** All figures in " + currShow.Trim() + " ***";
                }
                else
                {
                    currShowStr = "*** All figures in Indian RUPEES ***";
                }

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfMedList = document.Sections[0].AddTextFrame();
                tfMedList.Width = "18.0cm";
                tfMedList.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfMedList.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfMedList.RelativeHorizontal = MigraDoc.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                tfMedList.MarginTop = topMargin;
                // The empty paragraph adds a line of space inside the frame above the table.
                MigraDoc.DocumentObjectModel.Paragraph pEmpty = tfMedList.AddParagraph();
                pEmpty.AddText("");

                MigraDoc.DocumentObjectModel.Tables.Table itemtable = tfMedList.AddTable();
                itemtable.Style = "Table";
                itemtable.Borders.Width = 0.25;
                itemtable.Borders.Left.Width = 0.5;
                itemtable.Borders.Right.Width = 0.5;
                itemtable.Rows.LeftIndent = 0;
                itemtable.Rows.Height = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(0.4);

                // The six column widths add up to 18cm, the width of the frame.
                itemtable.AddColumn("5.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("3.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("3.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("2.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("2.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("3.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                MigraDoc.DocumentObjectModel.Tables.Row itemrow1 = itemtable.AddRow();
                // HeadingFormat repeats this row at the top of each page the table runs onto.
                itemrow1.HeadingFormat = true;
                itemrow1.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Format.Font.Bold = true;
                itemrow1.Cells[0].AddParagraph("Product Name");
                itemrow1.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[1].AddParagraph("Batch No.");
                itemrow1.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[2].AddParagraph("Expiry");
                itemrow1.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[3].AddParagraph("Rate");
                itemrow1.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[4].AddParagraph("Qty");
                itemrow1.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[5].AddParagraph("Amount");
                itemrow1.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                if (BillingInfo.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow brow in BillingInfo.Rows)
                    {
                        MigraDoc.DocumentObjectModel.Tables.Row itemrow2 = itemtable.AddRow();
                        itemrow2.Cells[0].AddParagraph(brow["Product"].ToString());
                        itemrow2.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrow2.Cells[1].AddParagraph(brow["BatchNo"].ToString());
                        itemrow2.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrow2.Cells[2].AddParagraph(brow["ExpiryD"].ToString());
                        itemrow2.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                        // The printed Rate column shows NetRate, the rate after tax and discount.
                        itemrow2.Cells[3].AddParagraph(Convert.ToDecimal(brow["NetRate"]).ToString("0.00"));
                        itemrow2.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        itemrow2.Cells[4].AddParagraph(brow["Qty"].ToString());
                        itemrow2.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        itemrow2.Cells[5].AddParagraph(Convert.ToDecimal(brow["Amt"]).ToString("0.00"));
                        itemrow2.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    }
                }

                object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                string totItems = "";
                string totAmount = "";
                if (sumObj != System.DBNull.Value)
                {
                    totItems = sumObj.ToString().Trim();
                }
                object sumObj2 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                if (sumObj2 != System.DBNull.Value)
                {
                    totAmount = Convert.ToDecimal(sumObj2).ToString("0.00");
                }

                MigraDoc.DocumentObjectModel.Tables.Row itemrowT = itemtable.AddRow();
                itemrowT.Cells[0].AddParagraph("Items : " + totItems);
                itemrowT.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                // MergeRight 3 spans columns 0 to 3 for the item count; cells 4 and 5 hold the
                // label and the sum of Amt.
                itemrowT.Cells[0].MergeRight = 3;
                itemrowT.Cells[4].AddParagraph("Net Amt.");
                itemrowT.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                itemrowT.Cells[5].AddParagraph(totAmount);
                itemrowT.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                // Points shown are recomputed from lblTotalAmt, which can include a txtDiscAdj
                // adjustment, while the Net Amt row is the plain sum of Amt.
                if (RewardPercent > 0)
                {
                    decimal billAmount = Convert.ToDecimal(lblTotalAmt.Content.ToString().Trim());
                    Int16 PointsToAdd = Convert.ToInt16(Math.Round(RewardPercent * billAmount / 100));
                    string CustID = "";
                    if (lblCustID.Content == null)
                    {
                        CustID = "0";
                    }
                    else
                    {
                        CustID = lblCustID.Content.ToString().Trim();
                    }

                    if (CustID != "0" && CustID.Length > 0)
                    {
                        // saveInvoice has already added this bill's points to the stored balance.
                        int PointsInHand = objDB.getCustRewardPoints(Convert.ToInt32(CustID));

                        MigraDoc.DocumentObjectModel.Tables.Row itemrowR = itemtable.AddRow();
                        itemrowR.Cells[0].AddParagraph("Points earned in this bill : " + PointsToAdd.ToString());
                        itemrowR.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        // Cells 0 and 1 hold the points earned and cells 2 to 5 the running total.
                        itemrowR.Cells[0].MergeRight = 1;
                        itemrowR.Cells[2].AddParagraph("Points till date: " + PointsInHand.ToString());
                        itemrowR.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrowR.Cells[2].MergeRight = 3;
                    }
                }

                MigraDoc.DocumentObjectModel.Tables.Row itemrow3 = itemtable.AddRow();
                itemrow3.Cells[0].AddParagraph(currShowStr);
                // MergeRight 5 spans all six columns for the currency note.
                itemrow3.Cells[0].MergeRight = 5;
                itemrow3.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                itemrow3.Cells[0].Format.Font.Size = 7;
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "addMedDetailsTable", LogonUser);
                MessageBox.Show("There was an error while adding details of the medicines.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the same table in the section's normal flow instead of a positioned frame, after
        /// two empty paragraphs, and without the currency note.
        /// </summary>
        private void addMedDetailsTable(MigraDoc.DocumentObjectModel.Document document)
        {
            try
            {
                MigraDoc.DocumentObjectModel.Section section = document.Sections[0];

                section.AddParagraph("");
                section.AddParagraph("");

                MigraDoc.DocumentObjectModel.Tables.Table itemtable = section.AddTable();
                itemtable.Style = "Table";
                itemtable.Borders.Width = 0.25;
                itemtable.Borders.Left.Width = 0.5;
                itemtable.Borders.Right.Width = 0.5;
                itemtable.Rows.LeftIndent = 0;
                itemtable.Rows.Height = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(0.4);

                itemtable.AddColumn("5.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("3.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("3.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("2.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("2.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemtable.AddColumn("3.0cm").Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                MigraDoc.DocumentObjectModel.Tables.Row itemrow1 = itemtable.AddRow();
                itemrow1.HeadingFormat = true;
                itemrow1.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Format.Font.Bold = true;
                itemrow1.Cells[0].AddParagraph("Product Name");
                itemrow1.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[1].AddParagraph("Batch No.");
                itemrow1.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[2].AddParagraph("Expiry");
                itemrow1.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[3].AddParagraph("Rate");
                itemrow1.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[4].AddParagraph("Qty");
                itemrow1.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                itemrow1.Cells[5].AddParagraph("Amount");
                itemrow1.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                if (BillingInfo.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow brow in BillingInfo.Rows)
                    {
                        MigraDoc.DocumentObjectModel.Tables.Row itemrow2 = itemtable.AddRow();
                        itemrow2.Cells[0].AddParagraph(brow["Product"].ToString());
                        itemrow2.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrow2.Cells[1].AddParagraph(brow["BatchNo"].ToString());
                        itemrow2.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrow2.Cells[2].AddParagraph(brow["ExpiryD"].ToString());
                        itemrow2.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                        itemrow2.Cells[3].AddParagraph(Convert.ToDecimal(brow["NetRate"]).ToString("0.00"));
                        itemrow2.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        itemrow2.Cells[4].AddParagraph(brow["Qty"].ToString());
                        itemrow2.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        itemrow2.Cells[5].AddParagraph(Convert.ToDecimal(brow["Amt"]).ToString("0.00"));
                        itemrow2.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    }
                }

                object sumObj = BillingInfo.Compute("SUM(QTY)", "BatchNo <> ''");
                string totItems = "";
                string totAmount = "";
                if (sumObj != System.DBNull.Value)
                {
                    totItems = sumObj.ToString().Trim();
                }
                object sumObj2 = BillingInfo.Compute("SUM(AMT)", "BatchNo <> ''");
                if (sumObj2 != System.DBNull.Value)
                {
                    totAmount = Convert.ToDecimal(sumObj2).ToString("0.00");
                }

                MigraDoc.DocumentObjectModel.Tables.Row itemrowT = itemtable.AddRow();
                itemrowT.Cells[0].AddParagraph("Items : " + totItems);
                itemrowT.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                itemrowT.Cells[0].MergeRight = 3;
                itemrowT.Cells[4].AddParagraph("Net Amt.");
                itemrowT.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                itemrowT.Cells[5].AddParagraph(totAmount);
                itemrowT.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                // Points follow the same rule as in the positioned table: computed from
                // lblTotalAmt and shown only for a known patient.
                if (RewardPercent > 0)
                {
                    decimal billAmount = Convert.ToDecimal(lblTotalAmt.Content.ToString().Trim());
                    Int16 PointsToAdd = Convert.ToInt16(Math.Round(RewardPercent * billAmount / 100));

                    string CustID = "";
                    if (lblCustID.Content == null)
                    {
                        CustID = "0";
                    }
                    else
                    {
                        CustID = lblCustID.Content.ToString().Trim();
                    }

                    if (CustID != "0" && CustID.Length > 0)
                    {
                        int PointsInHand = objDB.getCustRewardPoints(Convert.ToInt32(CustID));

                        MigraDoc.DocumentObjectModel.Tables.Row itemrowR = itemtable.AddRow();
                        itemrowR.Cells[0].AddParagraph("Points earned in this bill : " + PointsToAdd.ToString());
                        itemrowR.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrowR.Cells[0].MergeRight = 1;
                        itemrowR.Cells[2].AddParagraph("Points till date: " + PointsInHand.ToString());
                        itemrowR.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        itemrowR.Cells[2].MergeRight = 3;
                    }
                }
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "addMedDetailsTable", LogonUser);
                MessageBox.Show("There was an error while adding details of the medicines.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Places two footer frames at the same distance from the page top: a 'For' line with the
        /// shop name on the right, and the advice and jurisdiction notes on the left.
        /// </summary>
        private void addFooterInfo(MigraDoc.DocumentObjectModel.Document document, string topMargin)
        {
            try
            {
                MigraDoc.DocumentObjectModel.Section section = document.Sections[0];
                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfFooter2 = section.AddTextFrame();
                tfFooter2.Height = "0.5cm";
                tfFooter2.Width = "8.0cm";
                tfFooter2.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                tfFooter2.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfFooter2.MarginTop = topMargin;
                MigraDoc.DocumentObjectModel.Paragraph pFooter2 = tfFooter2.AddParagraph();
                pFooter2.AddText("For : " + invDS.Tables["BusinessDetails"].Rows[0]["BusName"].ToString());
                pFooter2.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfFooter3 = section.AddTextFrame();
                tfFooter3.Height = "0.5cm";
                tfFooter3.Width = "10.0cm";
                tfFooter3.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfFooter3.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfFooter3.MarginTop = topMargin;
                MigraDoc.DocumentObjectModel.Paragraph pFooter3 = tfFooter3.AddParagraph();
                pFooter3.AddText("* Consult your Doctor before use.\n\r* Subject to JAIPUR Jurisdiction.");
                pFooter3.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "addFooterInfo", LogonUser);
                MessageBox.Show("There was an error while adding information to printing page.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates a styled document and, for A4PLAINPAPER, chooses the layout by item count: under
        /// 11 lines two copies on one sheet, otherwise one. Any other type, 'ABC' included, returns
        /// a document without sections. Errors are logged and the partly built document is still
        /// returned.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Document PreparePage(string InvType, int TotalItems)
        {
            MigraDoc.DocumentObjectModel.Document doc = new MigraDoc.DocumentObjectModel.Document();
            DefineStyles(doc);
            try
            {
                switch (InvType.ToUpper().Trim())
                {
                    case "A4PLAINPAPER":
                        MigraDoc.DocumentObjectModel.PageSetup pageCon = doc.DefaultPageSetup.Clone();
                        pageCon.PageWidth = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(21.00);
                        pageCon.PageHeight = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(29.70);
                        pageCon.TopMargin = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(1.00);
                        pageCon.BottomMargin = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(1.00);
                        pageCon.LeftMargin = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(1.50);
                        pageCon.RightMargin = MigraDoc.DocumentObjectModel.Unit.FromCentimeter(1.50);

                        // Example: 10 lines plus heading, totals, points and note rows make 14
                        // rows of 0.4cm, about 5.6cm, which fits between the table top at 3.5cm
                        // and the footer at 12cm; 11 or more lines take the full page.
                        if (TotalItems < 11)
                        {
                            printDouble(doc);
                        }
                        else
                        {
                            printSingle(doc);
                        }
                        break;
                    case "ABC":
                        break;
                }
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "rptLeakage", "CreatePage", LogonUser);
                MessageBox.Show("Error occurred while creating the document.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return doc;
        }

        /// <summary>
        /// Lays out two copies of the bill on one portrait page: the first from the top with its
        /// footer at 12cm, a dotted separator line at 13cm, then a second copy built here with the
        /// same elements about 14cm lower and its footer at 27cm. Both copies read invDS and the
        /// form, so they carry the same data.
        /// </summary>
        private void printDouble(MigraDoc.DocumentObjectModel.Document document)
        {
            try
            {
                MigraDoc.DocumentObjectModel.Section section = document.AddSection();
                section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Portrait;

                // The first copy reuses the shared header, table and footer methods, which all
                // draw on the section just added.
                addHeaderInfo(document);
                addMedDetailsTable(document, "3.5cm");
                addFooterInfo(document, "12cm");

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfSeparator = section.AddTextFrame();
                tfSeparator.Height = "1.0cm";
                tfSeparator.Width = "18.0cm";
                tfSeparator.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Center;
                tfSeparator.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfSeparator.MarginTop = "13cm";
                MigraDoc.DocumentObjectModel.Paragraph pSeparator = tfSeparator.AddParagraph();
                pSeparator.AddText("......................................................................................................");
                pSeparator.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfName = section.AddTextFrame();
                tfName.Height = "1.0cm";
                tfName.Width = "5.0cm";
                tfName.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfName.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfName.MarginTop = "14cm";
                tfName.MarginLeft = "0.5cm";

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfTitle = section.AddTextFrame();
                tfTitle.Height = "1.0cm";
                tfTitle.Width = "6.0cm";
                tfTitle.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Center;
                tfTitle.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfTitle.MarginTop = "14.0cm";

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfDL = section.AddTextFrame();
                tfDL.Height = "1.0cm";
                tfDL.Width = "7.0cm";
                tfDL.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                tfDL.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfDL.MarginTop = "14.0cm";

                // Same logo rule as addHeaderInfo: the setting is used only when it names an
                // existing file.
                string LogoPath = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName + "\\AppData\\Applogo.ico";
                DataTable appSettings = objDB.getAppUserSettings();
                if (appSettings.Rows.Count > 0)
                {
                    DataRow[] setrows = appSettings.Select("SettName='LOGOPATH'");
                    if (setrows.Length != 0)
                    {
                        if (setrows[0]["CurrVal"].ToString().Trim().Length > 0 && File.Exists(setrows[0]["CurrVal"].ToString().Trim()))
                        {
                            LogoPath = setrows[0]["CurrVal"].ToString().Trim();
                        }
                    }
                }
                MigraDoc.DocumentObjectModel.Paragraph pName = tfName.AddParagraph();
                MigraDoc.DocumentObjectModel.Shapes.Image aLogo = pName.AddImage(LogoPath);
                aLogo.Height = "1.0cm";
                aLogo.Width = "1.0cm";
                aLogo.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Line;
                aLogo.RelativeHorizontal = MigraDoc.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                aLogo.Top = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Top;
                aLogo.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                aLogo.WrapFormat.Style = MigraDoc.DocumentObjectModel.Shapes.WrapStyle.Through;
                pName.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                MigraDoc.DocumentObjectModel.Paragraph pTitle = tfTitle.AddParagraph();
                pTitle.AddText("GST INVOICE");
                pTitle.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                pTitle.Format.Font.Italic = true;

                MigraDoc.DocumentObjectModel.Paragraph pDL = tfDL.AddParagraph();
                pDL.AddText("GSTIN : " + invDS.Tables["BusinessDetails"].Rows[0]["GSTNo"].ToString() + "\nD.L.No. : " + invDS.Tables["BusinessDetails"].Rows[0]["DLNo"].ToString());
                pDL.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfBusName = section.AddTextFrame();
                tfBusName.Height = "0.75cm";
                tfBusName.Width = "18.0cm";
                tfBusName.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Center;
                tfBusName.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfBusName.MarginTop = "15.50cm";

                MigraDoc.DocumentObjectModel.Paragraph pBus = tfBusName.AddParagraph();
                pBus.AddText(invDS.Tables["BusinessDetails"].Rows[0]["BusName"].ToString());
                pBus.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                pBus.Format.Font.Bold = true;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfBusDetails = section.AddTextFrame();
                tfBusDetails.Height = "0.5cm";
                tfBusDetails.Width = "18.0cm";
                tfBusDetails.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfBusDetails.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfBusDetails.MarginTop = "15.90cm";

                MigraDoc.DocumentObjectModel.Paragraph pBusDetails = tfBusDetails.AddParagraph();
                pBusDetails.AddText(invDS.Tables["BusinessDetails"].Rows[0]["BusAddr"].ToString() + ", Phone : " + invDS.Tables["BusinessDetails"].Rows[0]["BusPhone"].ToString());
                pBusDetails.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                string pName1 = "";
                if (txtcustName.Text.Length > 0) pName1 = txtcustName.Text.Trim();
                string docName1 = "";
                if (txtDoctor.Text.Length > 0) docName1 = txtDoctor.Text.Trim();
                string BillNo = "";
                if (lblInv.Content != null)
                {
                    BillNo = lblInv.Content.ToString().Trim();
                }
                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfCust = section.AddTextFrame();
                tfCust.Height = "0.5cm";
                tfCust.Width = "7.0cm";
                tfCust.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Left;
                tfCust.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfCust.MarginTop = "16.5cm";
                MigraDoc.DocumentObjectModel.Paragraph pCust = tfCust.AddParagraph();
                pCust.AddText("Patient Name : " + pName1 + "\n\rPresc. by Dr. : " + docName1);
                pCust.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                MigraDoc.DocumentObjectModel.Shapes.TextFrame tfOrdBy = section.AddTextFrame();
                tfOrdBy.Height = "0.5cm";
                tfOrdBy.Width = "7.0cm";
                tfOrdBy.Left = MigraDoc.DocumentObjectModel.Shapes.ShapePosition.Right;
                tfOrdBy.RelativeVertical = MigraDoc.DocumentObjectModel.Shapes.RelativeVertical.Page;
                tfOrdBy.RelativeHorizontal = MigraDoc.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                tfOrdBy.MarginTop = "16.5cm";
                MigraDoc.DocumentObjectModel.Paragraph pOrdBy = tfOrdBy.AddParagraph();
                pOrdBy.AddText("Bill No. : " + BillNo + "\n\rDate : " + (DateTime.Today).ToShortDateString());
                pOrdBy.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                // The second table starts at 17.5cm, 14cm below the first.
                addMedDetailsTable(document, "17.5cm");
                addFooterInfo(document, "27cm");
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "printDouble", LogonUser);
                MessageBox.Show("There was an error while adding information to printing page.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// One copy per page: header, table from 3.0cm and footer at 27cm.
        /// </summary>
        private void printSingle(MigraDoc.DocumentObjectModel.Document document)
        {
            try
            {
                document.AddSection();
                addHeaderInfo(document);
                addMedDetailsTable(document, "3.0cm");
                addFooterInfo(document, "27cm");
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "printSingle", LogonUser);
                MessageBox.Show("There was an error while adding information to printing page.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void GrdDelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button text is parsed with Convert.ToInt16; an index outside the table makes
                // RemoveAt throw into the catch.
                int RowNo = Convert.ToInt16(((Button)sender).Content.ToString()) - 1;
                BillingInfo.Rows.RemoveAt(RowNo);
                BillingInfo.AcceptChanges();
                grdList.ItemsSource = BillingInfo.DefaultView;
                grdList.Items.Refresh();
                //*** Reset the PKID
                PKID = 1;
                foreach (System.Data.DataRow bRow in BillingInfo.Rows)
                {
                    bRow["PKID"] = PKID;
                    PKID++;
                }
                // Accepting after renumbering leaves the table with no pending changes, as after
                // every other edit.
                BillingInfo.AcceptChanges();
            }
            catch (Exception excp)
            {
                objDB.LogError(excp, "SalesReg", "GrdDelBtn_Click", LogonUser);
                MessageBox.Show("There was an error while deleting items/rows from grid.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
