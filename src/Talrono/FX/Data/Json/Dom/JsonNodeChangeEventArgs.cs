/*
 * Wraps one JsonNodeChange kind as event data for node change notifications. The five static
 * instances give callers one shared object per kind, as the Content and Value setters do with
 * Value, so no new object is allocated per change.
 */
using System;

namespace Talrono.FX.Data.Json.Dom
{
    public class JsonNodeChangeEventArgs : EventArgs
    {
        private readonly JsonNodeChange change;

        public JsonNodeChangeEventArgs(JsonNodeChange elementChange)
        {
            change = elementChange;
        }
        /// <summary>
        /// change is readonly and set only in the constructor, so each shared instance keeps its
        /// kind and can be reused by every notification.
        /// </summary>
        public static readonly JsonNodeChangeEventArgs Add = new JsonNodeChangeEventArgs(JsonNodeChange.Add);
        public static readonly JsonNodeChangeEventArgs Remove = new JsonNodeChangeEventArgs(JsonNodeChange.Remove);
        public static readonly JsonNodeChangeEventArgs Name = new JsonNodeChangeEventArgs(JsonNodeChange.Name);
        public static readonly JsonNodeChangeEventArgs Value = new JsonNodeChangeEventArgs(JsonNodeChange.Value);
        public static readonly JsonNodeChangeEventArgs Kind = new JsonNodeChangeEventArgs(JsonNodeChange.Kind);

        public JsonNodeChange ElementChange
        {
            get { return change; }
        }
    }
}
