/*
 * Signs a user in. AuthenticateUser returns a row only for the right password of an active user;
 * then the user and role, and the business details from the settings, go into the application
 * properties that the other windows read, the login is written to the audit trail, and the main
 * window opens in place of this one. Empty fields or a wrong password show a message and the
 * window stays.
 */
using System;
using System.Data;
using System.Windows;
using ValneFen.DAL.Data;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        DBSQL objDB;
        public Login()
        {
            InitializeComponent();
            string sqlFPath = Application.Current.Properties["SqlitePath"].ToString();
            string DbConnString = Application.Current.Properties["DbConnStr"].ToString();
            this.objDB = new DBSQL(DbConnString, sqlFPath);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtUserName.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtUserName.Text.Trim().Length == 0 || txtPwd.Password.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter User Name and Password.", "Missing Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                DataTable userInfo = objDB.AuthenticateUser(txtUserName.Text.Trim(), txtPwd.Password.Trim());
                if (userInfo.Rows.Count == 0)
                {
                    MessageBox.Show("User Name or Password is not correct.", "Login Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtPwd.Clear();
                    txtPwd.Focus();
                    return;
                }
                string LogonUser = userInfo.Rows[0]["UserName"].ToString().Trim();
                Application.Current.Properties["LoggedUser"] = LogonUser;
                Application.Current.Properties["LoggedRole"] = userInfo.Rows[0]["UserRole"].ToString().Trim();

                // the bill and the letters read these; a missing setting is an empty text
                DataTable appSettings = objDB.getAppUserSettings();
                Application.Current.Properties["BusName"] = getSetting(appSettings, "BUSNAME");
                Application.Current.Properties["BusAddr"] = getSetting(appSettings, "BUSADDR");
                Application.Current.Properties["BusLogo"] = getSetting(appSettings, "LOGOPATH");
                Application.Current.Properties["BusRegistNo"] = getSetting(appSettings, "REGISTRATIONNO");
                Application.Current.Properties["BusDL"] = getSetting(appSettings, "DLNO");
                Application.Current.Properties["BusPhone"] = getSetting(appSettings, "BUSPHONE");
                Application.Current.Properties["BusMobile"] = getSetting(appSettings, "BUSMOBILE");
                Application.Current.Properties["BusGST"] = getSetting(appSettings, "GSTN");
                Application.Current.Properties["BILLCURR"] = getSetting(appSettings, "BILLCURR");
                // App's default reward percentage stays unless one is stored
                string rewardPct = getSetting(appSettings, "REWARDPCT");
                if (rewardPct.Length > 0)
                {
                    Application.Current.Properties["RewardPct"] = rewardPct;
                }

                objDB.LogAuditTrail("LogIn", "User " + LogonUser + " logged In successfully.", LogonUser);
                new MainWindow().Show();
                this.Close();
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "Login", "btnLogin_Click", txtUserName.Text.Trim());
                MessageBox.Show(ex.Source + " - " + ex.Message, "Application error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private string getSetting(DataTable appSettings, string settingName)
        {
            DataRow[] found = appSettings.Select("SettName='" + settingName + "'");
            return found.Length > 0 ? found[0]["CurrVal"].ToString().Trim() : "";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
