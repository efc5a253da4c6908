/*
 * Transforms an input stream into an output stream under a context and reports success.
 */
using System.IO;

interface IStreamTransform
{
    bool Transform(Stream input, Stream output, ProcessContext context);
}
