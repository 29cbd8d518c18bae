/*
 * Runs the main shell window. On load it reads the signed-in user, role, database settings and
 * broadcast text from Application.Current.Properties, hides menus by role, and warns when DBSQL
 * returns expiring medicines. Most menu and toolbar handlers open a new owned, non-modal window on
 * every click. A pin button and mouse-enter events let the right-hand analytics pane either float
 * over the content or dock beside it through a shared column width. Other handlers show licence
 * data from the current user's registry, ask a support web API for newer versions after a ping
 * test, log the user out or shut the application down, and all of them log errors through the
 * objDB that Window_Loaded creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ValneFen.DAL.Data;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ValriTia
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Extra layer0 column in the "column1" size group, the same group as the pane's Auto
        /// column in layer1; parentGrid is the shared size scope, so once DockPane adds it, the
        /// content gives up exactly the width the docked pane takes.
        /// </summary>
        ColumnDefinition column1CloneForLayer0;
        ColumnDefinition column2CloneForLayer0;
        ColumnDefinition column2CloneForLayer1;
        /// <summary>
        /// Data access and logging object; it stays null until Window_Loaded reaches its
        /// construction, which is why that handler's own catch uses a null-conditional call.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// UTF-16 little-endian decoder that turns the licence key bytes stored in the registry
        /// back into text.
        /// </summary>
        UnicodeEncoding ByteConverter = new UnicodeEncoding();
        /// <summary>
        /// Name of the signed-in user, filled in Window_Loaded and passed along when errors are
        /// logged.
        /// </summary>
        string LoginUser = "";
        public MainWindow()
        {
            
            // The clones are only built here and attached to no grid yet; DockPane and UndockPane
            // add and remove them on demand.
            InitializeComponent();
            column1CloneForLayer0 = new ColumnDefinition();
            column1CloneForLayer0.SharedSizeGroup = "column1";

            column2CloneForLayer0 = new ColumnDefinition();
            column2CloneForLayer0.SharedSizeGroup = "column2";

            column2CloneForLayer1 = new ColumnDefinition();
            column2CloneForLayer1.SharedSizeGroup = "column2";
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // These properties must be set before this window opens; a missing one makes
                // ToString throw a NullReferenceException, which the catch below reports in a
                // message box.
                string sPth = Application.Current.Properties["SqlitePath"].ToString();
                string sConn = Application.Current.Properties["DbConnStr"].ToString();
                string smesg = Application.Current.Properties["AppMessage"].ToString();

                LoginUser = Application.Current.Properties["LoggedUser"].ToString();
                // The status bar shows the user in upper case, today's date in the current
                // culture's short format and the trimmed broadcast message.
                this.lblUserName.Text = LoginUser.ToUpper().Trim();
                this.lblDtime.Text = DateTime.Today.ToShortDateString();
                this.lblBroadcast.Text = smesg.Trim();

                // Hidden keeps each menu's slot in the bar. Menus not set in a case keep their
                // XAML state, which is visible, so ADMIN still sees Reports and Analytics, and an
                // unrecognised role sees every menu, System included.
                switch (Application.Current.Properties["LoggedRole"].ToString())
                {
                    case "SUPERADMIN":
                        mnuSYA.Visibility = Visibility.Visible;
                        mnuAdmin.Visibility = Visibility.Visible;
                        break;
                    case "ADMIN":
                        mnuSYA.Visibility = Visibility.Hidden;
                        mnuAdmin.Visibility = Visibility.Visible;
                        break;
                    case "POWERUSER":
                        mnuSYA.Visibility = Visibility.Hidden;
                        mnuAdmin.Visibility = Visibility.Hidden;
                        mnuRep.Visibility = Visibility.Visible;
                        mnuAnal.Visibility = Visibility.Visible;
                        break;
                        
                    case "APPUSER":
                        mnuSYA.Visibility = Visibility.Hidden;
                        mnuAdmin.Visibility = Visibility.Hidden;
                        mnuRep.Visibility = Visibility.Hidden;
                        mnuAnal.Visibility = Visibility.Hidden;
                        break;

                    default:
                        break;
                }


                // The connection string and SQLite path both go to DBSQL; from here on objDB is
                // also the error logger every other handler uses.
                objDB = new DBSQL(sConn, sPth);
                // Each row returned by getExpiringMeds for the argument 30 counts towards the
                // warning, and the text turns red; with no rows lblNotify stays empty.
                var objTab = objDB.getExpiringMeds(30);
                if(objTab.Rows.Count > 0)
                {
                    lblNotify.Text = "Warning: " + objTab.Rows.Count.ToString() + " medicine(s) expired/expiring in next 30 days.";
                    lblNotify.Foreground = System.Windows.Media.Brushes.Red;
                }
            }

            catch (Exception ex)
            {
                // objDB is still null when the failure happened before it was built, so logging is
                // skipped and only the message box appears.
                objDB?.LogError(ex, "MainWindow", "Window_Loaded", LoginUser);
                MessageBox.Show(ex.Source + " - " + ex.Message, "Application error", MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        #region header regions

        #region pane events

        /// <summary>
        /// pane1Button is hidden exactly while the pane is docked, so its visibility decides the
        /// toggle: a docked pane is undocked, a floating pane is docked.
        /// </summary>
        public void pane1Pin_Click(object sender, RoutedEventArgs e)
        {

            if (this.pane1Button.Visibility == Visibility.Hidden)
            { UndockPane(1); }
            else
            { DockPane(1); }


        }



        /// <summary>
        /// Shows the pane as a flyout. Removing and re-adding layer1 makes it the last child of
        /// parentGrid, so it is drawn over layer0.
        /// </summary>
        public void pane1Button_MouseEnter(object sender, RoutedEventArgs e)
        {

            this.layer1.Visibility = System.Windows.Visibility.Visible;
            this.pane1PinImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/pin.gif"));
            this.parentGrid.Children.Remove(this.layer1);
            this.parentGrid.Children.Add(this.layer1);

        }

        /// <summary>
        /// Moving back over the content closes the flyout, but only while the pane is floating; a
        /// docked pane, whose button is hidden, stays shown.
        /// </summary>
        public void layer0_MouseEnter(object sender, RoutedEventArgs e)
        {

            if (this.pane1Button.Visibility == Visibility.Visible)
            { this.layer1.Visibility = System.Windows.Visibility.Hidden; }

            this.pane1PinImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/pin.gif"));


        }

        #endregion

        #region methods
        /// <summary>
        /// Only pane 1 exists; any other number does nothing. layer1 stays visible from the
        /// mouse-enter that opened it, and adding the shared column to layer0 narrows the content
        /// so the pane sits beside it instead of covering it.
        /// </summary>
        public void DockPane(int paneNumber)
        {

            if (paneNumber == 1)
            {


                this.pane1Button.Visibility = System.Windows.Visibility.Hidden;



                this.pane1PinImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/pin.gif"));


                this.layer0.ColumnDefinitions.Add(this.column1CloneForLayer0);

            }
        }



        /// <summary>
        /// Reverses DockPane: hides the pane, shows the tab button again and removes the shared
        /// column so layer0 takes the full width. Removing a column that is not in the collection
        /// leaves the collection unchanged.
        /// </summary>
        public void UndockPane(int paneNumber)
        {

            if (paneNumber == 1)
            {

                this.layer1.Visibility = System.Windows.Visibility.Hidden;
                this.pane1Button.Visibility = System.Windows.Visibility.Visible;

                this.pane1PinImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/pinHorizontal.gif"));

                this.layer0.ColumnDefinitions.Remove(this.column1CloneForLayer0);
                this.layer1.ColumnDefinitions.Remove(this.column2CloneForLayer1);

            }
        }



        #endregion

        #endregion

        #region menu events

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each click opens a fresh window. Owner keeps it above the main window and closes it
        /// along with it, and Show is non-modal, so several copies can be open at once; the other
        /// plain menu handlers follow the same pattern.
        /// </summary>
        private void MenuItem_Click_RET(object sender, RoutedEventArgs e)
        {
            SalesReturn objSalRet= new SalesReturn();
            objSalRet.Owner = this;
            objSalRet.Show();
        }

        private void MenuItem_Click_Help(object sender, RoutedEventArgs e)
        {
            UserHelp objNew = new UserHelp();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_NS(object sender, RoutedEventArgs e)
        {
            SalesReg objNew = new SalesReg();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_DSR(object sender, RoutedEventArgs e)
        {
            DailySales objNew = new DailySales();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_SaleSearch(object sender, RoutedEventArgs e)
        {
            SalesSearch objNew = new SalesSearch();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_SaleMonthly(object sender, RoutedEventArgs e)
        {
            MonthlySales objNew = new MonthlySales();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admCust(object sender, RoutedEventArgs e)
        {
            admCustomers objNew = new admCustomers();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admBackup(object sender, RoutedEventArgs e)
        {
            admBackup objNew = new admBackup();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admDoc(object sender, RoutedEventArgs e)
        {
            admDoctors objNew = new admDoctors();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admSales(object sender, RoutedEventArgs e)
        {
            admSalesmen objNew = new admSalesmen();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admDist(object sender, RoutedEventArgs e)
        {
            admDistributors objNew = new admDistributors();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_Purchase(object sender, RoutedEventArgs e)
        {
            PurchaseReg objNew = new PurchaseReg();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admPaym(object sender, RoutedEventArgs e)
        {
            admPayments objNew = new admPayments();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admEmp(object sender, RoutedEventArgs e)
        {
            admEmployees objNew = new admEmployees();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_Payments(object sender, RoutedEventArgs e)
        {
            rptPayments objNew = new rptPayments();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_CustDues(object sender, RoutedEventArgs e)
        {
            rptCustDues objNew = new rptCustDues();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_MedExp(object sender, RoutedEventArgs e)
        {
            rptMedExp objNew = new rptMedExp();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admToPay(object sender, RoutedEventArgs e)
        {
            admTobePaid objNew = new admTobePaid();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_TobePaid(object sender, RoutedEventArgs e)
        {
            rptTobePaid objNew = new rptTobePaid();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admCha(object sender, RoutedEventArgs e)
        {
            admCharity objNew = new admCharity();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_Hold(object sender, RoutedEventArgs e)
        {
            popDrafts objNew = new popDrafts();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admSett(object sender, RoutedEventArgs e)
        {
            admSettings objNew = new admSettings();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_PurchaseSearch(object sender, RoutedEventArgs e)
        {
            PurchaseSearch objNew = new PurchaseSearch();
            objNew.Owner = this;
            objNew.Show();
        }

        /// <summary>
        /// All four analytics entries open the same rptTop10 window; top10Entity is set before Show
        /// so the window knows which ranking to build.
        /// </summary>
        private void btnCust10_Click(object sender, RoutedEventArgs e)
        {
            rptTop10 objNew = new rptTop10();
            objNew.Owner = this;
            objNew.top10Entity = "CUSTOMERS";
            objNew.Show();

        }

        private void btnDoc10_Click(object sender, RoutedEventArgs e)
        {
            rptTop10 objNew = new rptTop10();
            objNew.Owner = this;
            objNew.top10Entity = "DOCTORS";
            objNew.Show();

        }

        private void btnSales10_Click(object sender, RoutedEventArgs e)
        {
            rptTop10 objNew = new rptTop10();
            objNew.Owner = this;
            objNew.top10Entity = "FASTEST";
            objNew.Show();

        }

        private void btnRevenue10_Click(object sender, RoutedEventArgs e)
        {
            rptTop10 objNew = new rptTop10();
            objNew.Owner = this;
            objNew.top10Entity = "REVENUE";
            objNew.Show();

        }


        /// <summary>
        /// Ends the whole application, closing any child windows still open.
        /// </summary>
        private void MenuItem_Click_Exit(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The logout is written to the audit trail first, while LoggedUser still holds the name;
        /// user and role are then cleared so the next login starts from empty values.
        /// </summary>
        private void MenuItem_Click_Logout(object sender, RoutedEventArgs e)
        {
            try
            {
                objDB.LogAuditTrail("LogOut", "User " + Application.Current.Properties["LoggedUser"].ToString().Trim() + " logged Out successfully.", Application.Current.Properties["LoggedUser"].ToString().Trim());
                Application.Current.Properties["LoggedUser"] = "";
                Application.Current.Properties["LoggedRole"] = "";

                // ShowDialog blocks here until the login window closes, and only then is this main
                // window closed.
                Login objLogin = new Login();
                objLogin.ShowDialog();
                this.Close();
            }

            catch (Exception ex)
            {
                // If the failure came after the properties were cleared, the entry is logged with
                // an empty user name.
                objDB.LogError(ex, "MainWindow", "MenuItem_Click_Logout", Application.Current.Properties["LoggedUser"].ToString().Trim());

            }
        }

        private void MenuItem_Click_Regist(object sender, RoutedEventArgs e)
        {
            Registration objNew = new Registration();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_admAppUsers(object sender, RoutedEventArgs e)
        {
            AppUsers objNew = new AppUsers();
            objNew.Owner = this;
            objNew.Show();
        }

        #endregion

        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            About objNew = new About();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_Stocks(object sender, RoutedEventArgs e)
        {
            Rpts.rptStockInv objNew = new Rpts.rptStockInv();
            objNew.Owner = this;
            objNew.Show();
            
        }

        private void MenuItem_Click_MedExpired(object sender, RoutedEventArgs e)
        {
            rptMedExpired objNew = new rptMedExpired();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_AuditTrail(object sender, RoutedEventArgs e)
        {
            rptAuditTrail objNew = new rptAuditTrail();
            objNew.Owner = this;
            objNew.Show();
        }

        private void MenuItem_Click_ErrorLog(object sender, RoutedEventArgs e)
        {
            rptErrorLog objNew = new rptErrorLog();
            objNew.Owner = this;
            objNew.Show();
        }

        /// <summary>
        /// Reads licence details from SOFTWARE\ValneFen\Xreg1.0 in the current user's hive;
        /// OpenSubKey returns null when that key is absent, which leads to the not-found message.
        /// </summary>
        private void MenuItem_Click_LicenseNoAdmin(object sender, RoutedEventArgs e)
        {
            string key = "CUSTOMER_KEY_PLACEHOLDER_32CHARS";

            try
            {

                RegistryKey skey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                if (skey != null)
                {

                    String strBitmap;
                    // NmsCustK is stored as raw bytes and decoded as UTF-16 text; this handler
                    // reads it but does not show it.
                    byte[] byteBitmap = (byte[])skey.GetValue("NmsCustK");
                    strBitmap = ByteConverter.GetString(byteBitmap);

                    // Each of the four string values is passed through AppSec.DecryptString with
                    // key. A missing value makes ToString throw, and the catch only logs under
                    // user "System" without telling the user.
                    string LicType = AppSec.DecryptString(key, skey.GetValue("Nmstype").ToString());
                    string LicStartDate = AppSec.DecryptString(key, skey.GetValue("NmsPsD").ToString());
                    string LicENdDate = AppSec.DecryptString(key, skey.GetValue("NmsPsE").ToString());
                    string LicCusnam = AppSec.DecryptString(key, skey.GetValue("NmsCNE").ToString());

                    // Remove(0, 3) drops the first three characters of the type, so a value such
                    // as "abcGold" is shown as "Gold"; a type shorter than three characters throws
                    // into the catch.
                    MessageBox.Show(
                      "Application is registered with following details: \n\n" +
                      "Business Name\t" + LicCusnam.Trim() + " \n" +
                      "License type\t" + LicType.Trim().Remove(0, 3) + " \n" +
                      "Start date\t" + LicStartDate.Trim() + " \n" +
                      "End date\t\t" + LicENdDate.Trim()
                      , "License Info", MessageBoxButton.OK, MessageBoxImage.Information);
                    skey.Close();
                }
                else
                {

                    MessageBox.Show("License information NOT found. Please contact customer service for help.", "License Not found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "MainWindow", "MenuItem_Click_LicenseNoAdmin", "System");

            }
        }
        /// <summary>
        /// Same steps as the Help menu version, but reached from the System menu, which
        /// Window_Loaded shows only to SUPERADMIN and to unrecognised roles, and the decoded
        /// NmsCustK value is added to the message.
        /// </summary>
        private void MenuItem_Click_License(object sender, RoutedEventArgs e)
        {
            string key = "CUSTOMER_KEY_PLACEHOLDER_32CHARS";

            try
            {

                RegistryKey skey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                if (skey != null)
                {

                    String strBitmap;
                    byte[] byteBitmap = (byte[])skey.GetValue("NmsCustK");
                    strBitmap = ByteConverter.GetString(byteBitmap);

                    string LicType = AppSec.DecryptString(key, skey.GetValue("Nmstype").ToString());
                    string LicStartDate = AppSec.DecryptString(key, skey.GetValue("NmsPsD").ToString());
                    string LicENdDate = AppSec.DecryptString(key, skey.GetValue("NmsPsE").ToString());
                    string LicCusnam = AppSec.DecryptString(key, skey.GetValue("NmsCNE").ToString());

                    MessageBox.Show(
                      "Application is registered with following details: \n\n" +
                      "Business Name\t" + LicCusnam.Trim() + " \n" +
                      "License type\t" + LicType.Trim().Remove(0, 3) + " \n" +
                      "Start date\t" + LicStartDate.Trim() + " \n" +
                      "End date\t\t" + LicENdDate.Trim() + " \n" +
                      "License Key\t" + strBitmap.Trim()
                      , "License Info", MessageBoxButton.OK, MessageBoxImage.Information);
                    skey.Close();
                } else
                {

                    MessageBox.Show("License information NOT found. Please contact customer service for help.", "License Not found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "MainWindow", "MenuItem_Click_License", "System");

            }
        }

        private void MenuItem_Click_PurchaseHist(object sender, RoutedEventArgs e)
        {
            PurchaseHist objNew = new PurchaseHist();
            objNew.Owner = this;
            objNew.Show();

        }



        /// <summary>
        /// Everything runs on the UI thread: the ping can wait up to ten seconds and the Result
        /// calls block until the server answers, so the window does not respond in the meantime.
        /// </summary>
        private void MenuItem_Click_Updates(object sender, RoutedEventArgs e)
        {

            try
            {
                if (IsConnectedToInternet() == true)
                {
                    string retDat = "";

                    HttpClient httpClient = new HttpClient();
                    // The base address comes from the SuppUrl application setting, and apiData
                    // below is a relative path appended to it.
                    httpClient.BaseAddress = new Uri(ValriTia.Properties.Settings.Default.SuppUrl);
                    string version =System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                    string apiData =  "/api/tpc/checkUpdates?currentVer=" + version.Trim().Remove(3) + "&AppID=" + "YOUR_APP_ID";

                    // A non-success status code is reported as no updates with an error icon;
                    // network failures throw instead and end in the catch, which shows them.
                    var apiresult = httpClient.GetAsync(apiData).Result;

                    if (apiresult.IsSuccessStatusCode)
                    {
                        var apirslt = apiresult.Content.ReadAsStringAsync().Result;
                        if (apirslt.EndsWith("$")) { apirslt = apirslt.Remove(apirslt.Length - 1, 1); }
                        string[] stokens = apirslt.ToString().Split('@');
                        // Any first token other than "OK" is reported as no updates; Split always
                        // returns at least one element, so the length test always passes.
                        if (stokens.Length > 0 && stokens[0] == "OK")
                        {
                            retDat = "Following updates are available: \n\r\n\r";
                            string[] strUpdates = stokens[1].Split('$');
                            for (int i = 0; i < strUpdates.Count(); i++)
                            {

                                string[] areas = strUpdates[i].Split('#');
                                retDat = retDat + "Version no: " + areas[0] + " \tReleased on date: " + areas[1] + "\n\r";
                            }


                            MessageBox.Show(
                                retDat
                       , "Updates available", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        { MessageBox.Show("Could not find any updates.", "No Updates", MessageBoxButton.OK, MessageBoxImage.Information); }
                    }
                    else
                    { MessageBox.Show("Could not find any updates.", "No Updates", MessageBoxButton.OK, MessageBoxImage.Error); }
                }
                else
                {
                    MessageBox.Show("For checking the updates, please connect to internet.", "Product Updates", MessageBoxButton.OK, MessageBoxImage.Warning);
                }



            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "MainWindow", "MenuItem_Click_Updates", "System");
                MessageBox.Show("Could not check for updates: " + ex.Message, "Product Updates", MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// Sends one ICMP echo with a 32-byte buffer to a public host and waits up to 10,000 ms,
        /// returning true only for an IPStatus.Success reply. A timed-out or refused echo returns
        /// false directly, while a failed name lookup throws, is logged and also returns false.
        /// </summary>
        private bool IsConnectedToInternet()
        {
            bool bsuccess = false;

            try
            {

                using (var ping = new Ping())
                {
                    var host = "google.com";
                    var buffer = new byte[32];
                    var timeout = 10000;
                    var pingOptions = new PingOptions();
                    var reply = ping.Send(host, timeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.Success) bsuccess = true; else bsuccess = false;
                }
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "MainWindow", "IsConnectedToInternet", Application.Current.Properties["LoggedUser"].ToString());
            }
            return bsuccess;

        }
    }
}
