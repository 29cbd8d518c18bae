/*
 * Lists the line items of one invoice. The caller sets detBillNo before the window loads. Loaded
 * trims it and fetches the rows with getDSRbyBillNo, then either shows the grid with a green count
 * message or hides the grid with a white no-items message.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for popdetails.xaml
    /// </summary>
    public partial class popDetails : Window
    {
        DBSQL objDB;

        /// <summary>
        /// Must be set before Show, since Window_Loaded reads and trims it.
        /// </summary>
        public string detBillNo { get; set; }
        // get loggeduser from application variables

        private string LogonUser = "";
        /// <summary>
        /// Reads the shared connection settings from application properties, so a missing key
        /// throws here, before the window is shown.
        /// </summary>
        public popDetails()
        {
            InitializeComponent();
            // get database path
            string dbPath = Application.Current.Properties["SqlitePath"].ToString();
            // get connection string
            string strConn = Application.Current.Properties["DbConnStr"].ToString();
            // get logged user
            LogonUser = Application.Current.Properties["LoggedUser"].ToString();
            // create database instance
            objDB = new DBSQL(strConn, dbPath);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // fetch details
                DataTable dtInv = objDB.getDSRbyBillNo(detBillNo.Trim());
                if (dtInv.Rows.Count > 0)
                {
                    lblMsg.Content = dtInv.Rows.Count.ToString() + " Detail items found for this invoice";
                    lblMsg.Background = System.Windows.Media.Brushes.LightGreen;
                    grdList.ItemsSource = dtInv.DefaultView;
                    grdList.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lblMsg.Content = "No Detail items found for this invoice";
                    lblMsg.Background = System.Windows.Media.Brushes.White;
                    // Hidden keeps the grid's space in the layout but does not draw it.
                    grdList.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception exp)
            {
                lblMsg.Content = "Error: " + exp.Message;
                objDB.LogError(exp, "popDetails", "Window_Loaded", LogonUser);
            }
        }
    }
}
