/*
 * Lists inventory medicines from DBSQL.getInventoryMeds in a read-only grid whose columns come
 * from the returned table, with a row count or an error message in the label above it. All the
 * work happens in the constructor.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;

namespace ValriTia.Rpts
{
    /// <summary>
    /// Interaction logic for rptStockInv.xaml
    /// </summary>
    public partial class rptStockInv : Window
    {
        DBSQL objDB;
        string LogonUser = "";
        DataTable tblMedsList = new DataTable();

        public rptStockInv()
        {
            InitializeComponent();
            try
            {
                string sqlitepath = Application.Current.Properties["SqlitePath"].ToString();
                string dbconnstr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(dbconnstr, sqlitepath);
                tblMedsList = objDB.getInventoryMeds();
                // With no rows the grid stays unbound; with, say, 12 rows the label reads "12
                // Medicine(s) found".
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
                // Failures are shown in the label, not logged.
                lblMsg.Content = "Error: " + ex.Message;
            }
        }
    }
}
