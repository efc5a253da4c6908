using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

/// <summary>
///   Localized resources.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
sealed class DomResourceStrings
{
    static ResourceManager _resourceManager;

    static CultureInfo _culture;

    internal static ResourceManager GetResourceManager()
    {
        if (_resourceManager == null)
            _resourceManager = new ResourceManager(StringDecoder.Decode(1979807804), typeof(DomResourceStrings).Assembly);
        return _resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return _culture;
    }

    internal static void SetResourceCulture(CultureInfo value)
    {
        _culture = value;
    }

    internal static string GetMessage1()
    {
        return GetResourceManager().GetString(StringDecoder.Decode(1979807779), _culture);
    }

    internal static string GetMessage2()
    {
        return GetResourceManager().GetString(StringDecoder.Decode(1979807751), _culture);
    }

    internal static string GetMessage3()
    {
        return GetResourceManager().GetString(StringDecoder.Decode(1979807843), _culture);
    }

    internal static string GetMessage4()
    {
        return GetResourceManager().GetString(StringDecoder.Decode(1979807813), _culture);
    }

    internal static string GetMessage5()
    {
        return GetResourceManager().GetString(StringDecoder.Decode(1979807909), _culture);
    }

    internal static string GetMessage6()
    {
        return GetResourceManager().GetString(StringDecoder.Decode(1979807899), _culture);
    }
}
