/*
 * Lists medicines expiring within a chosen number of days and can narrow the list to one
 * distributor. The constructor connects, fills the distributor combo and loads a 7-day list.
 * Submit reloads tblMedsList for the days entered. Choosing a distributor filters whichever list
 * was loaded last, in memory only. Submit therefore shows every distributor again until the combo
 * selection changes.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rptMedExp.xaml
    /// </summary>
    public partial class rptMedExp : Window
    {
        ValneFen.DAL.Data.DBSQL objDB;
        string LogonUser = "";
       
        DataTable tblMedsList = new DataTable();
        /// <summary>
        /// The PKID of the chosen distributor, compared against DistID.
        /// </summary>
        string selectedDistb = "";

        public rptMedExp()
        {
            InitializeComponent();
           
            try
            {
                string sqlitepath = Application.Current.Properties["SqlitePath"].ToString();
                string connstr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();

                objDB = new ValneFen.DAL.Data.DBSQL(connstr, sqlitepath);

                // The combo shows DName and returns PKID as its value, which is what the DistID
                // filter expects.
                DataTable tblDist = objDB.getDistributorsCombo();

                if (tblDist.Rows.Count > 0)
                {
                    cmbDist.ItemsSource = tblDist.DefaultView;
                    cmbDist.SelectedValuePath = "PKID";
                    cmbDist.DisplayMemberPath = "DName";
                }

                // The text box default and the first query both use 7 days, so the field matches
                // the list shown.
                txtDays.Text = "7";
                tblMedsList = objDB.getExpiringMeds(7);

                if (tblMedsList.Rows.Count > 0)
                {
                    grdList.ItemsSource = tblMedsList.DefaultView;
                    lblMsg.Content = tblMedsList.Rows.Count.ToString() + " Medicine(s) found";
                }
                else
                {
                    lblMsg.Content = "No medicine(s) found";
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Error: " + ex.Message;
            }
        }  

        private void txtDays_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each input is checked. Setting Handled drops a non-digit
            // keystroke.
            if (!char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtDays.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter the number of days for expiry of the medicines", "Information missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // The text holds only typed digits. A number beyond int range throws
                    // OverflowException, which the catch reports.
                    int days = Convert.ToInt32(txtDays.Text.Trim()); 
                    
                    tblMedsList = objDB.getExpiringMeds(days);

                    if (tblMedsList.Rows.Count > 0)
                    {
                        grdList.ItemsSource = tblMedsList.DefaultView;
                        lblMsg.Content = tblMedsList.Rows.Count.ToString() + " Medicine(s) found";
                    }
                    else
                    {
                        lblMsg.Content = "No medicine(s) found";
                        // The grid is cleared so results from an earlier query don't stay on
                        // screen.
                        grdList.ItemsSource = null;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in fetching data.\n\n" + ex.Message, "Not found", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void cmbDist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Filters the loaded list without a new query, for example PKID 3 gives "DistID=3".
            // When the list is empty, a selection only updates the label.
            if (tblMedsList.Rows.Count > 0)
            {
                selectedDistb = cmbDist.SelectedValue.ToString();

                DataView dv = new DataView(tblMedsList);
                dv.RowFilter = "DistID=" + selectedDistb;

                grdList.ItemsSource = dv;
                lblMsg.Content = dv.Count.ToString() + " Medicine(s) found";
            }
            else
            {
                lblMsg.Content = "No medicine(s) found";
            }
        }
    }
}
