namespace Talrono.FX.Data.Json.Dom
{
    public sealed partial class JsonPrimitive
    {
        /// <summary>
        /// For <see cref="CreateRaw"/>, which sets the content itself.
        /// </summary>
        JsonPrimitive()
        {
        }
    }
}
