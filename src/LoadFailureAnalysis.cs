/*
 * Builds a list of folder descriptors and uses it to mask folder names inside text. WrapException
 * yields descriptors for eight special folders, plus one more for a non-empty string stored under
 * the exception's "Path" data key. ApplyMasks then replaces each qualifying descriptor's name with
 * asterisks, keeping its extension.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using static System.Environment;

static partial class LoadFailureAnalysis
{
    public static IEnumerable<ProductDescriptor> WrapException(Exception exception)
    {
        // Local.
        yield return new(SpecialFolder.ApplicationData);
        yield return new(SpecialFolder.LocalApplicationData);
        yield return new(SpecialFolder.UserProfile);

        // Public or non-standard.
        yield return new(SpecialFolder.CommonApplicationData);
        yield return new(SpecialFolder.CommonDesktopDirectory);
        yield return new(SpecialFolder.CommonDocuments);
        yield return new(SpecialFolder.Desktop);
        yield return new(SpecialFolder.Personal);
        // The extra descriptor is added only when the key exists and its value is a non-empty
        // string. A value of any other type becomes null and is skipped.
        if (exception.Data.Contains("Path"))
        {
            var path = exception.Data["Path"] as string;
            if (!string.IsNullOrEmpty(path))
                yield return new(path, tempSentinel: true);
        }
    }

    /// <summary>
    /// Keeps only the text from the last dot onwards, so "data.log" becomes "*****.log" and a name
    /// without a dot becomes "*****".
    /// </summary>
    static string MaskFileName(string s)
    {
        string? ext = null;
        var dotPos = s.LastIndexOf('.');
        if (dotPos != -1)
            ext = s.Substring(dotPos);
        return new string('*', 5) + ext;
    }

    [return: NotNullIfNotNull("text")]
    public static string? ApplyMasks(string? text, IEnumerable<ProductDescriptor> specialFolderList)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        foreach (var i in specialFolderList)
        {
            // Descriptors whose GetLicense() is not the default value are left unmasked.
            if (i.GetLicense() != default)
                continue;
            text = text.Replace(i.GetName(), MaskFileName(i.GetName()));
        }

        return text;
    }
}
