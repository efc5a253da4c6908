/*
 * Defines a Uri subclass that accepts only relative text and keeps that text and a flag.
 */
using System;

static class UriNormalizer
{
    internal sealed class RelativeUri : Uri
    {
        readonly string _OriginalText;
        readonly bool _Option;

        /// <summary>
        /// UriKind.Relative makes the base constructor throw UriFormatException for absolute text.
        /// </summary>
        public RelativeUri(string uri, bool option = false) :
            base(uri, UriKind.Relative)
        {
            _OriginalText = uri;
            _Option = option;
        }
    }
}
