using Talrono.FX.AppModel;

/// <summary>
/// Encodes an application event as bytes (DateTimeSerializer writes its date).
/// </summary>
internal interface IAppEventEncoder
{
    byte[] Encode(AppEventBase appEvent);
}
