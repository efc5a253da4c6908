using System.Reflection;

static partial class ResourceLoader
{
    sealed partial class ResourceEntry
    {
        /// <summary>
        /// Loads the assembly that holds the resource, once, and keeps it for later requests.
        /// </summary>
        internal Assembly ResolveAssembly()
        {
            if (m_Assembly == null)
                m_Assembly = Assembly.Load(m_AssemblyName);
            return m_Assembly;
        }
    }
}
