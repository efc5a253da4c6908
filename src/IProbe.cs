interface IProbe
{
    /// <summary>
    /// Callers are expected to check availability before reading a value.
    /// </summary>
    bool IsAvailable();

    object GetValue();

    void Refresh();
}
