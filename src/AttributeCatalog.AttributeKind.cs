partial class AttributeCatalog
{
    /// <summary>
    /// Known attributes.
    /// </summary>
    public enum AttributeKind
    {
        /// <summary>
        /// Zero, the default value of this type, distinct from every listed attribute.
        /// </summary>
        Unnknown = 0,
        DllImportAttribute = 1,
        GuidAttribute = 2,
        ComImportAttribute = 3,
        SerializableAttribute = 4,
        NonSerializedAttribute = 5,
        /// <summary>
        /// MethodImpl, MarshalAs and StructLayout each take several numbered members, so one
        /// attribute type can have more than one kind.
        /// </summary>
        MethodImplAttribute1 = 6,
        MethodImplAttribute2 = 7,
        MethodImplAttribute3 = 8,
        MarshalAsAttribute1 = 9,
        MarshalAsAttribute2 = 10,
        PreserveSigAttribute = 11,
        InAttribute = 12,
        OutAttribute = 13,
        OptionalAttribute = 14,
        StructLayoutAttribute1 = 15,
        StructLayoutAttribute2 = 16,
        FieldOffsetAttribute = 17,
        SpecialNameAttribute = 18,
        WindowsRuntimeImportAttribute = 19,
        SuppressUnmanagedCodeSecurityAttribute = 20,
        DynamicSecurityMethodAttribute = 21,
        /// <summary>
        /// Last member; values run without gaps from 0 to 22.
        /// </summary>
        TargetFrameworkAttribute = 22
    }
}
