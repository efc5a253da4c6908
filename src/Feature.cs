/// <summary>
/// What a discovered tool offers: whether it is enabled, and whether it can run now or only once
/// its installation is finished.
/// </summary>
[System.Flags]
enum Feature
{
    None = 0,
    Enabled = 1,
    CanRunImmediately = 2,
    CanRunEventually = 4
}
