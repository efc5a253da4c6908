using Talrono.FX.Diagnostics;
using Talrono.FX;
using System.Diagnostics;
using System.Linq;
using System;
using System.Collections.Specialized;

namespace Talrono.Evsatia.NET.Deployment.Installer
{
    /// <summary>
    /// Read-only checks on the local IDE setup; every public method swallows exceptions and returns
    /// a default instead of throwing.
    /// </summary>
    public static class ProductEnvironment
    {
        /// <summary>
        /// Returns true if any Express installation is registered; errors give false.
        /// </summary>
        private static bool DetectVisualStudioExpressMode()
        {
            /**
             * Gracefully detect whether Visual Studio has been installed in the Express mode.
             */
            try
            {
                foreach (var installation in EnumerationFactory.EnumerateItems(ComponentFilter.Express))
                {
                    if (installation.IsInstalledInRegistry())
                        return true;
                }
            }
            catch (Exception)
            {
                // do not care about errors as this method is a just runtime check
            }

            return false;
        }

        public static bool IsVisualStudioExpressUsed()
        {
            return DetectVisualStudioExpressUsage();
        }

        static bool IsVisualStudioProcessName(string name)
        {
            // Null or empty process names never match.
            if (string.IsNullOrEmpty(name))
                return false;

            // Process names are matched ignoring case against every known IDE name.
            return EnumerationFactory.EnumerateProfileNames(ComponentFilter.All).Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        static bool IsVisualStudioProcess(Process process)
        {
            if (!IsVisualStudioProcessName(process.ProcessName))
                return false;

            /**
             * Exclude processes which do not contain the company name in the version resource.
             */
            try
            {
                // A process whose version resource can't be read (access denied, no main module,
                // null company name) is kept as an IDE instance, since the exception is swallowed
                // and true is returned.
                if (!process.MainModule
                    .FileVersionInfo.CompanyName.Contains("Microsoft Corporation"))
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// True when an IDE instance other than the excluded name runs in this session, or none
        /// runs and Express is installed.
        /// </summary>
        private static bool DetectVisualStudioExpressUsage()
        {
            try
            {
                bool excludedProcessFound = false;
                int currentSessionId = Process.GetCurrentProcess().SessionId;

                var processes = Process.GetProcesses();
                for (int i = 0; i < processes.Length; ++i)
                {
                    var process = processes[i];

                    try
                    {
                        // Only the current user session is considered; processes of other sessions
                        // are ignored.
                        if (process.SessionId != currentSessionId)
                            continue;

                        if (!IsVisualStudioProcess(process))
                            continue;

                        // Instances with this one process name are remembered rather than counted;
                        // if any is seen, the registry-based Express check below is skipped and
                        // the result is false.
                        if (process.ProcessName.Equals(TextTable.jt(1291584822), StringComparison.OrdinalIgnoreCase))
                        {
                            excludedProcessFound = true;
                            continue;
                        }

                        // The first matching IDE instance in this session with any other name
                        // decides the answer as Express usage.
                        return true;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Only when no instance with the excluded name runs does the answer fall back to
                // what is installed.
                if (!excludedProcessFound)
                    return DetectVisualStudioExpressMode();
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// True when any IDE instance runs in the current session; errors give false.
        /// </summary>
        public static bool IsVisualStudioRunning()
        {
            try
            {
                int currentSessionId = Process.GetCurrentProcess().SessionId;

                var processes = Process.GetProcesses();
                for (int i = 0; i < processes.Length; ++i)
                {
                    var process = processes[i];

                    try
                    {
                        if (process.SessionId != currentSessionId)
                            continue;

                        if (IsVisualStudioProcess(process))
                            return true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Tests whether the product is fully integrated.
        /// </summary>
        /// <returns><b>true</b> when the product is fully integrated; otherwise <b>false</b>.</returns>
        public static bool IsProductCompletelyIntegrated()
        {
            try
            {
                /**
                 * The storage root is read from the machine-wide environment variables.
                 * When it is not set or does not point to the current installation,
                 * there is nothing to compare against and the product is considered as integrated.
                 */
                string storageRoot = Environment.GetEnvironmentVariable(TextTable.jt(1291584717), EnvironmentVariableTarget.Machine);

                if (string.IsNullOrEmpty(storageRoot))
                    return true;

                // The storage root is compared to the root setup instance's installation path
                // ignoring case, so a variable set by another installation counts as integrated.
                if (!StringComparer.InvariantCultureIgnoreCase.Equals(storageRoot, ProductDeploymentService.Default.RootSetupInstance.InstallationPath))
                    return true;

                var deploymentService = ProductDeploymentService.Default;
                // In-place per-user deployments skip the per-process check and always count as
                // integrated.
                if (deploymentService.DeploymentKind == ProductDeploymentKind.InPlaceUser)
                    return true;

                /**
                 * Make a check to ensure that all running Visual Studio instances see the same storage root.
                 */
                int currentSessionId = Process.GetCurrentProcess().SessionId;

                foreach (var process in Process.GetProcesses())
                {
                    try
                    {
                        if (process.SessionId != currentSessionId)
                            continue;

                        if (!IsVisualStudioProcess(process))
                            continue;

                        StringDictionary environment;
                        try
                        {
                            /**
                             * Access denied exceptions are possible here.
                             * Better to handle this exception implicitly rather than doing P/Invoke
                             * with substantially more complex coding.
                             */
                            environment = process.ReadEnvironmentVariables();
                        }
                        catch
                        {
                            environment = null;
                        }

                        // Instances whose environment can't be read are skipped and don't make the
                        // result false.
                        if (environment == null)
                            continue;

                        string processStorageRoot = environment[TextTable.jt(1291584717)];

                        // An instance that lacks the variable was started before it was set, so
                        // integration isn't complete until that IDE restarts.
                        if (string.IsNullOrEmpty(processStorageRoot))
                            return false;

                        if (!StringComparer.InvariantCultureIgnoreCase.Equals(storageRoot, processStorageRoot))
                        {
                            /*
                             * A NuGet deployment path is also accepted as a valid storage root.
                             */

                            try
                            {
                                // A mismatched root is still accepted when it is a NuGet
                                // deployment path; if that test throws, the mismatch stands and
                                // the result is false.
                                if (deploymentService.IsNuGetDeploymentPath(processStorageRoot))
                                    continue;
                            }
                            catch (Exception)
                            {
                            }

                            return false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any failure outside a single process, including enumeration or reading the machine
            // variable, errs toward reporting the product as integrated.
            return true;
        }
    }
}
