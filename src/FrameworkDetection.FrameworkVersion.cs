static partial class FrameworkDetection
{
    /// <summary>
    /// Values count up by one from 0: Version11 = 0, Version35ClientProfile = 3, Version35 = 4,
    /// Version40 = 6.
    /// </summary>
    enum FrameworkVersion
    {
        Version11 = 0,
        Version20 = Version11 + 1,
        Version30 = Version20 + 1,

        Version35ClientProfile = Version30 + 1,
        Version35 = Version35ClientProfile + 1,

        Version40ClientProfile = Version35 + 1,
        Version40 = Version40ClientProfile + 1
    }
}
