namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the version of the ref safety rules the module was compiled with.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed class RefSafetyRulesAttribute : System.Attribute
    {
        /// <summary>
        /// The compiler emits this attribute on the module; declaring it here lets code build
        /// against a framework that does not define it.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }

        public readonly int Version;
    }
}
