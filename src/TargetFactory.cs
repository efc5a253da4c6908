/*
 * Creates XmlConfigFile instances, either empty or bound to a path and loaded immediately, with
 * the options left at their default when omitted.
 */
using Talrono.FX;

static class TargetFactory
{
    public static FileLocation Create() => new XmlConfigFile();

    public static FileLocation Create(string path) => Create(path, default);

    public static FileLocation Create(string path, LoadOptions2 options)
    {
        ExceptionPolyfills.ThrowIfNull(path, nameof(path));

        var file = new XmlConfigFile()
        {
            FilePath = path
        };

        file.LoadCore(options);

        return file;
    }
}
