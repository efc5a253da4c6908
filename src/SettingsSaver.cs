using Talrono.Evsatia.NET.Configuration.Settings;

#if TRACE
#endif

#nullable enable

static class SettingsSaver
{
    public static void SaveSettings(IConcurrentSettings settings, bool processSafe)
    {
        if (processSafe)
        {
            using (settings.AcquireLock())
                settings.Save();
        }
        else
            settings.Save();
    }
}
