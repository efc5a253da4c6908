/*
 * Exports a cache item through MEF whose start-up and shut-down biases are both set to 100.
 */
using System.ComponentModel.Composition;

[Export(typeof(CacheItem))]
sealed class DefaultPlugin : CacheItem
{
    public DefaultPlugin()
    {
        SetStartUpBias(100);
        SetShutDownBias(100);
    }

    sealed class ValueHolder
    {
        public ICesWriter Value;
    }
}
