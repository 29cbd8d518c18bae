/*
 * Lists customers with unpaid dues in a read-only grid. The data is loaded once when the window
 * opens, through a DBSQL object built from the connection settings in
 * Application.Current.Properties, and there is no refresh or filter.
 */
using System;
using System.Windows;
using System.Data;
using System.Windows.Controls;
using ValneFen.DAL.Data;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rptCustDues.xaml
    /// </summary>
    public partial class rptCustDues : Window
    {
        #region "Global Variables"

        DBSQL objDB;
        string LogonUser = "";
        DataTable tblDuesList = new DataTable();

        #endregion
        public rptCustDues()
        {
            InitializeComponent();

            try
            {
                //Database RW object on demand to be available all time
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string cSQL = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(cSQL, SqlitePath);

                // The label reports the row count, and an empty result leaves the grid unbound
                // instead of binding an empty table.
                tblDuesList = objDB.getCustomerswithDues();
                if (tblDuesList.Rows.Count > 0)
                {
                    grdList.ItemsSource = tblDuesList.DefaultView;
                    lblMsg.Content = tblDuesList.Rows.Count.ToString() + " customer(s) with dues found";
                }
                else
                {
                    lblMsg.Content = "No customers with dues found";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing property key that makes ToString run on null,
                // shows up only as text in the label.
                lblMsg.Content = "Error: " + ex.Message;
            }
        }
    }
}
