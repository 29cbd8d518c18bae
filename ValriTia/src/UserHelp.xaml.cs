/*
 * Opens online help or support pages in the default browser when a ping succeeds. Otherwise it
 * falls back to a local Help.html in the SqlitePath folder, shown in the window's frame, which
 * also gets that page on load. Handler exceptions go to DBSQL.LogError with the logged-on user, so
 * the constructor must have built objDB first.
 */
using ValneFen.DAL.Data;
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for UserHelp.xaml
    /// </summary>
    public partial class UserHelp : Window
    {
        DBSQL objDB;
        /// <summary>
        /// Field initializers run before the constructor, so LoggedUser must already be in the
        /// application properties or creating the window throws.
        /// </summary>
        string LogonUser = Application.Current.Properties["LoggedUser"].ToString();

        public UserHelp()
        {
            InitializeComponent();
            string sqlitepath = Application.Current.Properties["SqlitePath"].ToString();
            string dbconnstr = Application.Current.Properties["DbConnStr"].ToString();
            objDB = new DBSQL(dbconnstr, sqlitepath);
        }

        /// <summary>
        /// Returns true only if one 32-byte echo gets a Success reply within 10 seconds, and any
        /// exception yields false. The send is synchronous, so the UI thread waits for it.
        /// </summary>
        public bool IsConnectedToInternet()
        {
            bool result = false;
            try
            {
                using (Ping p = new Ping())
                {
                    String host = "google.com";
                    byte[] buffer = new byte[32];
                    int timeout = 10000;
                    PingOptions pingOptions = new PingOptions();
                    PingReply reply = p.Send(host, timeout, buffer, pingOptions);
                    result = (reply.Status == IPStatus.Success);
                }
            }
            catch (Exception) { }
            return result;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string url = Properties.Settings.Default.SuppUrl + "/Home/medichelp";
                // UseShellExecute hands the URL to the shell, so the default browser opens it.
                ProcessStartInfo pi = new ProcessStartInfo()
                {
                    FileName = url,
                    UseShellExecute = true
                };

                if (IsConnectedToInternet())
                {
                    Process.Start(pi);
                }
                else
                {
                    // Offline, the local page is reloaded into the frame before the warning is
                    // shown.
                    string url1 = Application.Current.Properties["SqlitePath"].ToString()+"\\Help.html";
                    myUrlFrame.Source = new Uri(url1, UriKind.Absolute);
                    MessageBox.Show("Your system does not seem to be connected to internet.", "No Connection", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "Help", "btnHelp_Click", LogonUser);
            }
        }

        private void btnSupp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string url = Properties.Settings.Default.SuppUrl + "/support";
                ProcessStartInfo pi = new ProcessStartInfo()
                {
                    FileName = url,
                    UseShellExecute = true
                };

                // Unlike help, support has no local fallback.
                if (IsConnectedToInternet())
                {
                    Process.Start(pi);
                }
                else
                {
                    MessageBox.Show("Your system does not seem to be connected to internet.", "No Connection", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "Help", "btnSupp_Click", LogonUser);
            }
        }

        /// <summary>
        /// This builds an absolute URI, so SqlitePath must be a full path; a relative one throws
        /// and is only logged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string url1 = Application.Current.Properties["SqlitePath"].ToString() + "\\Help.html";
                myUrlFrame.Source = new Uri(url1, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                objDB.LogError(ex, "Help", "Window_Loaded", LogonUser);
            }
        }
    }
}
