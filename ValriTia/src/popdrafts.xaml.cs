/*
 * Lets the user reopen a held invoice in SalesReg. On load it fetches the held invoices: with none
 * it shows a message, with exactly one it opens SalesReg for it and closes this window, and with
 * several it lists them in the grid. Selecting a row records its first column as InvoiceCode. A
 * double-click or Enter then opens SalesReg with that code and closes this window.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for popdrafts.xaml
    /// </summary>
    public partial class popDrafts : Window
    {
        DBSQL objDB;

        /// <summary>
        /// Holds the first column of the currently selected grid row. The double-click and Enter
        /// handlers read it, so a row must have been selected first.
        /// </summary>
        public string InvoiceCode { get; set; }
        // get loggeduser from application variables

        private string LogonUser = "";
        public popDrafts()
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
                // fetch draft products
                DataTable dtInv = objDB.getDraftsList();
                if (dtInv.Rows.Count > 0)
                {
                    // A single draft leaves nothing to choose, so the list is skipped and the
                    // invoice number is taken straight from the InvoiceNo column.
                    if (dtInv.Rows.Count == 1)
                    {
                        // open the window itself for editing.
                        SalesReg myReg = new SalesReg();
                        // draftBill is assigned before Show, so the new window already has it when
                        // it loads.
                        myReg.draftBill = dtInv.Rows[0]["InvoiceNo"].ToString().Trim();
                        myReg.Show();
                        // Closing from inside Loaded means the one-draft case never leaves this
                        // window on screen.
                        this.Close();
                    }
                    else
                    {
                        // display the available draft bills for selection
                        lblMsg.Content = dtInv.Rows.Count.ToString() + " Invoices found on Hold.";
                        lblMsg.Background = System.Windows.Media.Brushes.LightGreen;
                        grdList.ItemsSource = dtInv.DefaultView;
                        grdList.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    lblMsg.Content = "No Invoices found on Hold.";
                    lblMsg.Background = System.Windows.Media.Brushes.White;
                    grdList.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                objDB.LogError(exp, "popDrafts", "Window_Loaded", LogonUser);
            }
        }

        private void grdList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                object draftObj = grdList.SelectedItem;
                // Reads by column position, so the draft list's first column must hold the invoice
                // number.
                InvoiceCode = ((System.Data.DataRowView)draftObj).Row.ItemArray[0].ToString();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void grdList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // open the window itself for editing.
                SalesReg myReg = new SalesReg();
                myReg.draftBill = InvoiceCode.Trim();
                myReg.Show();
                this.Close();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void grdList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Handled on the preview event, so InvoiceCode is read before the grid's own Enter
                // handling moves the selection to the next row. Other keys pass through unchanged.
                if (e.Key.Equals(Key.Enter))
                {
                    // open the window itself for editing.
                    SalesReg myReg = new SalesReg();
                    myReg.draftBill = InvoiceCode.Trim();
                    myReg.Show();
                    this.Close();
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }
    }
}
