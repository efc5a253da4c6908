using System.Collections.Generic;

static class NameValueParsing
{
    #region Attributes
    sealed class NameValueBuffer
    {
        public NameValueBuffer(string[] items)
        {
            this.items = items;
        }

        readonly string[] items;

        #region Attribute Enumeration
        /// <summary>
        /// Stops at the first item with no separator or with it in first place, since an empty name
        /// ends the list; later items are ignored.
        /// </summary>
        public IEnumerable<(string Name, string Value)> Enumerate(int startIndex, char separator)
        {
            for (int i = startIndex; i < items.Length; ++i)
            {
                var item = items[i];
                var p = item.IndexOf(separator);
                if (p <= 0)
                    yield break;

                // Only the first separator splits, so "a=b=c" gives name "a" and value "b=c".
                yield return (item.Substring(0, p), item.Substring(p + 1));
            }
        }
        #endregion
    }
    #endregion
}
