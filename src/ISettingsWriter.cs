/// <summary>
/// Writes settings one string at a time, then commits them.
/// </summary>
interface ISettingsWriter
{
    void WriteSetting(string setting);
    void Commit();
}
