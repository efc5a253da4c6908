namespace Talrono.FX.Data.Json
{
    public partial class JsonTextReader
    {
        private sealed partial class Scope
        {
            /// <summary>
            /// Gets or sets the token that opened the scope: BeginObject, BeginArray, or None for
            /// the root.
            /// </summary>
            public JsonTokenType ContainerType
            {
                get { return this.currentState; }
                set { this.currentState = value; }
            }

            /// <summary>
            /// Gets or sets whether the next string in the scope is an object key.
            /// </summary>
            public bool IsObjectKey
            {
                get { return this.isObjectKey; }
                set { this.isObjectKey = value; }
            }
        }
    }
}
