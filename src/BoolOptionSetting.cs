/*
 * Sets up a bool argument binding that defaults to false and calls SetRequired(true).
 */
using System;
using Talrono.FX;

[Serializable]
internal sealed class BoolOptionSetting : ArgumentBinding<bool>
{
    public BoolOptionSetting()
    {
        DefaultValue = new Optional<bool>(false);
        SetRequired(true);
    }
}
