namespace Talrono.FX.Data.Json.Serialization
{
    partial class JsonSerializer
    {
    }
}
