/*
 * Lists expired medicines in a grid, narrows them to one distributor and opens a distributor
 * report for that choice. The constructor loads the distributor list and the whole expired list
 * once. The combo handler filters that cached table in memory and stores the chosen distributor
 * key in selectedDistb. The report button requires that key before it opens rptLeakage as an owned
 * window.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rptmedexpired.xaml
    /// </summary>
    public partial class rptMedExpired : Window
    {
        DBSQL objDB;
        private string LogonUser = "";

        /// <summary>
        /// Holds the full expired list for the life of the window, so each distributor selection
        /// filters it again without another query.
        /// </summary>
        private DataTable tblMedsList = new DataTable();
        /// <summary>
        /// Stays empty until a distributor is picked while the expired list has rows, and
        /// btnReport_Click treats empty as no selection.
        /// </summary>
        string selectedDistb = "";
        public rptMedExpired()
        {
            InitializeComponent();
            try
            {
                // All three application properties are read before anything loads; a missing one
                // makes ToString throw, and the message lands in lblMsg instead of the lists.
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string connectionString = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(connectionString, SqlitePath);

                DataTable tblDist = objDB.getDistributorsCombo();
                if (tblDist.Rows.Count > 0)
                {
                    cmbDist.ItemsSource = tblDist.DefaultView;
                    // The combo's SelectedValue is the row's PKID, which is later matched against
                    // the DistID column of the expired list.
                    cmbDist.SelectedValuePath = "PKID";
                    cmbDist.DisplayMemberPath = "DName";
                }

                tblMedsList = objDB.getExpiredMeds();
                if (tblMedsList.Rows.Count > 0)
                {
                    this.grdList.ItemsSource = tblMedsList.DefaultView;
                    this.lblMsg.Content = tblMedsList.Rows.Count.ToString() + " Medicine(s) found";

                }
                else
                {
                    this.lblMsg.Content = "No medicine(s) found";

                }
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = "Error: " + ex.Message;

            }
        }

        private void cmbDist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (tblMedsList.Rows.Count > 0)
            {
                selectedDistb = this.cmbDist.SelectedValue.ToString();
                // A new view over the full table is built each time, so a second selection is not
                // filtered on top of the first; for PKID 7 the filter reads DistID=7.
                DataView view = new DataView(tblMedsList);
                string expression = "DistID=" + selectedDistb;
                view.RowFilter = expression;
                this.grdList.ItemsSource = view;

                this.lblMsg.Content = view.Count.ToString() + " Medicine(s) found";
            }
            else
            {
                this.lblMsg.Content = "No medicine(s) found";

            }
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (selectedDistb != "")
                {
                    rptLeakage win = new rptLeakage();
                    win.DistributorID = selectedDistb;
                    // Setting Owner keeps the report above this window and closes it along with
                    // this window, while Show leaves both usable at once.
                    win.Owner = this;
                    win.Show();
                }
                else
                {
                    System.Windows.MessageBox.Show("Please select a distributor for the report to be created.", "Select Distributor", MessageBoxButton.OK, MessageBoxImage.Warning);

                }

            }
            catch (Exception ex)
            {
                // Errors are logged with the window and handler names and the user read in the
                // constructor.
                objDB.LogError(ex, "rptMedExpired", "btnReport_Click", LogonUser);
                System.Windows.MessageBox.Show("There was an error in performing this task.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }
    }
}
