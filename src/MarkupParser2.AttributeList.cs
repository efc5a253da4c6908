/// <summary>
/// The members of MarkupParser2.AttributeList that the parser and IAttributeSource call: names and
/// values kept side by side in the order they were read.
/// </summary>
internal partial class MarkupParser2
{
    private sealed partial class AttributeList
    {
        public void Add(string name, string value)
        {
            names.Add(name);
            values.Add(value);
        }

        public void Clear()
        {
            names.Clear();
            values.Clear();
        }

        public string GetNameAt(int index) => (string)names[index];

        public string GetValueAt(int index) => (string)values[index];

        public string GetValue(string name)
        {
            int index = names.IndexOf(name);
            return index < 0 ? null : (string)values[index];
        }

        public string[] GetNames() => (string[])names.ToArray(typeof(string));
    }
}
