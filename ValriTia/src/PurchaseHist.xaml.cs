/*
 * Builds the database object from application-wide properties at construction, then on load
 * queries the signed-in user's rows and either shows a count with the grid or collapses the grid.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValneFen.DAL.Data;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for PurchaseHist.xaml
    /// </summary>
    public partial class PurchaseHist : Window
    {
        DBSQL objDB;
        String LogonUser = "";

        public PurchaseHist()
        {
            InitializeComponent();
            String sqlPath = Application.Current.Properties["SqlitePath"].ToString();
            String connStr = Application.Current.Properties["DbConnStr"].ToString();
            // A missing key makes the indexer return null, so ToString throws here, outside the
            // load handler's try block.
            LogonUser = Application.Current.Properties["LoggedUser"].ToString();
            objDB = new DBSQL(connStr, sqlPath);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable dtpho =  objDB.getPurchaseHistory(LogonUser);
                if (dtpho.Rows.Count > 0)
                {
                    lblMsg.Content = dtpho.Rows.Count.ToString() + " Purchases found";
                    lblMsg.Background = Brushes.LightGreen;
                    // Binding DefaultView lets the grid generate its columns from the table's own
                    // columns.
                    grdList.ItemsSource = dtpho.DefaultView;
                    grdList.Visibility = Visibility.Visible;
                }
                else
                {
                    lblMsg.Content = "No Purchase history found";
                    lblMsg.Background = Brushes.White;
                    grdList.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // After a failure the label and grid keep their XAML defaults.
                MessageBox.Show("Application Error: " + ex.Message);
            }

        }
    }
}
