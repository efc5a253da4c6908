using Talrono.FX.AppModel;

/// <summary>
/// Encodes an application event as bytes (DateTimeSerializer writes its date).
/// </summary>
internal interface IHkcEncoder
{
    byte[] Encode(AppEventBase appEvent);
}
