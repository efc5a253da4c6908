/// <summary>
/// The constructor sets the set's name from the string table, enables it, and adds two ModuleEntry
/// items. Each item holds a single ConfigEntry4 using SourceRef2.Reference with the same single
/// value from key -662412572; only the entry names differ.
/// </summary>
internal sealed class ToolModuleSet : ModuleSet
{
    public ToolModuleSet()
    {
        Name = StringTable4.Get(-662412800);
        AddModules();
    }

    private void AddModules()
    {
        IsEnabled = true;

        Add(new ModuleEntry
        {
            Name = StringTable4.Get(-662412765),
            Items = new[]
            {
                new ConfigEntry4
                {
                    Source = SourceRef2.Reference,
                    Values = new[] { StringTable4.Get(-662412572) }
                }
            }
        });

        Add(new ModuleEntry
        {
            Name = StringTable4.Get(-662412554),
            Items = new[]
            {
                new ConfigEntry4
                {
                    Source = SourceRef2.Reference,
                    Values = new[] { StringTable4.Get(-662412572) }
                }
            }
        });
    }
}
