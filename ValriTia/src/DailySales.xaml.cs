/*
 * Shows sales totals per day for a chosen number of days as a grid, a summed total and a chart.
 * Window_Loaded creates the database object that every handler shares, shows a 7-day view and
 * fills the day-count combo. Picking a day count or a chart type both run
 * cmbReport_SelectionChanged, which re-queries with the selected DayID and redraws the grid, total
 * and chart.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for DailySales.xaml
    /// </summary>
    public partial class DailySales : Window
    {
        /// <summary>
        /// Created in Window_Loaded and used by every later query, so the selection handler depends
        /// on Loaded having run first.
        /// </summary>
        DBSQL objDB;
        public DailySales()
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

                int vDays = 7;
                DataTable dtSales = objDB.getDailySales(vDays);
                if (dtSales.Rows.Count > 0)
                {
                    grdList.ItemsSource = dtSales.DefaultView;
                    // get Summary
                    object objSales = dtSales.Compute("SUM(Amount)", "");
                    // Compute returns DBNull when no row has a non-null Amount, so the label is
                    // set only when there is a sum; e.g. a sum of 1234.567 shows as 1234.57.
                    if (objSales != System.DBNull.Value)
                    {
                        lblTotal.Content = Math.Round(Convert.ToDecimal(objSales), 2).ToString().Trim();
                    }
                }
                // Runs after the 7-day grid and total are set, so the selection it makes can
                // replace them; the chart call below still draws from the 7-day table fetched
                // here.
                fillReportParams();
                // prepare chart
                string strDailySaleCapt = "Daily Sales volume for last " + vDays.ToString() + " days";
                myChart.PrepareChart(dtSales, "Amount", strDailySaleCapt, "TransDt", "Amount", 2);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void fillReportParams()
        {
            try
            {
                DataTable dtParam = objDB.getDailySalesParams();
                if (dtParam.Rows.Count > 0)
                {
                    cmbReport.ItemsSource = dtParam.DefaultView;
                    cmbReport.SelectedValuePath = "DayID";
                    cmbReport.DisplayMemberPath = "DayDisp";
                    // Preselects the seventh entry. Setting it raises SelectionChanged, so
                    // cmbReport_SelectionChanged re-queries at once with that entry's DayID;
                    // DayDisp is only the shown text.
                    cmbReport.SelectedIndex = 6;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void cmbReport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbReport.SelectedValue != null)
                {
                    string vdaysCnt = cmbReport.SelectedValue.ToString();
                    DataTable dtSales = objDB.getDailySales(Convert.ToInt32(vdaysCnt));
                    // With no rows returned, the grid, chart and total are emptied for this
                    // selection.
                    if (dtSales.Rows.Count > 0)
                    {
                        string strDailySaleCapt = "Daily Sales volume for last " + vdaysCnt.Trim() + " days";
                        // The last PrepareChart argument is 2 when the chart-type combo's first
                        // entry is selected and 1 for any other choice, including no selection
                        // (index -1).
                        if (cmbChartype.SelectedIndex == 0)
                        {
                            myChart.PrepareChart(dtSales, "Amount", strDailySaleCapt, "TransDt", "Amount", 2);
                        }
                        else
                        {
                            myChart.PrepareChart(dtSales, "Amount", strDailySaleCapt, "TransDt", "Amount", 1);
                        }
                        grdList.ItemsSource = dtSales.DefaultView;
                        grdList.Items.Refresh();

                        // get Summary
                        object objSales = dtSales.Compute("SUM(Amount)", "");
                        if (objSales != System.DBNull.Value)
                        {
                            // Rounded to two decimals, as on the load path.
                            lblTotal.Content = Math.Round(Convert.ToDecimal(objSales), 2).ToString().Trim();
                        }
                    }
                    else
                    {
                        grdList.ItemsSource = dtSales.DefaultView;
                        lblTotal.Content = "0";
                        myChart.PrepareChart(dtSales, "Amount", "No Sales for last " + vdaysCnt.Trim() + " days", "TransDt", "Amount", 2);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void cmbChartype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
