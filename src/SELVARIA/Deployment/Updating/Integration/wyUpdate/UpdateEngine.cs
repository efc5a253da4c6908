/*
 * Runs an external updater executable for a quiet background check and for an interactive update
 * run. HasUpdates starts it with check-only arguments from an overridable method and returns true
 * only for exit code 2. RunUpdateRetreivingUI first mirrors the executable and UndoClicked.dll
 * into a per-version temp folder, launches that copy without waiting, and keeps
 * UpdateRetreivingUIVisible true until the process exits. Subclasses supply the updater path and
 * may override either argument string, with null treated as empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Talrono.FX.IO;

namespace SELVARIA.Deployment.Updating.Integration.wyUpdate
{
    public abstract partial class UpdateEngine : UpdateEngineBase
    {
        protected abstract string GetUpdaterPath();

        private Process CreateUpdaterProcess(bool retreivingUI)
        {
            string updaterPath = GetUpdaterPath();

            if (retreivingUI)
            {
                // If creating the folder or copying throws an IOException, updaterPath keeps its
                // original value and the process runs from the updater's own directory.
                try
                {
                    // The folder is temp path, product name, Update, wyUpdate and the
                    // AssemblyVersion string, so each version gets its own copy.
                    string tempUpdaterDir = Path.Combine(Path.GetTempPath(), Application.ProductName, "Update", "wyUpdate", AssemblyVersion.ToString());
                    Directory.CreateDirectory(tempUpdaterDir);
                    updaterPath = CopyUpdaterFilesToTempDirectory(updaterPath, tempUpdaterDir);
                }
                catch (IOException)
                {
                }
            }

            Process process = new Process();
            ProcessStartInfo psi = process.StartInfo;
            psi.FileName                = updaterPath;
            // For the temp copy this makes the temp folder the working directory.
            psi.WorkingDirectory        = Path.GetDirectoryName(updaterPath);
            psi.UseShellExecute         = false;

            return process;
        }

        private static string CopyUpdaterFilesToTempDirectory(string updaterPath, string tempUpdaterDir)
        {
            var updaterDir = Path.GetDirectoryName(updaterPath);

            CopyFileToDirectory(updaterPath, tempUpdaterDir);                                                       // copy updater executable
            CopyFileToDirectory(Path.Combine(updaterDir, "UndoClicked.dll"), tempUpdaterDir);
            
            return Path.Combine(tempUpdaterDir, Path.GetFileName(updaterPath));
        }

        /// <summary>
        /// Mirrors src into dstDir: copies when the target is missing, when src was written later,
        /// or when the sizes differ, and deletes the target when src does not exist. For example,
        /// an equal-size target whose write time is not older than src is left alone.
        /// </summary>
        private static void CopyFileToDirectory(string src, string dstDir)
        {
            var dst = Path.Combine(dstDir, Path.GetFileName(src));

            if (File.Exists(src))
            {
                if (File.Exists(dst))
                {
                    if (File.GetLastWriteTimeUtc(src) > File.GetLastWriteTimeUtc(dst) || FileSystem.GetFileSize(src) != FileSystem.GetFileSize(dst))
                    {
                        File.Copy(src, dst, overwrite: true);
                    }
                }
                else
                {
                    File.Copy(src, dst, overwrite: true);
                }
            }
            else
            {
                if (File.Exists(dst))
                {
                    File.Delete(dst);
                }
            }
        }

        // can be null
        protected virtual string GetHasUpdatesCommandLineArguments()
        {
            return @"/quiet /skipSelfUpdate /skipPrereqs /skipLaunchingMainApp /startUpCheckOnly";
        }

        protected override bool HasUpdates() 
        {
            Process updater = CreateUpdaterProcess(retreivingUI: false);

            // A null from the override becomes an empty argument string.
            updater.StartInfo.Arguments = GetHasUpdatesCommandLineArguments() ?? string.Empty;

            updater.Start();

            // The wait is five minutes; on timeout the process is killed and the result is false.
            if (updater.WaitForExit(5 * 60000))
            {
                if (updater.ExitCode == 2 /* update found */)
                {
                    return true;
                }
            }
            else
            {
                updater.Kill();
            }

            return false;
        }

        // can be null
        protected virtual string GetUpdateRetreivingUICommandLineArguments()
        {
            return string.Empty;
        }

        protected override void RunUpdateRetreivingUI() // must not block
        {
            Process updater = CreateUpdaterProcess(retreivingUI: true);

            updater.StartInfo.Arguments = GetUpdateRetreivingUICommandLineArguments() ?? string.Empty;

            updater.Exited += new EventHandler(updater_Exited);
            // Exited is raised only once EnableRaisingEvents is true; updater_Exited then clears
            // the visibility flag.
            updater.EnableRaisingEvents = true;

            UpdateRetreivingUIVisible = true;
            try
            {
                updater.Start();
                // An exit within 300 ms is treated as a failed launch; the catch clears the flag
                // for this exception and for Start failures, then rethrows.
                if (updater.WaitForExit(300)) 
                {
                    throw new Exception("Updater process doesn't look running.");
                }
            }
            catch
            {
                UpdateRetreivingUIVisible = false;
                throw;
            }
        }

        void updater_Exited(object sender, EventArgs e)
        {
            UpdateRetreivingUIVisible = false;
        }
    }
}
