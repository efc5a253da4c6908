/// <summary>
/// How tools are located: keep the discovery order (CanRun), ignore the tool kind when sorting
/// (AnyKind), ask only the setup service (SetupInstancesOnly), and fall back to the native setup
/// library when the setup service is not registered (AllowNativeSetup).
/// </summary>
[System.Flags]
enum LocateOptions
{
    None = 0,
    CanRun = 1,
    AnyKind = 2,
    SetupInstancesOnly = 4,
    AllowNativeSetup = 8
}
