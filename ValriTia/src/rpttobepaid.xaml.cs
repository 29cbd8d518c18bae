/*
 * Lists entries still to be paid over a chosen number of days and narrows them by recipient type.
 * Construction binds the recipient combo, fetches the last 30 days from getPaymentsTOBEPAID and
 * fills the days box with 30. btnShow_Click fetches again for the typed count, while
 * cmbList_SelectionChanged only filters the table already held. Selecting the combo's ALL row
 * during binding runs the filter handler against the still-empty table, so the grid and message
 * the constructor sets afterwards are the ones left on screen.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rpttobepaid.xaml
    /// </summary>
    public partial class rptTobePaid : Window
    {
        DBSQL objDB;
        private string LogonUser = "";

        /// <summary>
        /// Holds the unfiltered result of the latest fetch; every filter choice starts from it, and
        /// ALL shows it as it is.
        /// </summary>
        private DataTable tblPaymentsList = new DataTable();
        public rptTobePaid()
        {
            InitializeComponent();

            try
            {
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string connectionString = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(connectionString, SqlitePath);
                bindComboRecipients();

                tblPaymentsList = objDB.getPaymentsTOBEPAID(30);
                if (tblPaymentsList.Rows.Count > 0)
                {
                    this.grdList.ItemsSource = tblPaymentsList.DefaultView;
                    this.lblMsg.Content = tblPaymentsList.Rows.Count.ToString() + " To be Paid Entrie(s) found for ALL recipients";

                }
                else
                {
                    this.lblMsg.Content = "No To be Paid Entrie(s) found";

                }

                txtDays.Text = "30";
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = "Error: " + ex.Message;

            }
        }

        private void bindComboRecipients()
        {
            try
            {
                DataTable tblReceipients = objDB.getPaymentRecipients();
                //Add the row manually for ALL
                DataRow dr = tblReceipients.NewRow();
                // Key 0 and type ALL form an extra first row that stands for no filter; it is
                // added to the table the combo binds to, not to the payment data.
                dr["PKID"] = "0";
                dr["PersonType"] = "ALL";

                tblReceipients.Rows.InsertAt(dr, 0);
                tblReceipients.AcceptChanges();


                if (tblReceipients.Rows.Count > 0)
                {
                    cmbList.ItemsSource = tblReceipients.DefaultView;
                    cmbList.SelectedValuePath = "PKID";
                    cmbList.DisplayMemberPath = "PersonType";
                    // Index 0 is the ALL row, and selecting it fires cmbList_SelectionChanged
                    // right away, before the constructor loads any entries.
                    cmbList.SelectedIndex = 0;
                    this.lblMsg.Content = tblReceipients.Rows.Count.ToString() + " To be Paid Entrie(s) found";
                }
                else
                {
                    this.lblMsg.Content = "No Recipients found. Please add data to master table.";
                }
            }
            catch (Exception ex)
            {
                this.lblMsg.Content = ex.Message;
            }

        }

        private void txtDays_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each input is rejected when its first character is not a digit, so the box collects
            // a number for btnShow_Click.
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty box shows a warning and keeps the current grid. A count such as 7
                // replaces tblPaymentsList with the last 7 days and shows all of it, whatever the
                // combo shows, until the selection changes.
                if (txtDays.Text.Length > 0)
                {
                    tblPaymentsList = objDB.getPaymentsTOBEPAID(Convert.ToInt32(txtDays.Text.Trim()));
                    if (tblPaymentsList.Rows.Count > 0)
                    {
                        this.lblMsg.Content = tblPaymentsList.Rows.Count.ToString() + " To be Paid Entrie(s) found for ALL recipients";
                        this.grdList.ItemsSource = tblPaymentsList.DefaultView;

                    }
                    else
                    {
                        this.lblMsg.Content = "No To be Paid Entrie(s) found";
                        this.grdList.ItemsSource = null;

                    }

                }
                else
                {
                    System.Windows.MessageBox.Show("Please enter number of days for the report", "Enter days", MessageBoxButton.OK, MessageBoxImage.Warning);

                }


            }
            catch (Exception ex)
            {
                this.lblMsg.Content = "Error: " + ex.Message;

            }
        }

        private void cmbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tblPaymentsList.Rows.Count > 0)
                {


                    // The second column of the chosen recipient row, in upper case without edge
                    // spaces, selects the branch: ALL or a type filter.
                    string reci = ((DataRowView)cmbList.SelectedItem).Row[1].ToString().ToUpper().Trim();
                    if (reci != "ALL")
                    {
                        DataRow[] foundRows; // Rows that match filter expression
                        // Use the Select method to find all rows matching the filter.
                        foundRows = tblPaymentsList.Select("PersonType='" + reci.Replace("'", "''") + "'");
                        if (foundRows.Length > 0)
                        {

                            DataTable tblFilteredRows = new DataTable();
                            // Clone brings over the column schema with no rows. The matches are
                            // copied in and committed, which leaves the cached table untouched for
                            // the next selection.
                            tblFilteredRows = tblPaymentsList.Clone();


                            foundRows.CopyToDataTable(tblFilteredRows, LoadOption.OverwriteChanges);
                            tblFilteredRows.AcceptChanges();

                            this.grdList.ItemsSource = tblFilteredRows.DefaultView;
                            this.lblMsg.Content = foundRows.Length.ToString() + " To be Paid Entrie(s) found for Recipients as " + reci;
                        }
                        else
                        {
                            this.lblMsg.Content = "No To be Paid Entrie(s) found for Recipients as " + reci;
                            this.grdList.ItemsSource = null;
                        }
                    }
                    else
                    {
                        this.lblMsg.Content = tblPaymentsList.Rows.Count.ToString() + " To be Paid Entrie(s) found for ALL recipients";
                        this.grdList.ItemsSource = tblPaymentsList.DefaultView;

                    }
                }
                else
                {
                    this.lblMsg.Content = "No To be Paid Entrie(s) found";
                    this.grdList.ItemsSource = null;

                }


            }
            catch (Exception ex)
            {
                this.lblMsg.Content = "Error: " + ex.Message;

            }
        }
    }
}
