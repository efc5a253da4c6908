/// <summary>
/// The extra value that a named record carries beside its name and owner kind
/// (<see cref="RecordHeader4"/>, which only holds it).
/// </summary>
sealed class Extra
{
}
