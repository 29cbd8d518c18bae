/*
 * Runs the registration and licensing window: it checks whether the application is registered and
 * activates it from a license file. Window_Loaded fills the form from the database and enables
 * buttons according to two things: whether a registration row exists, and whether the per-user
 * registry subkey exists. Registering writes encrypted registry values through createRegKeys,
 * saves the business through objDB.addBusInfo, and posts the same data as JSON to the support
 * service when a ping succeeds. btnUpload_Click decrypts a chosen license file and overwrites the
 * registry values when its key and expiry pass the checks. RegKeysFound is the shared flag that
 * decides, on unload, whether the whole application shuts down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ValneFen.DAL.Data;
using Microsoft.Win32;

using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Http;
using Newtonsoft.Json;



namespace ValriTia
{
    /// <summary>
    /// Interaction logic for Registration.xaml
    /// </summary>
    public partial class Registration : Window
    {
        /// <summary>
        /// Created in Window_Loaded from the connection string and SQLite path held in
        /// Application.Current.Properties; every handler's catch block logs through it.
        /// </summary>
        private DBSQL objDB;

        /// <summary>
        /// Set true only once the registry subkey is known to exist or has just been written.
        /// Window_Unloaded shuts the application down while it is false, so this window acts as a
        /// gate.
        /// </summary>
        public bool RegKeysFound { get; set; }

        /// <summary>
        /// UTF-16 encoder used to turn the NmsCustK registry value between string and bytes, two
        /// bytes per character, so a 16-character key is stored as 32 bytes.
        /// </summary>
        private UnicodeEncoding ByteConverter = new UnicodeEncoding();

        public Registration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the country list before the registration row so that the country combo box has
        /// items. It then chooses the button state from the registration row and the registry key
        /// together.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // These three properties must be set before this window opens; a missing one makes
                // ToString throw, and the catch then logs through objDB.
                string SQLDB = Application.Current.Properties["SqlitePath"].ToString();
                string ConnStr = Application.Current.Properties["DbConnStr"].ToString();
                string LoggedUser = Application.Current.Properties["LoggedUser"].ToString();

                objDB = new DBSQL(ConnStr, SQLDB);

                DataTable dt_Country = objDB.getCountries();
                if (dt_Country.Rows.Count > 0)
                {
                    cmbCntry.ItemsSource = dt_Country.DefaultView;
                    // Both the value and the displayed text come from the Country column, and
                    // SelectedIndex 0 preselects the first row.
                    cmbCntry.SelectedValuePath = "Country";
                    cmbCntry.DisplayMemberPath = "Country";
                    cmbCntry.SelectedIndex = 0;
                }
                else
                {
                    MessageBox.Show("Country List not found.", "Check connection", MessageBoxButton.OK, MessageBoxImage.Error);
                }


                // A row here means the business was registered before. The same table is checked
                // again below, together with the registry key, to tell a reinstall from a fresh
                // registration.
                DataTable dt = objDB.getRegistInfo();
                if (dt.Rows.Count > 0)
                {
                    txtBusName.Text = dt.Rows[0]["BusName"].ToString();
                    txtAddr.Text = dt.Rows[0]["BusAddr"].ToString();
                    txtCity.Text = dt.Rows[0]["BusCity"].ToString();
                    txtState.Text = dt.Rows[0]["BusState"].ToString();
                    txtEmail.Text = dt.Rows[0]["BusEmail"].ToString();
                    txtPhone1.Text = dt.Rows[0]["BusP1"].ToString();
                    txtPhone2.Text = dt.Rows[0]["BusP2"].ToString();
                    txtFName.Text = dt.Rows[0]["ContactFName"].ToString();
                    txtLName.Text = dt.Rows[0]["ContactLName"].ToString();

                    // Local registration already exists, so only the online registration path is
                    // offered.
                    btnRegis.IsEnabled = false;
                    btnRegisInternet.IsEnabled = true;
                }


                // The subkey is only opened to test for it; its presence alone counts as
                // registered, and its values are not checked here.
                RegistryKey HKCUreg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                if (HKCUreg != null)
                {
                    RegKeysFound = true;
                    HKCUreg.Close();
                    
                    btnUpload.IsEnabled = true;
                    btnShow.IsEnabled = true;
                }
                else
                {
                    //check if app installed again with same data for existing customer:
                    if (dt.Rows.Count > 0 && RegKeysFound == false)
                    {
                        RegKeysFound = false;
                        btnRegis.IsEnabled = false;
                        btnRegisInternet.IsEnabled = false;

                        MessageBox.Show("Your application has become corrupted and can not be used. " +
                            "\n Please update the license by uploading it again. " +
                            "\n\n If you need further assistance, please call customer care center for resolving this issue.", 
                            "License Corruption", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    { //application is being registered freshly
                        // Neither the database row nor the registry key exists, so only the local
                        // Register button is usable and the license buttons stay off until keys
                        // exist.
                        RegKeysFound = false;
                        btnUpload.IsEnabled = false;
                        btnShow.IsEnabled = false;
                        btnRegisInternet.IsEnabled = false;
                        btnRegis.IsEnabled = true;
                        
                        MessageBox.Show("Your registration data and license information seems to be missing." +
                            "\n\n Please complete the registration form and click on 'Register' button.",
                                       "Application Missing Information",
                                       MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                   
                
            }
            catch (Exception EX)
            {
                // Exceptions anywhere in loading are only logged, so the window stays open with
                // whatever controls were set before the failure.
                objDB.LogError(EX, "Registration", "Window_Loaded", "System");
            }


        }

        /// <summary>
        /// Validates the form, makes sure the registry keys exist, saves the business locally, then
        /// tries to register it online. A failed form check does nothing beyond the warning shown
        /// by isFormDataReady.
        /// </summary>
        private void btnRegis_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string regInfo = "";

                if (isFormDataReady())
                {
                    // When the key is missing, createRegKeys writes it and returns the fixed
                    // registration key. Otherwise the existing NmsCustK bytes are decoded back to
                    // a string with the same UTF-16 encoder.
                    RegistryKey HKCUreg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                    if (HKCUreg == null)
                    {
                        RegKeysFound = false;
                        regInfo = createRegKeys();
                        // RegKeysFound becomes true even if createRegKeys logged an error, because
                        // createRegKeys always returns its key literal.
                        RegKeysFound = true;
                    }
                    else
                    {
                        RegKeysFound = true;
                        byte[] CustVal = (byte[])HKCUreg.GetValue("NmsCustK");
                        regInfo = ByteConverter.GetString(CustVal);
                    }

                    // The first 16 characters become CustKey and the rest becomes RegistKey. For
                    // the 16-character value createRegKeys returns, CustKey takes all of it and
                    // RegistKey is empty; a value shorter than 16 makes Substring throw, and the
                    // catch resets RegKeysFound.
                    string CustKey = regInfo.Substring(0, 16);
                    string RegistKey = regInfo.Substring(16);
                    string HostName = Environment.MachineName;
                    if (regInfo.Length > 0)
                    {

                        // The 91 passed here, and as AcctDays below, is separate from the 90 days
                        // createRegKeys adds for the registry end date. Online registration is
                        // attempted only if this local insert reports success.
                        if (objDB.addBusInfo(txtBusName.Text.Trim(), txtAddr.Text.Trim(), txtCity.Text.Trim(), txtState.Text.Trim(), cmbCntry.SelectedValue.ToString(), txtEmail.Text.Trim(), txtPhone1.Text.Trim(), txtPhone2.Text.Trim(), txtFName.Text.Trim(), txtLName.Text.Trim(), CustKey.Trim(), RegistKey.Trim(), 91, HostName.Trim()))
                        {

                            // Clears these two shared application properties after the local save.
                            Application.Current.Properties["BusRegistNo"] = "";
                            Application.Current.Properties["BusName"] = "";
                            
                            //register with company:
                            if (IsConnectedToInternet())
                            {
                                // An empty second phone number is sent as ten zeros; a non-empty
                                // one is sent as typed.
                                string Bp2 = "0000000000";
                                if (txtPhone2.Text.Trim().Length > 0)
                                {
                                    Bp2 = txtPhone2.Text.Trim();
                                }
                                var client = new HttpClient();
                                // The base address comes from the SuppUrl setting, and the
                                // relative path below is resolved against it.
                                client.BaseAddress = new Uri(Properties.Settings.Default.SuppUrl);

                                var BusJson = JsonConvert.SerializeObject(new MedicBusiness
                                {
                                    BName = txtBusName.Text.Trim(),
                                    BAddr = txtAddr.Text.Trim(),
                                    BCity = txtCity.Text.Trim(),
                                    BState = txtState.Text.Trim(),
                                    BCountry = cmbCntry.SelectedValue.ToString(),
                                    BEmail = txtEmail.Text.Trim(), 
                                    BP1 = txtPhone1.Text.Trim(), 
                                    BP2 = Bp2, 
                                    FName = txtFName.Text.Trim(), 
                                    LName = txtLName.Text.Trim(),
                                    CustID = CustKey.Trim(),
                                    RegistID = RegistKey.Trim(),
                                    AcctDays = 91,
                                    HostName = HostName.Trim(),
                                    AppID = "YOUR_APP_ID"
                                });

                                var content = new StringContent(BusJson, Encoding.UTF8, "application/json");

                                // Result waits for the POST to finish on the calling thread, so
                                // the window does not respond until the server replies or the
                                // request fails.
                                HttpResponseMessage Res = client.PostAsync("/api/tpc/RegisterBusiness", content).Result;

                                if (Res.IsSuccessStatusCode)
                                {
                                    var BusReply = Res.Content.ReadAsStringAsync().Result;
                                    if (BusReply != null)
                                    {
                                        // The reply is read as text split on '@'. Only a first
                                        // part equal to "OK" produces a message; any other 2xx
                                        // reply is silent here.
                                        string[] Results = BusReply.ToString().Split("@");
                                        if (Results.Length > 0)
                                        {
                                            if (Results[0] == "OK")
                                            {
                                                MessageBox.Show(
                                                "Congratulations! \n\n Registration is successful. " +
                                                "For activating the product for production use of 1 year, " +
                                                "please connect to internet and validate the license " +
                                                "that was shared with you."
                                                , "Registration Successful",
                                                  MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Registration was not successful.", "Registration Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                }

                            }
                            else
                            {
                                // Offline registration still counts as done locally. Only this
                                // path closes the window, and since RegKeysFound is true by now,
                                // Window_Unloaded does not shut the application down.
                                MessageBox.Show(
                                    "Congratulations! \n\n Registration is complete for the evaluation period. " +
                                    "For activating the product for production use of 1 year, " +
                                    "please connect to internet and validate the license " +
                                    "that was shared with you."
                                    , "Registration Incomplete",
                                      MessageBoxButton.OK, MessageBoxImage.Information);

                                this.Close();
                            }
                        }
                        else
                        {
                            MessageBox.Show("There was an error in the Registration Process. You may keep using the application during evaluation period and try to register before the expiry.", "Registration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Registration could not be completed due to an error.", "Registration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    
                }
            }
            catch (Exception EX)
            {
                // Any failure in this handler clears the flag, so closing the window afterwards
                // ends the application.
                RegKeysFound = false;
                objDB.LogError(EX, "Registration", "btnRegis_Click", "System");
            }

        }

        /// <summary>
        /// Repeats only the online step for a business that is already saved. It reloads the form
        /// from the database first, so edits made in the form are overwritten before sending.
        /// </summary>
        private void btnRegisInternet_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                DataTable dt = objDB.getRegistInfo();
                if (dt.Rows.Count > 0)
                {
                    txtBusName.Text = dt.Rows[0]["BusName"].ToString();
                    txtAddr.Text = dt.Rows[0]["BusAddr"].ToString();
                    txtCity.Text = dt.Rows[0]["BusCity"].ToString();
                    txtState.Text = dt.Rows[0]["BusState"].ToString();
                    txtEmail.Text = dt.Rows[0]["BusEmail"].ToString();
                    txtPhone1.Text = dt.Rows[0]["BusP1"].ToString();
                    txtPhone2.Text = dt.Rows[0]["BusP2"].ToString();
                    txtFName.Text = dt.Rows[0]["ContactFName"].ToString();
                    txtLName.Text = dt.Rows[0]["ContactLName"].ToString();

                    // Local registration cannot be repeated once a database row exists.
                    btnRegis.IsEnabled = false;

                    if (isFormDataReady())
                    {
                        // Unlike btnRegis_Click, this path never creates the registry key. Without
                        // it, the user is sent back to the local Register button.
                        RegistryKey HKCUreg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");

                        if (HKCUreg != null)
                        {

                            byte[] CustVal = (byte[])HKCUreg.GetValue("NmsCustK");
                            string regInfo = ByteConverter.GetString(CustVal);
                            // Splits the stored key at 16 characters in the same way as
                            // btnRegis_Click, so both paths send the same CustID and RegistID for
                            // the same registry value.
                            string CustKey = regInfo.Substring(0, 16);
                            string RegistKey = regInfo.Substring(16);
                            string HostName = Environment.MachineName;

                            if (regInfo.Length > 0)
                            {

                                // When the ping fails, nothing is shown and the handler simply
                                // ends.
                                if (IsConnectedToInternet())
                                {
                                    string Bp2 = "0000000000";
                                    if (txtPhone2.Text.Trim().Length > 0)
                                    {
                                        Bp2 = txtPhone2.Text.Trim();
                                    }
                                    var client = new HttpClient();
                                    client.BaseAddress = new Uri(Properties.Settings.Default.SuppUrl);

                                    var BusJson = JsonConvert.SerializeObject(new MedicBusiness
                                    {
                                        BName = txtBusName.Text.Trim(),
                                        BAddr = txtAddr.Text.Trim(),
                                        BCity = txtCity.Text.Trim(),
                                        BState = txtState.Text.Trim(),
                                        BCountry = cmbCntry.SelectedValue.ToString(),
                                        BEmail = txtEmail.Text.Trim(),
                                        BP1 = txtPhone1.Text.Trim(),
                                        BP2 = Bp2,
                                        FName = txtFName.Text.Trim(),
                                        LName = txtLName.Text.Trim(),
                                        CustID = CustKey.Trim(),
                                        RegistID = RegistKey.Trim(),
                                        AcctDays = 91,
                                        HostName = HostName.Trim(),
                                        AppID = "YOUR_APP_ID"
                                    });

                                    var content = new StringContent(BusJson, Encoding.UTF8, "application/json");

                                    HttpResponseMessage Res = client.PostAsync("/api/tpc/RegisterBusiness", content).Result;

                                    if (Res.IsSuccessStatusCode)
                                    {
                                        var BusReply = Res.Content.ReadAsStringAsync().Result;
                                        if (BusReply != null)
                                        {
                                            string[] Results = BusReply.ToString().Split("@");
                                            if (Results.Length > 0)
                                            {
                                                if (Results[0] == "OK")
                                                {
                                                    MessageBox.Show(
                                                    "Congratulations! \n\n Registration is successful. " +
                                                    "For activating the product for production use of 1 year, " +
                                                    "please connect to internet and validate the license " +
                                                    "that was shared with you."
                                                    , "Registration Successful",
                                                      MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                                else
                                                {
                                                    // Results[1] is the text after the first '@'. A
                                                    // non-OK reply with no '@' has only one element, so
                                                    // this indexing throws and the catch logs it.
                                                    MessageBox.Show(Results[1], "Registration Failed", MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("Registration with company was not successful.", "Registration Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }

                                    }
                                    else
                                    {
                                        MessageBox.Show("Registration with company was not successful.", "Registration Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }

                                }

                            }
                        }
                        else
                        {
                            // No registry key was found, so the buttons are switched back to the
                            // local registration path.
                            btnRegisInternet.IsEnabled = false;
                            btnRegis.IsEnabled = true;
                            MessageBox.Show("There seems to be an issue with the License and registration with company can not be done at this time. " +
                                            "For any assistance in this case, please reach out to customer service.", "License Not valid", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    // No database row exists, so online registration is impossible and the local
                    // path is enabled instead.
                    btnRegisInternet.IsEnabled = false;
                    btnRegis.IsEnabled = true;
                }
            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "btnRegisInternet_Click", "System");
            }
        }

        /// <summary>
        /// Writes the evaluation license into the per-user registry and returns the fixed
        /// registration key. The registration date comes from the database, or from today when it
        /// returns an empty string.
        /// </summary>
        private string createRegKeys()
        {
            // The same key literal is used by getExistingLicenseInfo, btnUpload_Click and
            // btnShow_Click to decrypt or rewrite what is stored here, so all of these must stay
            // equal.
            string CustKey = "CUSTOMER_KEY_PLACEHOLDER_32CHARS";

            string RegistKey = "EVAL1234EVAL1234";
            try
            {

                string RegDate = objDB.getTodayFromSQL();
                DateTime dt;

                if (RegDate.Trim().Length > 0)
                {
                    // The database date must be in dd-MM-yyyy form; any other shape makes
                    // ParseExact throw, and then no registry value is written.
                    dt = DateTime.ParseExact(RegDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    dt = DateTime.Today;
                }

                byte[] RegistKeyVal = ByteConverter.GetBytes(RegistKey);

                string app_type = AppSec.EncryptString(CustKey, "NMSEVALUATION");
                // ToShortDateString uses the current culture, so the stored start and end dates
                // follow the user's date format, not a fixed one.
                string app_reg = AppSec.EncryptString(CustKey, dt.ToShortDateString());

                // The end date is the start date plus 90 days. A registration on day D stores D+90
                // in NmsPsE, which btnShow_Click later shows as the end date.
                string app_flag = AppSec.EncryptString(CustKey, dt.AddDays(90).ToShortDateString());
                string CoName = AppSec.EncryptString(CustKey, txtBusName.Text.Trim());

                // CreateSubKey opens the key if it already exists, so these five values are
                // overwritten in place. Their names are the ones read back by the other handlers.
                RegistryKey NmsRoot = Registry.CurrentUser.CreateSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                NmsRoot.SetValue("NmsCustK", RegistKeyVal);
                NmsRoot.SetValue("Nmstype", app_type);
                NmsRoot.SetValue("NmsPsD", app_reg);
                NmsRoot.SetValue("NmsPsE", app_flag);
                NmsRoot.SetValue("NmsCNE", CoName);
                NmsRoot.Close();

            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "CreateRegKeys", Application.Current.Properties["LoggedUser"].ToString());
            }

            // The key is returned even when writing failed, so callers cannot tell from the result
            // whether the registry was updated.
            return RegistKey;
        }

        /// <summary>
        /// Shuts the whole application down when the window closes without confirmed registry keys.
        /// This is how an unregistered user is kept out.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RegKeysFound == false)
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "Window_UnLoaded", "System");
            }
        }

        /// <summary>
        /// Returns "key|end date|business name" built from the registry, or an empty string when
        /// the subkey is missing or any read or decrypt throws. btnUpload_Click treats an empty
        /// result as nothing to replace.
        /// </summary>
        private string getExistingLicenseInfo()
        {
            string regInfo = "";
            try
            {

                string CustKey = "CUSTOMER_KEY_PLACEHOLDER_32CHARS";

                RegistryKey HKCUreg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                if (HKCUreg != null)
                {

                    byte[] CustVal = (byte[])HKCUreg.GetValue("NmsCustK");
                    string RegistKey = ByteConverter.GetString(CustVal);

                    // The end date and business name are decrypted with the same key literal that
                    // createRegKeys and btnUpload_Click encrypt with.
                    string AppFlag = AppSec.DecryptString(CustKey, HKCUreg.GetValue("NmsPsE").ToString());
                    string CoName = AppSec.DecryptString(CustKey, HKCUreg.GetValue("NmsCNE").ToString());

                    regInfo = RegistKey + "|" + AppFlag + "|" + CoName;
                }

            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "getExistingLicenseInfo", Application.Current.Properties["LoggedUser"].ToString());
            }
            return regInfo;
        }

        /// <summary>
        /// Replaces the stored license with one read from a license file, but only when license
        /// information already exists and the user confirms. The new key must either replace the
        /// evaluation key or match the key already stored.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string currRegInfo = getExistingLicenseInfo();
                if (currRegInfo.Length > 0)
                {
                    MessageBoxResult res = MessageBox.Show("License information exists. Are you sure you want to upload a new license?", "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        // Only the stored registration key, the first '|' field, is used for the
                        // checks below.
                        string currRegConfig = currRegInfo.Split("|")[0];

                        string newRegInfo = "";
                        string ApplicType = "NMSPRODUCTION";
                        string AppSDate = "";
                        string AppEDate = "";
                        string RegBus = "";
                        string CustomerID = "CUSTOMER_KEY_PLACEHOLDER_32CHARS";
                        string RecBlock = "";

                        OpenFileDialog NMSfile = new OpenFileDialog();
                        NMSfile.Filter = "ValneFen License files (*.sky)|*.sky";
                        NMSfile.Multiselect = false;
                        // The result of ShowDialog is not checked; a cancelled dialog leaves
                        // FileName empty, and the branch below handles that case.
                        NMSfile.ShowDialog();

                        if (NMSfile.FileName.Length > 0)
                        {
                            using (StreamReader sr = new StreamReader(NMSfile.FileName))
                            {
                                RecBlock = sr.ReadToEnd();
                            }

                            // The whole file is decrypted with the same key literal used for the
                            // registry values. A null result leaves every field empty.
                            string descRegInfo = AppSec.DecryptLicenseFileString(CustomerID, RecBlock); ;
                            string DispNewRegInfo = "";
                            if (descRegInfo != null)
                            {
                                // The decrypted text is split into '|'-separated "name:value"
                                // pairs, keeping only the text between the first and second colon.
                                // LicKey is taken as the new registration key and hidden from the
                                // display; Start, Expire and Business are captured, and every
                                // other pair is only displayed.
                                string[] regElements = descRegInfo.Split("|");
                                foreach (string Elem in regElements)
                                {
                                    string[] KVP = Elem.Split(":");
                                    if (KVP[0].Trim() != "LicKey")
                                    {
                                        DispNewRegInfo += KVP[0] + "\t" + KVP[1] + "\n";

                                        if (KVP[0].Trim() == "Start")
                                        {
                                            AppSDate = KVP[1].Trim();
                                        }
                                        if (KVP[0].Trim() == "Expire")
                                        {
                                            AppEDate = KVP[1].Trim();
                                        }
                                        if (KVP[0].Trim() == "Business")
                                        {
                                            RegBus = KVP[1].Trim();
                                        }
                                    }
                                    else
                                    {
                                        newRegInfo = KVP[1].Trim();
                                    }

                                }

                            }

                            // An installation still on the evaluation key accepts any license
                            // file, as long as it has not expired.
                            if (currRegConfig.ToUpper().Trim() == "EVAL1234EVAL1234")
                            {
                                // The '/' in the format stands for the current culture's date
                                // separator because the provider is null. An empty AppEDate, as
                                // after a failed decrypt, makes this throw into the catch.
                                DateTime LocalSQLLicDt = DateTime.ParseExact(AppEDate, "dd/MM/yyyy", null);

                                string LocalDate = objDB.getTodayFromSQL();
                                DateTime dt;
                                if (LocalDate.Trim().Length > 0)
                                {
                                    dt = DateTime.ParseExact(LocalDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    dt = DateTime.Today;
                                }

                                // TimeSpan.Days truncates, so the license is applied only when the
                                // expiry is at least one whole day after today. An expiry equal to
                                // today gives 0 and is treated as expired.
                                if ((LocalSQLLicDt - dt).Days > 0)
                                {
                                    RegistryKey HKCUreg = Registry.CurrentUser.CreateSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                                    if (HKCUreg != null)
                                    {
                                        // NmsCustK now holds the license's own key, so any later
                                        // upload must carry the same LicKey to pass the match
                                        // branch below.
                                        byte[] CustVal = ByteConverter.GetBytes(newRegInfo);

                                        string app_type = AppSec.EncryptString(CustomerID, ApplicType);
                                        string app_reg = AppSec.EncryptString(CustomerID, AppSDate);
                                        string app_flag = AppSec.EncryptString(CustomerID, AppEDate);
                                        string CoName = AppSec.EncryptString(CustomerID, RegBus);

                                        HKCUreg.SetValue("NmsCustK", CustVal);
                                        HKCUreg.SetValue("Nmstype", app_type);
                                        HKCUreg.SetValue("NmsPsD", app_reg);
                                        HKCUreg.SetValue("NmsPsE", app_flag);
                                        HKCUreg.SetValue("NmsCNE", CoName);

                                        HKCUreg.Close();
                                        MessageBox.Show("License information validated and applied to the application.", "License applied", MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                }
                                else
                                {
                                    AppMsg aMsg = new AppMsg
                                    {
                                        appNotif = "This is an expired License file. Please contact customer service for assistance."
                                    };

                                    aMsg.ShowDialog();
                                }

                                // The file's contents are shown whether the license was applied or
                                // found expired.
                                MessageBox.Show(DispNewRegInfo, "License Information", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else if (currRegConfig.ToUpper().Trim() == newRegInfo.ToUpper().Trim())
                            {
                                DateTime LocalSQLLicDt = DateTime.ParseExact(AppEDate, "dd/MM/yyyy", null);

                                string LocalDate = objDB.getTodayFromSQL();
                                DateTime dt;
                                if (LocalDate.Trim().Length > 0)
                                {
                                    dt = DateTime.ParseExact(LocalDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    dt = DateTime.Today;
                                }

                                if ((LocalSQLLicDt - dt).Days > 0)
                                {
                                    RegistryKey HKCUreg = Registry.CurrentUser.CreateSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                                    if (HKCUreg != null)
                                    {
                                        byte[] CustVal = ByteConverter.GetBytes(newRegInfo);

                                        string app_type = AppSec.EncryptString(CustomerID, ApplicType);
                                        string app_reg = AppSec.EncryptString(CustomerID, AppSDate);
                                        string app_flag = AppSec.EncryptString(CustomerID, AppEDate);
                                        string CoName = AppSec.EncryptString(CustomerID, RegBus);

                                        HKCUreg.SetValue("NmsCustK", CustVal);
                                        HKCUreg.SetValue("Nmstype", app_type);
                                        HKCUreg.SetValue("NmsPsD", app_reg);
                                        HKCUreg.SetValue("NmsPsE", app_flag);
                                        HKCUreg.SetValue("NmsCNE", CoName);

                                        HKCUreg.Close();
                                        MessageBox.Show("License information validated and applied to the application.", "License applied", MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                }
                                else
                                {
                                    AppMsg aMsg = new AppMsg
                                    {
                                        appNotif = "This is an expired License file. Please contact customer service for assistance."
                                    };

                                    aMsg.ShowDialog();
                                }

                                MessageBox.Show(DispNewRegInfo, "License Information", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                // Reached when the stored key is neither the evaluation key nor
                                // the file's LicKey, including when the file failed to decrypt and
                                // LicKey stayed empty.
                                MessageBox.Show("You are trying to use the evaluation license OR this License does not belong to you and can not be applied.\n\n Please select the correct license file. For any assistance in this case, please reach out to customer service.", "License Not valid", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else 
                        { 
                            MessageBox.Show("Please select the license file.", "License File");
                            return;
                        }



                    }
                    else
                    {
                        MessageBox.Show("No changes made to the License information.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "btnUpload_Click", Application.Current.Properties["LoggedUser"].ToString());
            }
        }

        /// <summary>
        /// Decrypts the four license values from the registry and shows them. When the subkey
        /// exists it also sets RegKeysFound, so closing the window afterwards does not end the
        /// application.
        /// </summary>
        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            string CustKey = "CUSTOMER_KEY_PLACEHOLDER_32CHARS";
            try
            {
                RegistryKey HKCUreg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ValneFen\\Xreg1.0");
                if (HKCUreg != null)
                {
                    RegKeysFound = true;

                    // Each value is decrypted with the same key literal createRegKeys and
                    // btnUpload_Click encrypt with. A missing value makes GetValue return null,
                    // and the resulting exception is logged.
                    string app_type = AppSec.DecryptString(CustKey, HKCUreg.GetValue("Nmstype").ToString()); ;
                    string app_reg = AppSec.DecryptString(CustKey, HKCUreg.GetValue("NmsPsD").ToString()); ;
                    string app_flag = AppSec.DecryptString(CustKey, HKCUreg.GetValue("NmsPsE").ToString()); ;
                    string CoName = AppSec.DecryptString(CustKey, HKCUreg.GetValue("NmsCNE").ToString()); ;

                    MessageBox.Show("Application is registered with following details: \n\n" +
                        "Business Name\t" + CoName.Trim() + " \n" +
                        "License type\t" + app_type.Trim().Remove(0,3) + " \n" +
                        "Start date\t" + app_reg.Trim() + " \n" +
                        "End date\t\t" + app_flag.Trim() + " \n", 
                        "License Information", MessageBoxButton.OK, MessageBoxImage.Information);

                    HKCUreg.Close();
                }
                else
                {
                    MessageBox.Show("License information NOT found. Please contact customer service for help.", "License Not found", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "btnShow_Click", Application.Current.Properties["LoggedUser"].ToString());
            }
        }

        /// <summary>
        /// Drops typed text whose first character is not a digit. Only e.Text[0] is checked, so a
        /// multi-character composition that starts with a digit gets through.
        /// </summary>
        private void txtPhone1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        private void txtPhone2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        /// <summary>
        /// Returns true for an empty or blank address, because emptiness is already reported as a
        /// missing field by isFormDataReady.
        /// </summary>
        private bool isEmailvalid(string EmailAddr)
        {
            if (EmailAddr.Trim().Length == 0)
            {
                return true;
            }

            string EmailRegex = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
            return Regex.IsMatch(EmailAddr, EmailRegex, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Collects every problem into one message and shows it once. It returns true only when
        /// nothing was collected, and false on any exception.
        /// </summary>
        private bool isFormDataReady()
        {
            bool retvalue = false;
            string ErrMsg = "";
            try
            {
                
                if (txtBusName.Text.Trim().Length == 0)
                {
                    ErrMsg += "Business Name \n";
                }
                if (txtAddr.Text.Trim().Length == 0)
                {
                    ErrMsg += "Address \n";
                }
                if (txtCity.Text.Trim().Length == 0)
                {
                    ErrMsg += "City \n";
                }
                if (txtState.Text.Trim().Length == 0)
                {
                    ErrMsg += "State \n";
                }
                // The second phone number is the only form field left optional.
                if (txtEmail.Text.Trim().Length == 0)
                {
                    ErrMsg += "Email address \n";
                }
                if (txtPhone1.Text.Trim().Length == 0)
                {
                    ErrMsg += "Phone number \n";
                }
                
                if (txtFName.Text.Trim().Length == 0)
                {
                    ErrMsg += "Contact First Name \n";
                }
                if (txtLName.Text.Trim().Length == 0)
                {
                    ErrMsg += "Last Name \n";
                }

                // The heading is added only when fields are missing, before the email check
                // appends its line, so that line stays below the list.
                if (ErrMsg.Length > 0)
                {
                    ErrMsg = "Please fill out mandatory information in below fields: \n" + ErrMsg;
                }

                if (isEmailvalid(txtEmail.Text.Trim()) == false)
                {
                    ErrMsg += "\n Please enter a valid email address. \n";
                }

                if (ErrMsg.Length == 0)
                {
                    retvalue = true;
                }
                else
                {
                    MessageBox.Show(ErrMsg, "Incomplete information", MessageBoxButton.OK, MessageBoxImage.Warning);
                }


            }
            catch (Exception EX)
            {
                objDB.LogError(EX, "Registration", "isFormDataReady", Application.Current.Properties["LoggedUser"].ToString());
            }

            return retvalue;
        }

        /// <summary>
        /// Treats a single successful ping as proof of internet access. Any other status, or an
        /// exception from Send, gives false, and the exception is logged.
        /// </summary>
        private bool IsConnectedToInternet()
        {
            bool result = false;
            try
            {
                Ping myPing = new Ping();
                String host = "google.com";
                // Sends a 32-byte zero-filled payload and waits up to 10000 ms, so an unreachable
                // host can hold up the calling handler for about ten seconds.
                byte[] buffer = new byte[32];
                int timeout = 10000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                result = (reply.Status == IPStatus.Success);
            }
            catch (Exception e)
            {
                objDB.LogError(e, "Registration", "IsConnectedToInternet", Application.Current.Properties["LoggedUser"].ToString());
            }
            return result;
        }

    }
}
