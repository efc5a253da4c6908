/// <summary>
/// Holds one optional CipherContext, which stays null until SetValue stores one.
/// </summary>
sealed class ValueHolder3 : ValueHolder4
{
    CipherContext? _value;

    public CipherContext? GetValue()
    {
        var self = this;
        return self._value;
    }

    public void SetValue(CipherContext value)
    {
        _value = value;
    }
}
