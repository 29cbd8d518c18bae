using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    public partial class admPoints : Window
    {
        /// <summary>
        /// Must be set before the window is shown, because bindGrid reads it in the Loaded handler,
        /// not in the constructor.
        /// </summary>
        public int CustomerID { get; set; }
        private string LogonUser = "";
        private DBSQL objDB;

        public admPoints()
        {
            InitializeComponent();
            try
            {
                string FilePath = Application.Current.Properties["SqlitePath"].ToString();
                string ConnStr = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                objDB = new DBSQL(ConnStr, FilePath);
            }
            catch(Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        void bindGrid()
        {
            try
            {
                // An empty result leaves the grid unbound. Any error, including an unset objDB
                // after a failed constructor, which the constructor has shown, is swallowed and
                // leaves a blank grid.
                DataTable dt = objDB.getCustRewardDetails(CustomerID);
                if(dt.Rows.Count > 0)
                {
                    grdList.ItemsSource = dt.DefaultView;
                    grdList.SelectedIndex = 0;
                }
            }
            catch(Exception)
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            bindGrid();
        }
    }
}
