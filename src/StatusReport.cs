/// <summary>
/// Status entry with the given code, the default value and the label "Status".
/// </summary>
sealed class StatusReport : StatusBase
{
    public StatusReport(int code)
    {
        SetCode(code);
        SetValue(Defaults.Value);
    }

    public override string Label => "Status";
}
