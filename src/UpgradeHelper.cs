using System;
using Talrono.Evsatia.NET.Configuration.Settings;

#nullable enable

#if TRACE
using System.Diagnostics;
#endif

static class UpgradeHelper
{
    public static bool UpgradeIfNeeded(IUpgradeableSettings settings)
    {
        bool r = false;

        if (!settings.Upgraded)
        {
            using (settings.AcquireLock())
            {
                if (settings.CallUpgrade)
                {
                    try
                    {
                        settings.Upgrade();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.ToString());
                    }

                    settings.CallUpgrade = false;

                    try
                    {
                        settings.PostUpgrade();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.ToString());
                    }

                    try
                    {
                        settings.Save();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.ToString());
                    }

                    r = true;
                }
            }

            settings.Upgraded = true;
        }

        return r;
    }
}
