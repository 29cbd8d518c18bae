/*
 * Shows a top-ten list for the entity named in top10Entity as a grid, a rounded total of its Total
 * column and a chart. The caller must set top10Entity before the window loads, because
 * Window_Loaded creates the data access object and queries with it for 30 days. Loading then sets
 * the title and fills the day combo. The combo's initial selection runs
 * cmbReport_SelectionChanged, which queries again for the chosen row's day count.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for rpttop10.xaml
    /// </summary>
    public partial class rptTop10 : Window
    {
        DBSQL objDB;

        public string top10Entity
        {
            get;set;
        }

        public rptTop10()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string SqlitePath = Application.Current.Properties["SqlitePath"].ToString();
                string connectionString = Application.Current.Properties["DbConnStr"].ToString();
                objDB = new DBSQL(connectionString, SqlitePath);

                DataTable tblMedsList = objDB.getTop10(top10Entity, 30);

                if (tblMedsList.Rows.Count > 0)
                {
                    grdList.ItemsSource = tblMedsList.DefaultView;
                    object sumObject;
                    // Compute returns DBNull when there is nothing to add, so the label is written
                    // only for a real sum. Math.Round rounds halves to even, so 12.345 shows as
                    // 12.34.
                    sumObject = tblMedsList.Compute("SUM(Total)", "");
                    if (sumObject != DBNull.Value)
                    {
                        this.lblTotal.Content = Math.Round(Convert.ToDecimal(sumObject), 2).ToString().Trim();

                    }

                    string param = "On the basis of Sales data for last 30 days";
                    // The chart gets the same table, with ItemName and Total named as its columns
                    // and the day span in the caption.
                    this.myChart.PrepareChart(tblMedsList, "Amount", param, "ItemName", "Total",1);
                }
                // An entity other than the four listed leaves the window title unchanged.
                switch (top10Entity)
                {

                    case "CUSTOMERS":
                        this.Title = "Top 10 Customers report";
                        break;
                    case "DOCTORS":
                        this.Title = "Top 10 Doctors report";
                        break;
                    case "FASTEST":
                        this.Title = "Top 10 Fastest Selling Products report";
                        break;
                    case "REVENUE":
                        this.Title = "Top 10 Revenue Generating Products report";
                        break;
                }


                fillReportParams();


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
                DataTable tblReportParams = objDB.getDailySalesParams();
                if (tblReportParams.Rows.Count > 0)
                {
                    cmbReport.ItemsSource = tblReportParams.DefaultView;
                    cmbReport.SelectedValuePath = "DayID";
                    cmbReport.DisplayMemberPath = "DayDisp";
                    // Index 29 is the thirtieth row of the day list, which lines up with the
                    // 30-day load; setting it raises cmbReport_SelectionChanged.
                    cmbReport.SelectedIndex = 29;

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
                // The DayID of the chosen row is the day count given to getTop10 and shown in the
                // chart caption.
                string selectedDays = this.cmbReport.SelectedValue.ToString();
                DataTable med = objDB.getTop10(top10Entity, Convert.ToInt32(selectedDays));
                // With no rows, the grid, total and chart are emptied for the new day count.
                if (med.Rows.Count > 0)
                {
                    grdList.ItemsSource = med.DefaultView;
                    grdList.Items.Refresh();

                    object sumObject;
                    sumObject = med.Compute("SUM(Total)", "");
                    if (sumObject != DBNull.Value)
                    {
                        this.lblTotal.Content = Math.Round(Convert.ToDecimal(sumObject), 2).ToString().Trim();

                    }

                    string param = "On the basis of Sales data for last " + selectedDays.Trim() + " days";
                    this.myChart.PrepareChart(med, "Amount", param, "ItemName", "Total",1);
                }
                else
                {
                    grdList.ItemsSource = med.DefaultView;
                    this.lblTotal.Content = "0";
                    this.myChart.PrepareChart(med, "Amount", "No Sales data for last " + selectedDays.Trim() + " days", "ItemName", "Total", 1);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
