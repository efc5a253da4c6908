/// <summary>
/// How IniConfigReader treats a key that none of its source's patterns names: no filtering (the
/// default), dropped, or refused.
/// </summary>
internal enum FilterMode
{
    Disabled,
    Optional,
    Required
}
