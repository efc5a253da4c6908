/*
 * Declares two small interfaces and a helper that walks an exception and its InnerException chain,
 * yielding a ProductDescriptor for each file name carried by a BadImageFormatException or
 * FileNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.IO;

interface IInitializable2
{
    void Initialize();
}

interface IStateSetter
{
    void Reset();

    void SetState(bool first, bool second);
}

static partial class LoadFailureAnalysis
{
    internal static IEnumerable<ProductDescriptor> EnumerateFailedFiles(Exception? exception)
    {
        for (var i = exception; i != null; i = i.InnerException)
        {
            if (i is BadImageFormatException badImageFormatException)
            {
                var fileName = badImageFormatException.FileName;

                // Blank or missing file names are skipped, so a chain without such exceptions
                // yields an empty sequence.
                if (!string.IsNullOrWhiteSpace(fileName))
                    yield return new ProductDescriptor(fileName, ReferenceOptions.None);
            }

            if (i is FileNotFoundException fileNotFoundException)
            {
                var fileName = fileNotFoundException.FileName;

                if (!string.IsNullOrWhiteSpace(fileName))
                    yield return new ProductDescriptor(fileName, ReferenceOptions.None);
            }
        }
    }
}
