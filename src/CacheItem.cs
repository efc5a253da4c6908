/// <summary>
/// A plug-in part that MEF exports under this contract (DefaultPlugin, ComponentCatalog2); its
/// start-up and shut-down biases order the parts when the host starts and shuts them down.
/// </summary>
internal abstract class CacheItem
{
    int m_StartUpBias;
    int m_ShutDownBias;

    public int GetStartUpBias() => m_StartUpBias;

    protected void SetStartUpBias(int bias)
    {
        m_StartUpBias = bias;
    }

    public int GetShutDownBias() => m_ShutDownBias;

    protected void SetShutDownBias(int bias)
    {
        m_ShutDownBias = bias;
    }
}
