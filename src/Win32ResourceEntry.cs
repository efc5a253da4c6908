/// <summary>
/// One leaf of an image's Win32 resource directory: its type, name and language (each by id or
/// name), its code page and its data.
/// </summary>
struct Win32ResourceEntry
{
    string typeName;
    int typeId;
    string name;
    int nameId;
    int language;
    int codePage;
    byte[] data;

    internal string GetTypeName() => typeName;
    internal void SetTypeName(string value) => typeName = value;
    internal int GetTypeId() => typeId;
    internal void SetTypeId(int value) => typeId = value;
    internal string GetName() => name;
    internal void SetName(string value) => name = value;
    internal int GetNameId() => nameId;
    internal void SetNameId(int value) => nameId = value;
    internal int GetLanguage() => language;
    internal void SetLanguage(int value) => language = value;
    internal int GetCodePage() => codePage;
    internal void SetCodePage(int value) => codePage = value;
    internal byte[] GetData() => data;
    internal void SetData(byte[] value) => data = value;
}
