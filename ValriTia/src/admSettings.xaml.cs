/*
 * Loads the shop's stored application settings into the window's fields when it opens, and writes
 * edited values back when Update is pressed. The DBSQL object built in the constructor from
 * application-wide properties serves every database call. Window_Loaded keeps the settings rows in
 * tblAppSettings, and btnUpdate_Click compares each field with that snapshot, so it saves only
 * values that changed or have no row yet, then reloads it. Choosing an invoice format looks up
 * that format's sample image for the preview, whether the user picks it or Window_Loaded selects
 * the stored one. The logo button saves a chosen file path at once, apart from Update, and the
 * rewards check box only shows or hides the reward fields.
 */
using ValneFen.DAL.Data;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admSettings.xaml
    /// </summary>
    public partial class admSettings : Window
    {
        /// <summary>
        /// tblAppSettings holds the SettName/CurrVal rows read in Window_Loaded and reloaded after
        /// each Update, so a second Update compares against the values stored by the first;
        /// LogonUser goes to the error log.
        /// </summary>
        DBSQL objDB; DataTable tblAppSettings; DataTable tblInvFormats; string LogonUser = "";

        public admSettings()
        {
            // InitializeComponent runs first so that lblMsg exists for the catch below.
            InitializeComponent();
            try
            {
                // Application.Current.Properties returns null for a missing key, so ToString
                // throws, objDB stays unassigned and only the message reaches lblMsg.
                string dbaccess = Application.Current.Properties["SqlitePath"].ToString();
                string connectionString = Application.Current.Properties["DbConnStr"].ToString();
                LogonUser = Application.Current.Properties["LoggedUser"].ToString();
                // This one instance is used by every handler in the window.
                objDB = new DBSQL(connectionString, dbaccess);
            }
            catch (Exception ex)
            {
                lblMsg.Content = ex.Message;
            }

        }

        /// <summary>
        /// Fills the form from stored settings, falls back to defaults for reward percent, currency
        /// and logo, then loads the invoice formats and selects the saved one. The reward box
        /// always starts checked with its fields visible, even when the stored percent is 0.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Tbr1.Visibility = Visibility.Visible;
                Tbr2.Visibility = Visibility.Visible;
                txtReward.Visibility = Visibility.Visible;
                // Setting IsChecked raises chkRewards_Checked when it changes from unchecked; the
                // lines above make the fields visible either way.
                chkRewards.IsChecked = true;
                tblAppSettings = objDB.getAppUserSettings();
                if (tblAppSettings.Rows.Count > 0) // Means we have saved Application settings in the database
                {
                    lblMsg.Content = "Please see the saved application settings below.";
                    // Select takes a DataColumn filter expression; if a name has several rows only
                    // the first is used, and an absent name leaves the field as the XAML defines
                    // it.
                    DataRow[] foundLet = tblAppSettings.Select("SettName='INVLETTER'");
                    if (foundLet.Length != 0)
                    {
                        txtInvLetter.Text = foundLet[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundSer = tblAppSettings.Select("SettName='INVSERIES'");
                    if (foundSer.Length != 0)
                    {
                        txtInvNum.Text = foundSer[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundRegNo = tblAppSettings.Select("SettName='REGISTRATIONNO'");
                    if (foundRegNo.Length != 0)
                    {
                        txtRegist.Text = foundRegNo[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundDLNo = tblAppSettings.Select("SettName='DLNO'");
                    if (foundDLNo.Length != 0)
                    {
                        txtDL.Text = foundDLNo[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundBName = tblAppSettings.Select("SettName='BUSNAME'");
                    if (foundBName.Length != 0)
                    {
                        txtBusName.Text = foundBName[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundBAdr = tblAppSettings.Select("SettName='BUSADDR'");
                    if (foundBAdr.Length != 0)
                    {
                        txtBusAddr.Text = foundBAdr[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundBPhone = tblAppSettings.Select("SettName='BUSPHONE'");
                    if (foundBPhone.Length != 0)
                    {
                        txtBusPhone.Text = foundBPhone[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundBMobile = tblAppSettings.Select("SettName='BUSMOBILE'");
                    if (foundBMobile.Length != 0)
                    {
                        txtBusMobile.Text = foundBMobile[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundGstn = tblAppSettings.Select("SettName='GSTN'");
                    if (foundGstn.Length != 0)
                    {
                        txtGSTN.Text = foundGstn[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundRwd = tblAppSettings.Select("SettName='REWARDPCT'");
                    if (foundRwd.Length != 0)
                    {
                        txtReward.Text = foundRwd[0]["CurrVal"].ToString().Trim();
                    }
                    else
                    {
                        // With no stored reward percent the box shows 1, which btnUpdate_Click
                        // then saves as a new value if the box stays checked.
                        txtReward.Text = "1";
                    }
                    DataRow[] foundCurr = tblAppSettings.Select("SettName='BILLCURR'");
                    if (foundCurr.Length != 0)
                    {
                        txtCurr.Text = foundCurr[0]["CurrVal"].ToString().Trim();
                    }
                    else
                    {
                        // Default currency text, which Update saves because no BILLCURR row exists
                        // to compare with.
                        txtCurr.Text = "Rupees";
                    }
                    DataRow[] foundInvLevel = tblAppSettings.Select("SettName='REORDERNUM'");
                    if (foundInvLevel.Length != 0)
                    {
                        txtInventLevel.Text = foundInvLevel[0]["CurrVal"].ToString().Trim();
                    }
                    DataRow[] foundLogo = tblAppSettings.Select("SettName='LOGOPATH'");
                    if (foundLogo.Length != 0)
                    {
                        // An empty stored path falls through to the built-in icon. A stored path
                        // that is not absolute makes new Uri throw, and the outer catch then skips
                        // the format loading below.
                        if (foundLogo[0]["CurrVal"].ToString().Trim().Length > 0)
                        {
                            Uri fileUri = new Uri(foundLogo[0]["CurrVal"].ToString().Trim());
                            // LocalPath turns the file URI back into a file-system path, so a
                            // moved or deleted logo file falls back to the packaged icon.
                            if (System.IO.File.Exists(fileUri.LocalPath))
                            {
                                imgLogo.Source = new BitmapImage(fileUri);
                            }
                            else // default logo
                            {
                                // Pack URI into the application's own resources, used whenever the
                                // stored logo cannot be shown.
                                imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/ValneFen;component/Resources/Applogo.ico"));
                            }
                        }
                        else // default logo
                        {
                            imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/ValneFen;component/Resources/Applogo.ico"));
                        }

                    }
                    else // default logo
                    {
                        imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/ValneFen;component/Resources/AppLogo.ico"));
                    }

                    //---Now reload formats
                    DataTable dt = objDB.getAppInvFormatSettings();
                    if (dt.Rows.Count > 0) ///if we have atleast one row in the database
                    {
                        // Binding the DataView makes SelectedValue the ReportName column while the
                        // list shows ReportDesc; this must happen before SelectedValue is set
                        // below, or there is nothing for it to match.
                        cmbInvoiceFormat.ItemsSource = dt.DefaultView;
                        cmbInvoiceFormat.SelectedValuePath = "ReportName";
                        cmbInvoiceFormat.DisplayMemberPath = "ReportDesc";
                    }
                    DataRow[] foundType = tblAppSettings.Select("SettName='INVPAPERTYPE'");
                    if (foundType.Length != 0)
                    {
                        // Setting SelectedValue raises SelectionChanged, which loads that format's
                        // sample image. The stored value is upper-cased first, and string matching
                        // is case-sensitive, so it selects only a ReportName that is itself upper
                        // case; on no match nothing is selected.
                        cmbInvoiceFormat.SelectedValue = foundType[0]["CurrVal"].ToString().Trim().ToUpper();
                        cmbInvoiceFormat.Items.Refresh();
                    }

                }
                else // Means this is a new install
                {
                    // On a new install the format list is still loaded so the user can pick one
                    // before the first save.
                    DataTable dt = objDB.getAppInvFormatSettings();
                    if (dt.Rows.Count > 0) ///if we have atleast one row in the database
                    {
                        cmbInvoiceFormat.ItemsSource = dt.DefaultView;
                        cmbInvoiceFormat.SelectedValuePath = "ReportName";
                        cmbInvoiceFormat.DisplayMemberPath = "ReportDesc";
                    }

                    // tblAppSettings has no rows in this branch, so this lookup finds nothing and
                    // the combo box starts with no selection.
                    DataRow[] foundType = tblAppSettings.Select("SettName='INVPAPERTYPE'");
                    if (foundType.Length != 0)
                    {
                        cmbInvoiceFormat.SelectedValue = foundType[0]["CurrVal"].ToString().Trim().ToUpper();
                        cmbInvoiceFormat.Items.Refresh();
                    }

                    // The message box blocks until dismissed; lblMsg keeps the reminder
                    // afterwards.
                    MessageBox.Show("Please save settings before using this application.", "Application Settings");
                    lblMsg.Content = "Application settings have not been saved yet. Please update settings before using the application.";
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Application Error " + ex.Message;
                // Load errors are both shown and written through LogError with the window name,
                // method name and current user; the other handlers only show them. objDB is null
                // when the constructor failed, and then the error is only shown.
                objDB?.LogError(ex, "admSettings", "Window_loaded", LogonUser);
            }
        }

        /// <summary>
        /// Runs for every selection change, including the one made by Window_Loaded, and shows the
        /// chosen ReportName's sample image in imgInvoice. When no row comes back or its image is
        /// null, the previous preview stays as it was.
        /// </summary>
        private void cmbInvoiceFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string fmtname = cmbInvoiceFormat.SelectedValue.ToString();
                DataTable img = objDB.getImageOfSalesInvSample(fmtname.Trim());
                if (img.Rows.Count > 0)
                {
                    if (img.Rows[0][0] != DBNull.Value) // We have an image
                    {
                        // The first column of the first row holds the raw image bytes.
                        byte[] data = (byte[])img.Rows[0][0];
                        var ms = new MemoryStream();
                        ms.Write(data, 0, data.Length);
                        // Write leaves the position at the end; rewinding lets Image.FromStream
                        // read from the start.
                        ms.Position = 0;
                        // System.Drawing decodes the stored bytes in whatever format they use, and
                        // the result is then re-encoded as BMP into a second stream, which is what
                        // BitmapImage reads.
                        var sampleImage = System.Drawing.Image.FromStream(ms);

                        BitmapImage bmp = new BitmapImage();
                        bmp.BeginInit();
                        MemoryStream memstream = new MemoryStream();
                        sampleImage.Save(memstream, ImageFormat.Bmp);
                        sampleImage.Dispose();
                        ms.Dispose();
                        // Save also leaves this stream at its end, so it is rewound before EndInit
                        // decodes it.
                        memstream.Seek(0, SeekOrigin.Begin);
                        bmp.StreamSource = memstream;
                        bmp.EndInit();
                        imgInvoice.Source = bmp;
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Application Error " + ex.Message;
            }
        }

        /// <summary>
        /// Saves the chosen image path as the LogoPath setting at once, without waiting for Update,
        /// and shows the image only if the save reports success. The dialog result is not checked;
        /// a cancelled dialog leaves FileName empty, which leads to the prompt below.
        /// </summary>
        private void btnLogo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDlg = new OpenFileDialog();
                openFileDlg.Filter = "Image files (*.bmp, *.jpg, *.png)|*.bmp;*.jpg;*.png|All files (*.*)|*.*";
                openFileDlg.ShowDialog(this);
                string fileStat = openFileDlg.FileName;
                if (fileStat.Length > 0 && fileStat != null)
                {
                    // Only the path is stored, not the image, so the logo shown at the next load
                    // depends on the file still being there, as the File.Exists check in
                    // Window_Loaded reflects.
                    if (objDB.addUserAppSetting("LogoPath", fileStat))
                    {
                        MessageBox.Show("Logo has been Updated", "Logo", MessageBoxButton.OK, MessageBoxImage.Information);
                        // The dialog returns an absolute path, so it converts directly to a file
                        // URI.
                        Uri fileUri = new Uri(fileStat.Trim());
                        imgLogo.Source = new BitmapImage(fileUri);
                    }
                }
                else
                {
                    MessageBox.Show("Please select file for logo", "Select logo", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                lblMsg.Content = "Application Error " + ex.Message;
            }
        }

        /// <summary>
        /// Writes form values through addUserAppSetting and adds one line to sMsg per successful
        /// save. With stored settings, each non-empty text field is compared after trimming with
        /// its row in tblAppSettings and saved only if it differs or has no row; with none, every
        /// non-empty field is saved. Blank text boxes are skipped, so they leave stored values as
        /// they are.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sMsg = "";
                if (tblAppSettings.Rows.Count > 0) // Means we have a saved database
                {
                    // Example: INVLETTER stored as "A" and the box holding " A " trim to the same
                    // text, so nothing is written and no line is added.
                    if (txtInvLetter.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='INVLETTER'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtInvLetter.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                // addUserAppSetting reports success as a bool; a false result is
                                // silent except that this line is missing from the final message.
                                if (objDB.addUserAppSetting("invLetter", txtInvLetter.Text.Trim()))
                                {
                                    sMsg += "Invoice Letter \n";
                                }

                            }

                        }
                        else
                        {
                            // No INVLETTER row yet, so any non-empty value counts as new.
                            if (objDB.addUserAppSetting("invLetter", txtInvLetter.Text.Trim()))
                            {
                                sMsg += "Invoice Letter \n";
                            }

                        }
                    }
                    if (txtInvNum.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='INVSERIES'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtInvNum.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("invSeries", txtInvNum.Text.Trim()))
                                {
                                    sMsg += "Invoice Series \n";
                                }

                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("invSeries", txtInvNum.Text.Trim()))
                            {
                                sMsg += "Invoice Series \n";
                            }

                        }
                    }

                    // Same compare-then-save pattern as above, keyed on BILLCURR; the default
                    // "Rupees" from Window_Loaded lands here as new when no row existed.
                    if (txtCurr.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='BILLCURR'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtCurr.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("BILLCURR", txtCurr.Text.Trim()))
                                {
                                    sMsg += "Billing Currency \n";
                                }

                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("BILLCURR", txtCurr.Text.Trim()))
                            {
                                sMsg += "Billing Currency \n";
                            }

                        }
                    }
                    if (txtRegist.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='REGISTRATIONNO'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtRegist.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("RegistrationNo", txtRegist.Text.Trim()))
                                {
                                    sMsg += "Registration Number \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("RegistrationNo", txtRegist.Text.Trim()))
                            {
                                sMsg += "Registration Number \n";
                            }

                        }
                    }
                    if (txtBusName.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='BUSNAME'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtBusName.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("BusName", txtBusName.Text.Trim()))
                                {
                                    sMsg += "Business Name \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("BusName", txtBusName.Text.Trim()))
                            {
                                sMsg += "Business Name \n";
                            }

                        }
                    }
                    if (txtBusAddr.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='BUSADDR'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtBusAddr.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("BusAddr", txtBusAddr.Text.Trim()))
                                {
                                    sMsg += "Business Address \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("BusAddr", txtBusAddr.Text.Trim()))
                            {
                                sMsg += "Business Address \n";
                            }

                        }
                    }
                    if (txtDL.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='DLNO'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtDL.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("DLNo", txtDL.Text.Trim()))
                                {
                                    sMsg += "DL Number \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("DLNo", txtDL.Text.Trim()))
                            {
                                sMsg += "DL Number \n";
                            }
                        }
                    }
                    if (txtGSTN.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='GSTN'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtGSTN.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("GSTN", txtGSTN.Text.Trim()))
                                {
                                    sMsg += "GST Number \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("GSTN", txtGSTN.Text.Trim()))
                            {
                                sMsg += "GST Number \n";
                            }

                        }
                    }
                    // The reorder level is handled as text; no numeric check is made here, so any
                    // non-empty string is saved.
                    if (txtInventLevel.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='REORDERNUM'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtInventLevel.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("REORDERNUM", txtInventLevel.Text.Trim()))
                                {
                                    sMsg += "Master Re-order Level \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("REORDERNUM", txtInventLevel.Text.Trim()))
                            {
                                sMsg += "Master Re-order Level \n";
                            }
                        }
                    }
                    if (txtBusPhone.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='BUSPHONE'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtBusPhone.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("BusPhone", txtBusPhone.Text.Trim()))
                                {
                                    sMsg += "Business Phone Number \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("BusPhone", txtBusPhone.Text.Trim()))
                            {
                                sMsg += "Business Phone Number \n";
                            }

                        }
                    }
                    if (txtBusMobile.Text.Trim().Length > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='BUSMOBILE'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (txtBusMobile.Text.Trim() != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("BusMobile", txtBusMobile.Text.Trim()))
                                {
                                    sMsg += "Business Mobile Number \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("BusMobile", txtBusMobile.Text.Trim()))
                            {
                                sMsg += "Business Mobile Number \n";
                            }

                        }
                    }
                    // Items.Count only tells whether formats were loaded. If none is selected,
                    // SelectedValue is null, ToString throws and the catch shows the error; saves
                    // already made above stay, and the reward percent below is not reached.
                    if (cmbInvoiceFormat.Items.Count > 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        string reportname = cmbInvoiceFormat.SelectedValue.ToString().Trim();
                        DataRow[] foundRecord = tblAppSettings.Select("SettName='INVPAPERTYPE'");
                        if (foundRecord.Length != 0)
                        {
                            string cTVal = foundRecord[0]["CurrVal"].ToString().Trim();
                            if (reportname != cTVal) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("INVPAPERTYPE", reportname))
                                {
                                    sMsg += "Invoice Paper Format \n";
                                }
                            }
                        }
                        else
                        {
                            if (objDB.addUserAppSetting("INVPAPERTYPE", reportname))
                            {
                                sMsg += "Invoice Paper Format \n";
                            }

                        }
                    }

                    // The reward percent depends on the check box as well as the text.
                    DataRow[] foundWrd = tblAppSettings.Select("SettName='REWARDPCT'");
                    if (foundWrd.Length != 0)
                    {
                        //In the datatable tblAppSettings I have the current row values to compare here
                        string cTVal = foundWrd[0]["CurrVal"].ToString().Trim();

                        // An unchecked box writes 0 on every Update, even when 0 is already
                        // stored, so Reward Percent is listed in the message each time.
                        if (chkRewards.IsChecked == false)
                        {
                            if (objDB.addUserAppSetting("REWARDPCT", "0"))
                            {
                                sMsg += "Reward Percent \n";
                            }
                        }
                        else
                        {
                            // Unlike the text fields above, this branch has no empty check, so an
                            // empty box that differs from the stored value is saved as well.
                            if (cTVal != txtReward.Text.Trim()) //Value has changed do an update
                            {
                                if (objDB.addUserAppSetting("REWARDPCT", txtReward.Text.Trim()))
                                {
                                    sMsg += "Reward Percent \n";
                                }
                            }

                        }


                    }
                    else
                    {
                        // With no stored row and the box unchecked, nothing is saved, REWARDPCT
                        // stays absent, and Window_Loaded shows its default of 1 next time.
                        if (chkRewards.IsChecked == true && txtReward.Text.Trim().Length > 0)
                        {
                            if (objDB.addUserAppSetting("REWARDPCT", txtReward.Text.Trim()))
                            {
                                sMsg += "Reward Percent \n";
                            }
                        }

                    }


                }

                else // This is a new install
                {
                    //---first run complete with all options to save
                    if (txtInvLetter.Text.Trim().Length > 0 && objDB.addUserAppSetting("invLetter", txtInvLetter.Text.Trim()))
                    {
                        sMsg += "Invoice Letter \n";
                    }
                    // The && short-circuits, so addUserAppSetting runs only for non-empty fields;
                    // nothing is compared because there are no stored rows.
                    if (txtCurr.Text.Trim().Length > 0 && objDB.addUserAppSetting("BILLCURR", txtCurr.Text.Trim()))
                    {
                        sMsg += "Billing Currency \n";
                    }
                    if (txtInvNum.Text.Trim().Length > 0 && objDB.addUserAppSetting("invSeries", txtInvNum.Text.Trim()))
                    {
                        sMsg += "Invoice Series \n";
                    }
                    if (txtRegist.Text.Trim().Length > 0 && objDB.addUserAppSetting("RegistrationNo", txtRegist.Text.Trim()))
                    {
                        sMsg += "Registration Number \n";
                    }
                    if (txtBusName.Text.Trim().Length > 0 && objDB.addUserAppSetting("BusName", txtBusName.Text.Trim()))
                    {
                        sMsg += "Business Name \n";
                    }
                    if (txtBusAddr.Text.Trim().Length > 0 && objDB.addUserAppSetting("BusAddr", txtBusAddr.Text.Trim()))
                    {
                        sMsg += "Business Address \n";
                    }
                    if (txtDL.Text.Trim().Length > 0 && objDB.addUserAppSetting("DLNo", txtDL.Text.Trim()))
                    {
                        sMsg += "DL Number \n";
                    }
                    if (txtGSTN.Text.Trim().Length > 0 && objDB.addUserAppSetting("GSTN", txtGSTN.Text.Trim()))
                    {
                        sMsg += "GST Number \n";
                    }
                    if (txtInventLevel.Text.Trim().Length > 0 && objDB.addUserAppSetting("REORDERNUM", txtInventLevel.Text.Trim()))
                    {
                        sMsg += "Master Re-order Level \n";
                    }
                    if (txtBusPhone.Text.Trim().Length > 0 && objDB.addUserAppSetting("BUSPHONE", txtBusPhone.Text.Trim()))
                    {
                        sMsg += "Business Phone Number \n";
                    }
                    if (txtBusMobile.Text.Trim().Length > 0 && objDB.addUserAppSetting("BUSMOBILE", txtBusMobile.Text.Trim()))
                    {
                        sMsg += "Business Mobile Number \n";
                    }

                    // No format is preselected on a new install, so the user must pick one;
                    // otherwise SelectedValue is null and ToString throws into the catch after the
                    // fields above are saved.
                    if (cmbInvoiceFormat.Items.Count > 0 && objDB.addUserAppSetting("INVPAPERTYPE", cmbInvoiceFormat.SelectedValue.ToString().Trim()))
                    {
                        sMsg += "Invoice Paper Format \n";
                    }
                    // Rewards are saved only when the box is checked; with it unchecked no
                    // REWARDPCT row is created.
                    if (chkRewards.IsChecked == true && txtReward.Text.Trim().Length > 0)
                    {
                        if (objDB.addUserAppSetting("REWARDPCT", txtReward.Text.Trim()))
                        {
                            sMsg += "Reward Percent \n";
                        }
                    }


                }
                // When nothing was saved no message appears. tblAppSettings is reloaded, so a later
                // click compares with the values saved now.
                tblAppSettings = objDB.getAppUserSettings();
                if (sMsg.Length > 0)
                {
                    MessageBox.Show("Following changes have been saved:\n" + sMsg, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // A failure stops the remaining saves; those made before it stay written and the
                // success list is not shown.
                lblMsg.Content = "Application Error " + ex.Message;
            }
        }

        /// <summary>
        /// Shows the reward labels and box when the box is ticked, including when Window_Loaded
        /// ticks it.
        /// </summary>
        private void chkRewards_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkRewards.IsChecked == true)
                {
                    Tbr1.Visibility = Visibility.Visible;
                    Tbr2.Visibility = Visibility.Visible;
                    txtReward.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            { lblMsg.Content = "Application Error " + ex.Message; }
        }

        /// <summary>
        /// Collapsed removes the reward fields from the layout but keeps the text in txtReward;
        /// btnUpdate_Click goes by IsChecked, not by visibility.
        /// </summary>
        private void chkRewards_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkRewards.IsChecked == false)
                {
                    Tbr1.Visibility = Visibility.Collapsed;
                    Tbr2.Visibility = Visibility.Collapsed;
                    txtReward.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            { lblMsg.Content = "Application Error " + ex.Message; }
        }
    }
}
