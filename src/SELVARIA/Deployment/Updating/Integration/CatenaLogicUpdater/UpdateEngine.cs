/*
 * Runs an external updater executable, either as a blocking update check or as a non-blocking
 * launch of its own UI. CreateUpdaterProcess builds an unstarted process for the path a subclass
 * supplies, with the working directory set to that executable's folder. HasUpdates adds /CHECKONLY
 * and reads the exit code, while RunUpdateRetreivingUI keeps UpdateRetreivingUIVisible true until
 * the process exits.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SELVARIA.Deployment.Updating.Integration.CatenaLogicUpdater
{
    public abstract class UpdateEngine : UpdateEngineBase
    {
        protected abstract string GetUpdaterPath();

        private Process CreateUpdaterProcess()
        {
            string fileName = GetUpdaterPath();
            return new Process()
            {
                StartInfo =
                {
                    FileName = fileName,
                    WorkingDirectory = Path.GetDirectoryName(fileName),
                    UseShellExecute = false
                }
            };
        }

        protected override bool HasUpdates()
        {
            Process updater = CreateUpdaterProcess();

            updater.StartInfo.Arguments = "/CHECKONLY";

            updater.Start();
            // 5 * 60000 ms is five minutes; a process still running then is killed and the result
            // is false.
            if (updater.WaitForExit(5 * 60000))
            {
                int exitCode = updater.ExitCode;
                // Exit codes 2 and 1 both return true; every other code falls through to false.
                if (exitCode == 2)
                {
                    return true;
                }
                else if (exitCode == 1)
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

        protected override void RunUpdateRetreivingUI()
        {
            Process updater = CreateUpdaterProcess();
            updater.Exited += delegate { UpdateRetreivingUIVisible = false; };
            updater.EnableRaisingEvents = true;

            UpdateRetreivingUIVisible = true;
            try
            {
                updater.Start();
                // An exit within 300 ms counts as a failed launch, and the catch resets the flag
                // for this exception as well as for Start failures before rethrowing.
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
    }
}
