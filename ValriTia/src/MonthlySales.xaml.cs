/*
 * Shows sales and tax per month between two dates as a grid, a "sales / tax" total and a chart. On
 * load it fills both date pickers with the current April-to-March financial year and reports on
 * that period at once. The report button rebuilds the two dates from the pickers' text and repeats
 * the same query, grid, total and chart steps, choosing the chart variant from the chart-type
 * combo. Both paths use the database object created on load and show any exception in a message
 * box.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for MonthlySales.xaml
    /// </summary>
    public partial class MonthlySales : Window
    {
        DBSQL objDB;
        public MonthlySales()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // get database path
                string dbPath = Application.Current.Properties["SqlitePath"].ToString();
                // get connection string
                string strConn = Application.Current.Properties["DbConnStr"].ToString();
                // create database instance
                objDB = new DBSQL(strConn, dbPath);

                int vYear = System.DateTime.Now.Year;
                string strDate1 = "";
                string strDate2 = "";

                // April to December belong to the year that starts this April, and January to
                // March to the one that started last April. For example, month 2 of year Y gives
                // Y-1-04-01 to Y-03-31, and month 5 gives Y-04-01 to Y+1-03-31.
                if (System.DateTime.Now.Month > 3)
                {
                    strDate1 = vYear.ToString() + "-04-01";
                    strDate2 = (vYear + 1).ToString() + "-03-31";
                }
                else
                {
                    strDate1 = (vYear - 1).ToString() + "-04-01";
                    strDate2 = (vYear).ToString() + "-03-31";
                }

                // The yyyy-MM-dd strings parse the same way under any culture, and the same
                // strings are passed to the query below.
                txtStartDt.SelectedDate = DateTime.Parse(strDate1);
                txtEndDt.SelectedDate = DateTime.Parse(strDate2);

                // sales figures containing tax amount as well
                DataTable dtSales = objDB.getMonthwiseSales(strDate1, strDate2);
                if (dtSales.Rows.Count > 0)
                {
                    grdList.ItemsSource = dtSales.DefaultView;
                    // get Summary
                    object objSales = dtSales.Compute("SUM(SaleAmt)", "");
                    object objTax = dtSales.Compute("SUM(TaxAmt)", "");
                    // Only the sales sum is checked for DBNull. When it is set, the label shows
                    // the sales total and the tax total, each rounded to two places, separated by
                    // a slash.
                    if (objSales != System.DBNull.Value)
                    {
                        lblTotal.Content = Math.Round(Convert.ToDecimal(objSales), 2).ToString().Trim() + " / " +
                            Math.Round(Convert.ToDecimal(objTax), 2).ToString().Trim();
                    }
                }
                // prepare chart
                string strMonthlySaleCapt = "Monthly Sales volume";
                // Runs even when no rows came back, so in that case the chart is prepared from an
                // empty table.
                myChart.PrepareChart(dtSales, "SaleMonth", strMonthlySaleCapt, "SaleMonth", "SaleAmt", 2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error message", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The picked dates go to the query as yyyy-MM-dd, whatever the display format. With a
                // date not picked, Value throws and the catch shows the message.
                string strDate1 = txtStartDt.SelectedDate.Value.ToString("yyyy-MM-dd");
                string strDate2 = txtEndDt.SelectedDate.Value.ToString("yyyy-MM-dd");

                // sales figures containing tax amount as well
                DataTable dtSales = objDB.getMonthwiseSales(strDate1, strDate2);
                // With no rows, the grid and total are emptied, and the chart below is redrawn
                // empty.
                if (dtSales.Rows.Count > 0)
                {
                    grdList.ItemsSource = dtSales.DefaultView;
                    // get Summary
                    object objSales = dtSales.Compute("SUM(SaleAmt)", "");
                    object objTax = dtSales.Compute("SUM(TaxAmt)", "");
                    if (objSales != System.DBNull.Value)
                    {
                        lblTotal.Content = Math.Round(Convert.ToDecimal(objSales), 2).ToString().Trim() + " / " +
                            Math.Round(Convert.ToDecimal(objTax), 2).ToString().Trim();
                    }
                }
                else
                {
                    grdList.ItemsSource = dtSales.DefaultView;
                    lblTotal.Content = "0 / 0";
                }
                // prepare chart
                string strMonthlySaleCapt = "Monthly Sales volume";
                // The last PrepareChart argument is 2 when the chart-type combo's first entry is
                // selected and 1 for any other choice.
                if (cmbChartype.SelectedIndex == 0)
                {
                    myChart.PrepareChart(dtSales, "SaleMonth", strMonthlySaleCapt, "SaleMonth", "SaleAmt", 2);
                }
                else
                {
                    myChart.PrepareChart(dtSales, "SaleMonth", strMonthlySaleCapt, "SaleMonth", "SaleAmt", 1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error message", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
