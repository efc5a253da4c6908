/*
 * Loads one XML configuration document at construction and links a list of such files into a
 * parent chain with descending order numbers.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

sealed class ConfigFile
{
    readonly string _filePath;
    readonly string _base_dir;
    ConfigFile? _parent;
    readonly bool _isResource;
    int _order = 0;

    readonly XDocument _data;

    public ConfigFile(string baseDir, string filePath, bool isResource)
    {
        _filePath = filePath;
        _base_dir = baseDir;
        _isResource = isResource;

        SetConfigOrder(0);

        _data = LoadDoc(FullFilePath);
    }

    public string BaseDir => _base_dir;

    public string FilePath => _filePath;

    public ConfigFile? Parent { get => _parent; private set => _parent = value; }

    public bool IsResource => _isResource;

    public int Order => _order;

    void SetConfigOrder(int order)
    {
        _order = order;
    }

    public XDocument Doc => _data;

    /// <summary>
    /// Path.Combine returns FilePath unchanged when it is rooted, so BaseDir applies only to
    /// relative paths.
    /// </summary>
    public string FullFilePath => System.IO.Path.GetFullPath(System.IO.Path.Combine(BaseDir, FilePath));

    static XDocument LoadDoc(string path)
    {
        using (var fs = System.IO.File.OpenRead(path))
        {
            XmlReaderSettings rcs = new XmlReaderSettings();
            // With no resolver and DTDs prohibited, external entities are not fetched, and a
            // document containing a DTD fails to load with an XmlException.
            rcs.XmlResolver = null;
            rcs.DtdProcessing = DtdProcessing.Prohibit;

            return XDocument.Load(XmlReader.Create(fs, rcs), LoadOptions.PreserveWhitespace);
        }
    }

    public static void SetConfigs(IReadOnlyList<ConfigFile> configs)
    {
        var count = configs.Count;
        if (count == 0) return;

        // The first file gets the highest order, and each later file gets one less, with its
        // predecessor as parent: for three files, the orders are 3, 2 and 1.
        configs[0].SetConfigOrder(count);
        for (int i = 1; i < count; ++i)
        {
            configs[i].SetParent(configs[i - 1]);
            continue;
        }
    }

    public void SetParent(ConfigFile node)
    {
        Parent = node;
        SetConfigOrder(node.Order - 1);
    }
}
