/*
 * Lists past sales invoices in grdList from one of three queries: by customer, by doctor, or by
 * bill number and/or date range. The Include Returns box becomes a Y or N flag for each query. On
 * load the grid shows the last 30 days; after that, each combo selection or Search click replaces
 * the grid's source, and lblMsg reports the count. Clicking a bill number in the Details column
 * opens popDetails for that invoice.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ValneFen.DAL.Data;

namespace ValriTia
{
    public partial class SalesSearch : Window
    {
        private DBSQL objDB;
        private string LogonUser = "";
        #region Form Events
        public SalesSearch()
        {
            InitializeComponent();

            // A missing application property makes ToString throw on null, so all three must be
            // set before this window is created.
            string SQLitepath = Application.Current.Properties["SqlitePath"].ToString();
            string DBconn     = Application.Current.Properties["DbConnStr"].ToString();
            LogonUser         = Application.Current.Properties["LoggedUser"].ToString();
            objDB             = new DBSQL(DBconn, SQLitepath);
            grdList.Visibility = Visibility.Collapsed;

            // Each combo is bound only when its lookup returns rows. PKID becomes the
            // SelectedValue that the selection handlers parse as an integer.
            DataTable tblD = objDB.getDoctorsALL();
            if (tblD.Rows.Count > 0)
            {
                cmbDoc.ItemsSource       = tblD.DefaultView;
                cmbDoc.SelectedValuePath = "PKID";
                cmbDoc.DisplayMemberPath = "DocName";
            }

            DataTable tblC = objDB.getCustomersALL(true);
            if (tblC.Rows.Count > 0)
            {
                cmbCust.ItemsSource       = tblC.DefaultView;
                cmbCust.SelectedValuePath = "PKID";
                cmbCust.DisplayMemberPath = "CustName";
            }
            lblMsg.Content = "Please select Customer/Doctor OR Enter search criteria for 2 dates and/or Bill No and click Search button";
        }
        #endregion

        #region Form & Control Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // By default all Sales Invoice created in last 30 days will be shown
                DateTime dtTdy = DateTime.Today;
                // Dates go to the query as yyyy-MM-dd text. The default load always passes Y
                // without reading chkRet, which starts unchecked.
                string strStartDt = dtTdy.AddDays(-30).ToString("yyyy-MM-dd");
                string strEndDt   = dtTdy.ToString("yyyy-MM-dd");

                // Fetch the data by called DB method
                DataTable dtSearch = new DataTable();
                dtSearch = objDB.getDSRbyBillandDates("", strStartDt, strEndDt, "Y");
                if (dtSearch.Rows.Count > 0)
                {
                    lblMsg.Content    = dtSearch.Rows.Count.ToString() + " Invoices found in the last 30 days";
                    lblMsg.Background = Brushes.LightGreen;
                    grdList.ItemsSource  = dtSearch.DefaultView;
                    grdList.Visibility   = Visibility.Visible;
                }
                else
                {
                    lblMsg.Content    = "No Invoices found";
                    lblMsg.Background = Brushes.White;
                    grdList.Visibility  = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                objDB.LogError(ex, "SalesSearch", "Window_Loaded", LogonUser);
            }
        }

        private void cmbCust_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // chkRet is read only when a query runs, so ticking it alone refreshes nothing.
                string isRet = "N";
                if (chkRet.IsChecked == true) isRet = "Y";

                // SelectedValue is the customer's PKID. If it is null or not an integer, the
                // exception is shown and logged.
                DataTable dtSearch = objDB.getDSRbyCustomer(Convert.ToInt32(cmbCust.SelectedValue.ToString()), isRet);
                // Fetch the data by called DB method
                if (dtSearch.Rows.Count > 0)
                {
                    lblMsg.Content    = dtSearch.Rows.Count.ToString() + " Invoices found for this customer";
                    lblMsg.Background = Brushes.LightGreen;
                    grdList.ItemsSource  = dtSearch.DefaultView;
                    grdList.Visibility   = Visibility.Visible;
                }
                else
                {
                    lblMsg.Content    = "No Invoices found for this customer";
                    lblMsg.Background = Brushes.White;
                    grdList.Visibility  = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                objDB.LogError(ex, "SalesSearch", "cmbCust_SelectionChanged", LogonUser);
            }
        }

        /// <summary>
        /// Mirrors the customer handler but filters by the doctor's PKID.
        /// </summary>
        private void cmbDoc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string isRet = "N";
                if (chkRet.IsChecked == true) isRet = "Y";

                DataTable dtSearch = objDB.getDSRbyDoctor(Convert.ToInt32(cmbDoc.SelectedValue.ToString()), isRet);
                // Fetch the data by called DB method
                if (dtSearch.Rows.Count > 0)
                {
                    lblMsg.Content    = dtSearch.Rows.Count.ToString() + " Invoices found for this Doctor";
                    lblMsg.Background = Brushes.LightGreen;
                    grdList.ItemsSource  = dtSearch.DefaultView;
                    grdList.Visibility   = Visibility.Visible;
                }
                else
                {
                    lblMsg.Content    = "No Invoices found for this Doctor";
                    lblMsg.Background = Brushes.White;
                    grdList.Visibility  = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                objDB.LogError(ex, "SalesSearch", "cmbDoc_SelectionChanged", LogonUser);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string isRet = "N";
                if (chkRet.IsChecked == true) isRet = "Y";

                // Exactly one filled date is rejected before any query runs; leaving both dates
                // empty is accepted only together with a bill number.
                if ((txtStartDt.Text.Trim().Length > 0 && txtEndDt.Text.Trim().Length == 0) ||
                    (txtStartDt.Text.Trim().Length == 0 && txtEndDt.Text.Trim().Length > 0))
                {
                    MessageBox.Show("Please enter both Start & End dates to search invoices", "Enter Search criteria", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                DataTable dtSearch = new DataTable();
                // A bill number alone, both dates alone, or all three together go to the same
                // query, with unused filters passed as empty strings.
                if (txtBillNo.Text.Trim().Length > 0 || (txtStartDt.Text.Trim().Length > 0 && txtEndDt.Text.Trim().Length > 0))
                {
                    string billNo    = txtBillNo.Text.Trim();
                    // The picked dates are passed in the yyyy-MM-dd form used on load.
                    string startDate = txtStartDt.SelectedDate?.ToString("yyyy-MM-dd") ?? "";
                    string endDate   = txtEndDt.SelectedDate?.ToString("yyyy-MM-dd") ?? "";
                    // Fetch the data by called DB method
                    dtSearch = objDB.getDSRbyBillandDates(billNo, startDate, endDate, isRet);
                    if (dtSearch.Rows.Count > 0)
                    {
                        lblMsg.Content    = dtSearch.Rows.Count.ToString() + " Invoices found";
                        lblMsg.Background = Brushes.LightGreen;
                        grdList.ItemsSource  = dtSearch.DefaultView;
                        grdList.Visibility   = Visibility.Visible;
                    }
                    else
                    {
                        lblMsg.Content    = "No Invoices found";
                        lblMsg.Background = Brushes.White;
                        grdList.Visibility  = Visibility.Collapsed;
                    }
                }
                else
                {
                    MessageBox.Show("Please enter Bill No or Start / End date to search invoices", "Enter Search criteria", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                String ErrMsg = ex.Message;
                MessageBox.Show("Error: " + ErrMsg);
            }
        }

        /// <summary>
        /// The Details column binds each link's NavigateUri to BillNo, so the URI text is the bill
        /// number given to popDetails. That window opens modally with this window as its owner.
        /// </summary>
        private void Detailslink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Make Hyperlink enabled show Bill Details for that Invoice
                string strInvoiceNo = ((Hyperlink)e.OriginalSource).NavigateUri.ToString();
                popDetails popWin = new popDetails();
                popWin.detBillNo = strInvoiceNo;
                popWin.Owner     = this;
                popWin.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                objDB.LogError(ex, "SalesSearch", "Detailslink_Click", LogonUser);
            }
        }
        #endregion
    }
}
