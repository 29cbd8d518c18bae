/*
 * Lists payments given over a chosen number of days and narrows them by recipient type. The
 * constructor binds the recipient combo first, loads the last 30 days into tblPaymentsList and
 * puts 30 in the days box. btnShow_Click reloads that table for the typed day count, and
 * cmbList_SelectionChanged filters the loaded table in memory without querying again. Selecting
 * the combo's first item fires the selection handler while the table is still empty, so the
 * constructor sets its own grid and message after bindComboRecipients, and those are what the user
 * sees.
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
    /// Interaction logic for rptpayments.xaml
    /// </summary>
    public partial class rptPayments : Window
    {
        DBSQL objDB;
        private string LogonUser = "";

        /// <summary>
        /// Holds the last result from getPaymentsGiven, kept unfiltered so that any recipient type,
        /// or ALL, can be picked from it again.
        /// </summary>
        private DataTable tblPaymentsList = new DataTable();
        public rptPayments()
        {
            InitializeComponent();

            try
            {
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string connectionString = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(connectionString, SqlitePath);
                bindComboRecipients();
                tblPaymentsList = objDB.getPaymentsGiven(30);
                if (tblPaymentsList.Rows.Count > 0)
                {
                    this.grdList.ItemsSource = tblPaymentsList.DefaultView;
                    this.lblMsg.Content = tblPaymentsList.Rows.Count.ToString() + " payment(s) found for ALL recipients";

                }
                else
                {
                    this.lblMsg.Content = "No payments found";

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
                // An ALL row with key 0 is put at the top so the combo can return to the
                // unfiltered list, and AcceptChanges marks it unchanged like the loaded rows.
                DataTable tblReceipients = objDB.getPaymentRecipients();
                //Add the row manually for ALL
                DataRow dr = tblReceipients.NewRow();
                dr["PKID"] = "0";
                dr["PersonType"] = "ALL";

                tblReceipients.Rows.InsertAt(dr, 0);
                tblReceipients.AcceptChanges();


                if (tblReceipients.Rows.Count > 0)
                {
                    cmbList.ItemsSource = tblReceipients.DefaultView;
                    cmbList.SelectedValuePath = "PKID";
                    cmbList.DisplayMemberPath = "PersonType";
                    // Selecting index 0 picks ALL and raises cmbList_SelectionChanged at once, so
                    // the message set just below replaces the one the handler wrote.
                    cmbList.SelectedIndex = 0;
                    this.lblMsg.Content = tblReceipients.Rows.Count.ToString() + " Payments found";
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
            // Only the first character of each input is checked, and letters are rejected so that
            // Convert.ToInt32 in btnShow_Click gets digits.
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtDays.Text.Length > 0)
                {
                    // A new day count replaces the whole table and shows every row. A digit-only
                    // value past the int range makes Convert.ToInt32 throw, which is shown as an
                    // error in lblMsg. The recipient filter applies again only when the combo
                    // selection changes.
                    tblPaymentsList = objDB.getPaymentsGiven(Convert.ToInt32(txtDays.Text.Trim()));
                    if (tblPaymentsList.Rows.Count > 0)
                    {
                        this.lblMsg.Content = tblPaymentsList.Rows.Count.ToString() + " payment(s) found for ALL recipients";
                        this.grdList.ItemsSource = tblPaymentsList.DefaultView;

                    }
                    else
                    {
                        this.lblMsg.Content = "No payments found";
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


                    // The selected recipient row's second column, upper-cased and trimmed, decides
                    // between ALL and a type filter.
                    string reci = ((DataRowView)cmbList.SelectedItem).Row[1].ToString().ToUpper().Trim();
                    if (reci != "ALL")
                    {
                        DataRow[] foundRows; // Rows that match filter expression
                        // Use the Select method to find all rows matching the filter.
                        foundRows = tblPaymentsList.Select("PersonType='" + reci.Replace("'", "''") + "'");
                        if (foundRows.Length > 0)
                        {

                            DataTable tblFilteredRows = new DataTable();
                            // Clone copies only the columns, so the matching rows go into a
                            // separate table and tblPaymentsList stays whole for the next choice.
                            tblFilteredRows = tblPaymentsList.Clone();


                            foundRows.CopyToDataTable(tblFilteredRows, LoadOption.OverwriteChanges);
                            tblFilteredRows.AcceptChanges();

                            this.grdList.ItemsSource = tblFilteredRows.DefaultView;
                            this.lblMsg.Content = foundRows.Length.ToString() + " payment(s) found for Recipients as " + reci;
                        }
                        else
                        {
                            this.lblMsg.Content = "No payments found for Recipients as " + reci;
                            this.grdList.ItemsSource = null;
                        }
                    }
                    else
                    {
                        this.lblMsg.Content = tblPaymentsList.Rows.Count.ToString() + " payment(s) found for ALL recipients";
                        this.grdList.ItemsSource = tblPaymentsList.DefaultView;

                    }
                }
                else
                {
                    this.lblMsg.Content = "No payments found";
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
