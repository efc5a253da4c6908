interface IRefreshable
{
    /// <summary>
    /// Re-reads underlying state so later queries see current values.
    /// </summary>
    void Refresh();
}
