/*
 * Settings that run a one-time upgrade followed by a post-upgrade step.
 */
using Talrono.Evsatia.NET.Configuration.Settings;

#nullable enable

interface IUpgradeableSettings : IConcurrentSettings, ISettings
{
    void Upgrade();

    bool CallUpgrade { get; set; }

    bool Upgraded { get; set; }

    void PostUpgrade();
}
