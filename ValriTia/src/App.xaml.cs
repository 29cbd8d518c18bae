/*
 * Prepares the data folder before the login window opens and publishes the paths that the windows
 * read from Application.Current.Properties. When the shared ProgramData folder is absent, it is
 * created and opened to local users. It is then filled with any files from the build output
 * AppData folder that it lacks. If the database still is not there, the build output folder is
 * used instead.
 */
using ValneFen.DAL.Data; 
using System;
using System.IO;
using System.Windows;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        DBSQL objDB;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // --- Data directory setup ---
            // Data lives in a local ProgramData folder. Files missing there are copied from the
            // AppData folder of the build output; if the local database is not available,
            // the build output AppData folder is used directly.
            string localAppData  = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Lanvanix Systems", "ValneFen", "AppData");
            string buildAppData = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AppData");

            string resolved;
            try
            {
                if (!Directory.Exists(localAppData))
                {
                    Directory.CreateDirectory(localAppData);
                    // Grant write permission to BUILTIN\Users (SID: S-1-5-32-545) recursively.
                    // This must run BEFORE copying the stub so both new and existing files are writable.
                    try {
                        var psi = new System.Diagnostics.ProcessStartInfo {
                            FileName = "icacls.exe",
                            Arguments = "\"" + localAppData + "\" /grant \"*S-1-5-32-545:(OI)(CI)M\" /T /Q",
                            CreateNoWindow = true, UseShellExecute = false
                        };
                        // Waits at most three seconds; if icacls runs longer, startup continues
                        // while it runs, and any failure to start it is ignored.
                        using (var p = System.Diagnostics.Process.Start(psi)) p?.WaitForExit(3000);
                    } catch {}
                }

                // Copy DB stub on first launch so the app has a database. Never overwrites an existing one.
                var destDb = Path.Combine(localAppData, "PelmenexMp.sya");
                if (!File.Exists(destDb))
                {
                    var srcDb = Path.Combine(buildAppData, "PelmenexMp.sya");
                    if (File.Exists(srcDb))
                        File.Copy(srcDb, destDb, overwrite: false);
                }

                // Copy any missing reference files from the build output AppData folder.
                // Never overwrites existing files.
                if (Directory.Exists(buildAppData)) {
                    // Only top-level files are copied; subfolders of the build AppData folder are
                    // not.
                    foreach (var file in Directory.GetFiles(buildAppData)) {
                        var n = Path.GetFileName(file);
                        if (!string.Equals(n, "PelmenexMp.sya", StringComparison.OrdinalIgnoreCase)) {
                            var dest = Path.Combine(localAppData, n);
                            if (!File.Exists(dest))
                                File.Copy(file, dest, overwrite: false);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Every exception in the setup above is swallowed, so this check decides the path. For
            // example, a folder that was created but never received the database falls back to the
            // build output folder.
            resolved = ((Directory.Exists(localAppData)) && (File.Exists(Path.Combine(localAppData, "PelmenexMp.sya")))) ? localAppData : buildAppData;
            base.Properties["DbConnStr"] = Path.Combine(resolved, "PelmenexMp.sya");
            base.Properties["SqlitePath"] = resolved;
            // Starts empty until something else sets it; the windows read it for their audit and
            // error logs.
            base.Properties["LoggedUser"] = "";
            base.Properties["AppMessage"] = "";
            
            // App settings
            Application.Current.Properties["RewardPct"] = "5";  // Loyalty reward percentage

            // The core build of PDFsharp uses the Windows fonts of the bill and the letters only when told to
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
        }

        public App()
        {
        }
    } // end class
}
