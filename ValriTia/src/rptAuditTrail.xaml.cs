/*
 * Shows audit-trail entries in a read-only grid, filtered by application user and a look-back day
 * count. The constructor reads the connection settings and the logged-on user from
 * Application.Current.Properties, builds one DBSQL object, fills the user combo with an "ALL" row
 * on top and loads every user's entries for 90 days. After that, each combo change either asks the
 * database again, when the day box differs from defDaysLimit, or filters the already loaded table
 * by its LoggedUser column. Editing the day box alone reloads nothing.
 */
using System;
using System.Windows;
using System.Data;
using System.Windows.Controls;
using System.Windows.Input;
using ValneFen.DAL.Data;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rptAuditTrail.xaml
    /// </summary>
    public partial class rptAuditTrail : Window
    {

        #region "Global Variables"

        DBSQL objDB;
        /// <summary>
        /// This is the day count of the first load and stays 90, so once the box holds any other
        /// number, every later selection goes back to the database.
        /// </summary>
        public int defDaysLimit { get; set; }
        string LogonUser = "";
        DataTable tblAuditList = new DataTable();
        string selectedUser = "";

        #endregion
        public rptAuditTrail()
        {
            InitializeComponent();

            try
            {
                //Database RW object on demand to be available all time
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string cSQL = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(cSQL, SqlitePath);

                //default look back 90 days
                txtDays.Text = "90";
                defDaysLimit = 90;
                DataTable tblAppUsers = objDB.getAppUsers();

                //get the application users
                DataRow dr = tblAppUsers.NewRow();
                // Writing columns 0 to 3 needs getAppUsers to return at least four columns; with
                // fewer, the indexer throws and the catch shows the error in the label.
                dr[0] = "ALL";
                dr[1] = "ALL";
                dr[2] = "ALL";
                dr[3] = "ALL";
                if (tblAppUsers.Rows.Count > 0)
                {
                    tblAppUsers.Rows.InsertAt(dr, 0);
                    cmbUser.ItemsSource = tblAppUsers.DefaultView;
                    cmbUser.SelectedValuePath = "Username";
                    cmbUser.DisplayMemberPath = "Username";
                    // Selecting index 0 raises SelectionChanged right away, before the load below,
                    // so the handler sees the empty initial table and sets a message that the
                    // following lines overwrite.
                    cmbUser.SelectedIndex = 0;
                }

                tblAuditList = objDB.getAuditTrailByUser("ALL", defDaysLimit);
                if (tblAuditList.Rows.Count > 0)
                {
                    grdList.ItemsSource = tblAuditList.DefaultView;
                    lblMsg.Content = tblAuditList.Rows.Count.ToString() + " record(s) found";
                }
                else
                {
                    lblMsg.Content = "No record(s) found";
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Error: " + ex.Message;
            }
        }

        private void txtDays_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text[0]))
            {
                // Mark event as handled, which will exclude this input from the Textbox
                e.Handled = true;
            }
        }

        /// <summary>
        /// Example: with the box at "30" and user "ALL", 30 differs from 90, so the rows are
        /// fetched again for 30 days into a table of their own, and tblAuditList keeps every
        /// user's rows of 90 days; with the box at "90", those rows are filtered instead. Text
        /// above 32767 makes Convert.ToInt16 throw OverflowException, shown in the label.
        /// </summary>
        private void cmbUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //capture user selection
                if (txtDays.Text.Length > 0 && Convert.ToInt16(txtDays.Text.Trim()) != defDaysLimit)
                {
                    int days = Convert.ToInt16(txtDays.Text);
                    selectedUser = cmbUser.SelectedValue.ToString();
                    DataTable tblDays = objDB.getAuditTrailByUser(selectedUser, days);
                    grdList.ItemsSource = tblDays.DefaultView;
                    if (tblDays.Rows.Count > 0)
                    {
                        lblMsg.Content = tblDays.Rows.Count.ToString() + " record(s) found";
                    }
                    else
                    {
                        lblMsg.Content = "No record(s) found";
                    }
                    return;
                }

                //get selected records
                if (tblAuditList.Rows.Count > 0)
                {
                    selectedUser = cmbUser.SelectedValue.ToString();
                    if (selectedUser != "ALL")
                    {
                        DataView dv = new DataView(tblAuditList);
                        // Doubling single quotes keeps the user name one filter literal, so O'Neil
                        // becomes 'O''Neil'.
                        dv.RowFilter = "LoggedUser='" + selectedUser.Replace("'", "''") + "'";
                        grdList.ItemsSource = dv;
                        lblMsg.Content = dv.Count.ToString() + " record(s) found";
                    }
                    else
                    {
                        grdList.ItemsSource = tblAuditList.DefaultView;
                        lblMsg.Content = tblAuditList.Rows.Count.ToString() + " record(s) found";
                    }
                }
                else
                {
                    grdList.ItemsSource = tblAuditList.DefaultView;
                    lblMsg.Content = "No record(s) found";
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Error: " + ex.Message;
            }
        }
    }
}
