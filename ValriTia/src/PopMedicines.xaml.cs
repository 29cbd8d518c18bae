/*
 * Lets the user pick a medicine and then one of its batches, and hands the choice back through
 * public properties. The caller sets MedNameToSearch and shows the window; Loaded lists the
 * matches and preselects the first. Every selection change copies the row's columns into the
 * product properties. Double-click or Enter on a product loads its batches, hides the product list
 * and starts MedDetails with five product values. Double-click or Enter on a batch appends four
 * batch values and closes the window, leaving the result in MedDetails.
 */
using ValneFen.DAL.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for PopMedicines.xaml
    /// </summary>
    public partial class PopMedicines : Window
    {
        #region variables

        DBSQL objDB;
        #endregion
        /// <summary>
        /// Must be set before Show; it is read only once, in Window_Loaded.
        /// </summary>
        public string MedNameToSearch { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string IsHSN { get; set; }
        public string stateGST { get; set; }
        public string centerGST { get; set; }
        public string MRP { get; set; }
        public string Packing { get; set; }
        /// <summary>
        /// Filled by position, not by name: 0 product name, 1 stateGST, 2 centerGST, 3 MRP, 4
        /// Packing, then from the batch row 5 product name, 6 expiry, 7 batch number, 8 IsHSN.
        /// It is created only when a product has batches and is completed only when a batch is
        /// chosen.
        /// </summary>
        public List<string> MedDetails { get; set; }
        public PopMedicines()
        {
            InitializeComponent();
            // get database path
            string dbPath = Application.Current.Properties["SqlitePath"].ToString();
            // get connection string
            string strConn = Application.Current.Properties["DbConnStr"].ToString();
            // create database instance
            objDB = new DBSQL(strConn, dbPath);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            grdBatchList.Visibility = System.Windows.Visibility.Hidden;
            lblMsg.Visibility = System.Windows.Visibility.Hidden;

            // load data grid from database
            DataTable dt = objDB.SearchMedicines(MedNameToSearch);
            if (dt.Rows.Count > 0)
            {
                // load the details
                grdProdList.ItemsSource = dt.DefaultView;
                // Setting SelectedIndex raises SelectionChanged, so the product properties already
                // hold the first row before the user touches the list. Focus lets Enter reach the
                // grid at once.
                grdProdList.SelectedIndex = 0;
                grdProdList.Focus();
            }
            else
            {
                // An empty string is an empty sequence, so the grid shows no rows.
                grdProdList.ItemsSource = "";
                lblMsg.Content = "No medicines found." ;
                lblMsg.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void grdProdList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                object productObj = grdProdList.SelectedItem;
                // Copies by column position from the search result: 0 code, 1 name, 2 packing, 3
                // IsHSN, 5 stateGST, 6 centerGST, 7 MRP; column 4 is not taken. With no
                // selected item, the Row access fails and the properties keep their old values.
                ProductCode = ((System.Data.DataRowView)productObj).Row.ItemArray[0].ToString();
                ProductName = ((System.Data.DataRowView)productObj).Row.ItemArray[1].ToString();
                IsHSN = ((System.Data.DataRowView)productObj).Row.ItemArray[3].ToString();
                stateGST = ((System.Data.DataRowView)productObj).Row.ItemArray[5].ToString();
                centerGST = ((System.Data.DataRowView)productObj).Row.ItemArray[6].ToString();
                MRP = ((System.Data.DataRowView)productObj).Row.ItemArray[7].ToString();
                Packing = ((System.Data.DataRowView)productObj).Row.ItemArray[2].ToString();
            }
            catch (Exception exp)
            {

            }
        }

        private void grdProdList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                grdBatchList.Visibility = System.Windows.Visibility.Visible;
                lblMsg.Visibility = System.Windows.Visibility.Visible;

                // Uses the ProductCode recorded by the last selection change.
                DataTable dt = objDB.SearchBatches(ProductCode);
                if (dt.Rows.Count > 0)
                {
                    grdBatchList.ItemsSource = dt.DefaultView;
                    grdBatchList.SelectedIndex = 0;
                    grdBatchList.Focus();
                    grdProdList.Visibility = System.Windows.Visibility.Hidden;
                    // Replaces the label's content, so only the product looked up last is named.
                    lblMsg.Content = " for Product code " + ProductCode + " (" + ProductName + ")";
                    // A new list is made for each product choice, so only the last chosen
                    // product's values are kept.
                    MedDetails = new List<string>();
                    MedDetails.Add(ProductName);
                    MedDetails.Add(stateGST);
                    MedDetails.Add(centerGST);
                    MedDetails.Add(MRP);
                    MedDetails.Add(Packing);
                }
                else
                {
                    grdBatchList.ItemsSource = "";
                    lblMsg.Content = " for Product code " + ProductCode + " (" + ProductName + ") - No Batches found.";
                }

            }
            catch (Exception exp)
            {
            }
        }

        private void grdBatchList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try 
            {
                object batchObj = grdBatchList.SelectedItem;
                string batchNo = ((System.Data.DataRowView)batchObj).Row.ItemArray[0].ToString();
                string batchProdName = ((System.Data.DataRowView)batchObj).Row.ItemArray[1].ToString();
                // Parsed as a 32-bit integer, as the whole quantities of Mst_BatchMaster are.
                int batchQty = Convert.ToInt32(((System.Data.DataRowView)batchObj).Row.ItemArray[2].ToString());
                string batchExpiry = ((System.Data.DataRowView)batchObj).Row.ItemArray[3].ToString();
                MedDetails.Add(batchProdName.Trim());
                MedDetails.Add(batchExpiry.Trim());
                MedDetails.Add(batchNo.Trim());
                MedDetails.Add(IsHSN);
                // Closing hands control back with MedDetails holding all nine entries.
                this.Close();
            }
            catch (Exception exp)
            {

            }
        }

        private void grdProdList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter runs the same batch lookup as a double-click on the product grid.
                if (e.Key.Equals(Key.Enter))
                {
                    grdBatchList.Visibility = System.Windows.Visibility.Visible;
                    lblMsg.Visibility = System.Windows.Visibility.Visible;

                    DataTable dt = objDB.SearchBatches(ProductCode);
                    if (dt.Rows.Count > 0)
                    {
                        grdBatchList.ItemsSource = dt.DefaultView;
                        grdBatchList.SelectedIndex = 0;
                        grdBatchList.Focus();
                        grdProdList.Visibility = System.Windows.Visibility.Hidden;
                        lblMsg.Content = " for Product code " + ProductCode + " (" + ProductName + ")";
                        MedDetails = new List<string>();
                        MedDetails.Add(ProductName);
                        MedDetails.Add(stateGST);
                        MedDetails.Add(centerGST);
                        MedDetails.Add(MRP);
                        MedDetails.Add(Packing);
                    }
                    else
                    {
                        grdBatchList.ItemsSource = "";
                        lblMsg.Content = " for Product code " + ProductCode + " (" + ProductName + ") - NO Batches found.";
                    }
                }
            }
            catch (Exception exp)
            {
            }
        }

        private void grdBatchList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter on a batch does the same as double-clicking it: it appends the batch's
                // name, expiry and number plus IsHSN, then closes the window.
                if (e.Key.Equals(Key.Enter))
                {
                    object batchObj = grdBatchList.SelectedItem;
                    string batchNo = ((System.Data.DataRowView)batchObj).Row.ItemArray[0].ToString();
                    string batchProdName = ((System.Data.DataRowView)batchObj).Row.ItemArray[1].ToString();
                    int batchQty = Convert.ToInt32(((System.Data.DataRowView)batchObj).Row.ItemArray[2].ToString());
                    string batchExpiry = ((System.Data.DataRowView)batchObj).Row.ItemArray[3].ToString();
                    MedDetails.Add(batchProdName.Trim());
                    MedDetails.Add(batchExpiry.Trim());
                    MedDetails.Add(batchNo.Trim());
                    MedDetails.Add(IsHSN);
                    this.Close();
                }
            }
            catch (Exception exp)
            {

            }
        }
    }
}
