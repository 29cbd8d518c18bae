/*
 * Lets the user find stock purchases either by choosing a distributor or by entering a date pair
 * and/or a batch number, and shows the matches in a read-only grid. The constructor reads the
 * database connection string, the SQLite path and the logged-in user from application properties.
 * It builds the shared DBSQL object and fills the distributor list. The distributor handler and
 * the Search button both query through that object and show results the same way: a row count on
 * green with the grid shown, or a "none found" message on white with the grid hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValriTia;
using ValneFen.DAL.Data;

namespace ValriTia;


/// <summary>
/// Interaction logic for PurchaseSearch.xaml
/// </summary>
public partial class PurchaseSearch : Window
{
    public PurchaseSearch()
    {
        InitializeComponent();
        string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
        string ConnStr = Application.Current.Properties["DbConnStr"].ToString();
        LogonUser = Application.Current.Properties["LoggedUser"].ToString();
        objDB = new DBSQL(ConnStr, SqlitePath);
        // The grid stays hidden until a search returns at least one row.
        grdList.Visibility = Visibility.Collapsed;
        System.Data.DataTable dt = objDB.getDistributorsCombo();
        // With no distributor rows the combo box gets no items, so no selection can start a
        // distributor search.
        if (dt.Rows.Count > 0)
        {
            cmbDist.ItemsSource = dt.DefaultView;
            cmbDist.SelectedValuePath = "PKID";
            cmbDist.DisplayMemberPath = "DName";
        }
        lblMsg.Content = "Please select Distributor OR Enter search criteria for 2 dates and/or Batch No and click Search button";
    }

    DBSQL objDB;
    string LogonUser = "";

    private void cmbDist_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Runs on every selection change; the selected value is the distributor's PKID,
            // converted to an integer for the query.
            System.Data.DataTable dt = objDB.getSRPurchasebyDist(Convert.ToInt32(cmbDist.SelectedValue.ToString()));
            if (dt.Rows.Count > 0)
            {
                lblMsg.Content = dt.Rows.Count.ToString() + " Purchases found for this Distributor";
                lblMsg.Background = Brushes.LightGreen;
                grdList.ItemsSource = dt.DefaultView;
                grdList.Visibility = Visibility.Visible;
            }
            else
            {
                lblMsg.Content = "No Purchases found for this Distributor";
                lblMsg.Background = Brushes.White;
                grdList.Visibility = Visibility.Collapsed;
            }

        }
        catch (Exception ex)
        {
            MessageBox.Show("Error: " + ex.Message);
        }
    }

    private void btnSearch_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // A search with only one of the two dates filled is rejected before any query, so a
            // date range is only sent with both ends.
            if ((txtStartDt.Text.Trim().Length > 0 && txtEndDt.Text.Trim().Length == 0) ||
                (txtStartDt.Text.Trim().Length == 0 && txtEndDt.Text.Trim().Length > 0))
            {
                MessageBox.Show("Please enter both Start & End dates to search Purchases",
                    "Enter Search criteria", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            System.Data.DataTable dt = new System.Data.DataTable();
            // A batch number alone, both dates alone, or all three reach the query, and a blank
            // criterion is passed as an empty string; for example, batch "B12" with no dates sends
            // ("B12", "", "").
            if ((txtBatchNo.Text.Trim().Length > 0) || (txtStartDt.Text.Trim().Length > 0 && txtEndDt.Text.Trim().Length > 0))
            {
                string strBatchNo = txtBatchNo.Text.Trim();
                // The picked dates go to the query as yyyy-MM-dd, the form PurchaseDt is stored in.
                string startDt = txtStartDt.SelectedDate?.ToString("yyyy-MM-dd") ?? "";
                string endDt = txtEndDt.SelectedDate?.ToString("yyyy-MM-dd") ?? "";

                dt = objDB.getSRPurchasebyBatchandDates(strBatchNo, startDt, endDt);
                if (dt.Rows.Count > 0)
                {
                    lblMsg.Content = dt.Rows.Count.ToString() + " Purchases found";
                    lblMsg.Background = Brushes.LightGreen;
                    grdList.ItemsSource = dt.DefaultView;
                    grdList.Visibility = Visibility.Visible;
                }
                else
                {
                    lblMsg.Content = "No Purchases found";
                    lblMsg.Background = Brushes.White;
                    grdList.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                MessageBox.Show("Please enter Batch No or Start / End date to search Purchases",
                    "Enter Search criteria", MessageBoxButton.OK, MessageBoxImage.Information);
            }


        }
        catch (Exception ex)
        {
            MessageBox.Show("Error: " + ex.Message);
        }
    }

    private void Detailslink_Click(object sender, RoutedEventArgs e)
    {

    }

}
