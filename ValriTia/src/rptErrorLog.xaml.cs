/*
 * Shows error-log entries on two tabs. One holds database rows filtered by application user and
 * look-back days, and the other holds rows from getErrorLogFromXML, loaded once. The constructor
 * builds one DBSQL object from the settings in Application.Current.Properties, fills the user
 * combo with an "ALL" row first and loads every user's database entries for 90 days. Each later
 * combo change either queries the database again, when the day box differs from defDaysLimit, or
 * filters the loaded table by LoggedUser. The filters never touch the second tab.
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
    /// Interaction logic for rptErrorLog.xaml
    /// </summary>
    public partial class rptErrorLog : Window
    {
        #region "Global Variables"

        DBSQL objDB;
        public int defDaysLimit { get; set; }
        string LogonUser = "";
        /// <summary>
        /// Holds every user's database error rows of the first load's days, and the in-memory
        /// user filter works only on these rows.
        /// </summary>
        DataTable tblErrorList = new DataTable();
        string selectedUser = "";

        #endregion
        public rptErrorLog()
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
                // This value stays 90 after later queries, so a changed day box sends every
                // following selection back to the database.
                defDaysLimit = 90;
                DataTable tblAppUsers = objDB.getAppUsers();

                //get the application users
                DataRow dr = tblAppUsers.NewRow();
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
                    // Setting index 0 fires SelectionChanged before the load below; that run sees
                    // the empty initial table, and the next lines overwrite its message.
                    cmbUser.SelectedIndex = 0;
                }

                tblErrorList = objDB.getErrorLogByUser("ALL", defDaysLimit);
                if (tblErrorList.Rows.Count > 0)
                {
                    grdList.ItemsSource = tblErrorList.DefaultView;
                    lblMsg.Content = tblErrorList.Rows.Count.ToString() + " record(s) found";
                }
                else
                {
                    lblMsg.Content = "No database record(s) found";
                }

                //check the xml sqlite error log
                DataTable dtsqlite = objDB.getErrorLogFromXML();
                // An empty result leaves the second tab blank and shows no message.
                if (dtsqlite.Rows.Count > 0)
                {
                    grdSqlite.ItemsSource = dtsqlite.DefaultView;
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
        /// Example: with the box at "7" and user "ALL", seven days are fetched again for everyone
        /// into a table of their own, and tblErrorList keeps every user's rows of 90 days; with
        /// the box at "90" and a named user, those rows are filtered. Text above 32767 makes
        /// Convert.ToInt16 throw OverflowException, shown in the label.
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
                    DataTable tblDays = objDB.getErrorLogByUser(selectedUser, days);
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
                if (tblErrorList.Rows.Count > 0)
                {
                    selectedUser = cmbUser.SelectedValue.ToString();
                    if (selectedUser != "ALL")
                    {
                        DataView dv = new DataView(tblErrorList);
                        dv.RowFilter = "LoggedUser='" + selectedUser.Replace("'", "''") + "'";
                        grdList.ItemsSource = dv;
                        lblMsg.Content = dv.Count.ToString() + " record(s) found";
                    }
                    else
                    {
                        grdList.ItemsSource = tblErrorList.DefaultView;
                        lblMsg.Content = tblErrorList.Rows.Count.ToString() + " record(s) found";
                    }
                }
                else
                {
                    grdList.ItemsSource = tblErrorList.DefaultView;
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
