namespace Talrono.FX.Data.Json.Dom {
    public sealed partial class JsonName {
        /// <summary>
        /// For <see cref="FromRawValue"/>, which sets the stored form itself.
        /// </summary>
        JsonName() {
        }
    }
}
