sealed partial class ProductDescriptor
{
    readonly string m_Name;
    readonly ReferenceOptions m_License;

    /// <summary>
    /// Stores the name and license as given; the two getters return them unchanged.
    /// </summary>
    public ProductDescriptor(string name, ReferenceOptions license)
    {
        m_Name = name;
        m_License = license;
    }

    public string GetName() => m_Name;

    public ReferenceOptions GetLicense() => m_License;
}
