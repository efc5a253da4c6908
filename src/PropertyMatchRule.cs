/*
 * Matches an item only when it is a PropertyTarget whose PropertyInfo, from the imported
 * dependency host, is non-null and gives a non-null afke result.
 */
using System.ComponentModel.Composition;
using System.Reflection;

sealed partial class PropertyMatchRule : IRecord4
{
    [Import]
    IDependencyHost m_DependencyHost;

    [Import]
    IAttributeResolver m_AttributeResolver;

    public override bool __n86a6ebfddbb4277dadbd43d7(IWritableFlag item, AttributeInfo attribute)
    {
        if (item is PropertyTarget propertyTarget)
        {
            PropertyInfo property = m_DependencyHost.GetPropertyInfo(propertyTarget);
            if (property != null && afke(property) != null)
                return true;
        }
        return false;
    }
}
