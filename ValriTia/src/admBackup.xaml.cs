/*
 * Lets an administrator choose where database backups go, write a backup there and see the history
 * of past backups. The chosen folder is kept in the Mst_AppSett table under the DBBACKUPPATH
 * setting. A backup reads that stored value, not the label on screen, so a folder must be picked
 * once before the first backup. Each backup creates the folder if needed, has the data layer write
 * the file, records an audit entry and reloads the grid from the BACKUP audit trail. All database
 * work goes through one DBSQL object, built in the constructor from application-wide properties.
 */
using System;
using System.IO;
using System.Windows;
using ValneFen.DAL.Data;
using MessageBox = System.Windows.MessageBox;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for admBackup.xaml
    /// </summary>
    public partial class admBackup : Window
    {
        /// <summary>
        /// The one data-access object for the window, shared by every handler, including the error
        /// logging in their catch blocks.
        /// </summary>
        DBSQL objDB;
        /// <summary>
        /// Name of the signed-in user, stamped on audit and error log entries.
        /// </summary>
        string LogonUser = "";
        public admBackup()
        {
            InitializeComponent();
            // The three application properties must be set before this window opens. A missing key
            // makes ToString throw here, and because there is no try block the window is not
            // created.
            string sqlFPath = System.Windows.Application.Current.Properties["SqlitePath"].ToString();
            string DbConnString = System.Windows.Application.Current.Properties["DbConnStr"].ToString();
            LogonUser = System.Windows.Application.Current.Properties["LoggedUser"].ToString();
            this.objDB = new DBSQL(DbConnString, sqlFPath);
        }

        private void btnFolder_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

                // Only an OK result with a non-blank path is accepted. Cancelling leads to the
                // message below, and nothing is stored.
                if(dlg.ShowDialog().ToString() == "OK" && !string.IsNullOrWhiteSpace(dlg.SelectedPath))
                {
                    string path = dlg.SelectedPath.Trim();
                    //Store destination folder in app table first time and update for subsequent times!!
                    this.lblInfo.Text = path.Trim();
                    this.btnBackup.IsEnabled = true;

                    // Works as insert-or-update: when no DBBACKUPPATH value exists yet the setting
                    // is added, otherwise the existing row is overwritten, so a later pick
                    // replaces the earlier folder.
                    if (objDB.getValue("SELECT CurrVal from Mst_AppSett where  upper(SettName) = 'DBBACKUPPATH';", "AdmBackup.Window_Loaded").Length == 0)
                    {

                        objDB.addUserAppSetting("DbBackupPath", path.Trim());
                    }
                    else
                    {
                       // The path is built straight into the SQL text, so single quotes are
                       // doubled to keep the literal intact, e.g. C:\Team's Backups becomes
                       // C:\Team''s Backups.
                       objDB.UpdateAppSetting("update mst_appSett set CurrVal='" + path.Trim().Replace("'", "''") + "' where upper(SettName)='DBBACKUPPATH';");
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Please select destination folder for backup.","Select Folder",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

            }
            catch (Exception ex)
            {
                // Errors here are shown in the label, whereas the other handlers write them to the
                // error log.
                this.lblInfo.Text = "Application Error " + ex.Message;
            }


        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                  //First look for stored backup folder....this will allow storing at special folders e.g. ones that sync with cloud!
                string dbfilpath = this.objDB.getValue("SELECT CurrVal from Mst_AppSett where  upper(SettName) = 'DBBACKUPPATH';", "AdmBackup.Window_Loaded");
                // An empty setting means no folder has been stored yet, so the backup stops before
                // touching the disk.
                if (dbfilpath.Length == 0)
                {
                    System.Windows.MessageBox.Show("Please select folder location for saving backups.", "Backup location?",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                string BkupFileName= "";
                string BkupType = "";
                string Note = "";

                // The name joins the zero-padded day, month, year and hour with no separators, so
                // two backups taken within the same hour get the same file name.
                BkupFileName = "PelmenexDb" + DateTime.Now.ToString("ddMMyyyyHH") + ".bak";

                // The type code passed to CreateDBbackup and the note in the audit text are both
                // fixed at a full backup.
                BkupType ="T";
                Note = "Full";

                // The stored folder may have been removed since it was picked, so it is recreated;
                // CreateDirectory also builds any missing parent folders.
                if (!Directory.Exists(dbfilpath))
                {

                    Directory.CreateDirectory(dbfilpath);
                }
                // The file path is the folder, a backslash and the name; e.g. a folder D:\Bk gives
                // D:\Bk\ followed by the file name.
                string bkpath = dbfilpath + @"\" + BkupFileName;
                //perform backup
                if (Directory.Exists(dbfilpath))
                {
                    // The audit entry is written only after CreateDBbackup reports success. A
                    // backup that fails therefore leaves no history row, goes to the error log
                    // and is shown.
                    if (this.objDB.CreateDBbackup(bkpath, BkupType))
                    {
                        //record to audit log....include the local folder in the description
                        this.objDB.LogAuditTrail("Backup", BkupFileName + " - "+ Note + " backup created and copied to " + dbfilpath, LogonUser);

                        //Show result message
                        System.Windows.MessageBox.Show("Data backup is successful. Please check below file for details:\n\n" + bkpath, "Backup Successful",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        // Reloading after the audit write makes the new backup show up in the
                        // history grid and in its count.
                        this.refreshGrid();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Data backup was not successful. Please check the folder location for saving backups.", "Backup Failed",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            catch (Exception ex)
            {
                this.objDB.LogError(ex, "admBackup", "btnBackup_Click", LogonUser);
            }

        }

        private void Window_Loaded(object sender, EventArgs e)
        {
            try
            {
                string sql = "SELECT CurrVal from Mst_AppSett where  upper(SettName) = 'DBBACKUPPATH';";
                // Shows the stored folder, if there is one, when the window opens; otherwise the
                // label stays blank.
                string dbfilpath = this.objDB.getValue(sql, "AdmBackup.Window_Loaded");
                if (dbfilpath.Length > 0)
                {
                    this.lblInfo.Text = dbfilpath;
                }

                this.refreshGrid();


            }
            catch (Exception ex)
            {
                this.objDB.LogError(ex, "admBackup", "Window_loaded", LogonUser);
            }
        }

        private void refreshGrid()
        {
            try
            {
                System.Data.DataTable dTable = objDB.getAuditTrail("BACKUP");
                // When there are rows, the grid binds to the table's default view and the heading
                // shows the count, e.g. "Backups History (3)". When there are none, the heading
                // drops the count.
                if(dTable.Rows.Count > 0)
                {
                    this.grdList.ItemsSource = dTable.DefaultView;
                    txtCount.Text = "Backups History (" + dTable.Rows.Count.ToString() + ")";
                }
                else
                {
                    this.grdList.ItemsSource = "";
                    txtCount.Text = "Backups History";
                }
            }
            catch (Exception ex)
            {
                this.objDB.LogError(ex, "admBackup", "refreshGrid", LogonUser);
            }
        }

        /// <summary>
        /// Copies every file and subfolder of source into target recursively. Files with the same
        /// name are overwritten, and CreateDirectory does nothing when the target already exists.
        /// </summary>
        private void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            try
            {
                Directory.CreateDirectory(target.FullName);

                // Copy each file into the new directory.
                foreach (FileInfo fi in source.GetFiles())
                {
                    fi.CopyTo(System.IO.Path.Combine(target.FullName, fi.Name), true);
                }

                // Copy each subdirectory using recursion.
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    DirectoryInfo nextTargetSubDir =
                        target.CreateSubdirectory(diSourceSubDir.Name);
                    CopyAll(diSourceSubDir, nextTargetSubDir);
                }
            }
            catch (Exception ex)
            {
                // An error stops copying at the level where it happened. Because each recursive
                // call catches its own errors, the levels above go on with their next subfolder.
                this.objDB.LogError(ex, "admBackup", "CopyAll", LogonUser);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
