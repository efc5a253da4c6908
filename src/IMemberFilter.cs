/*
 * Declares include decisions, made through reflection, for types, properties, methods, fields and
 * events. Each decision returns an extra out flag. Exclude and Include adjust registry entries.
 */
using System;
using System.Reflection;

interface IMemberFilter
{
    bool IsIncluded(Type type, out bool explicitly);
    bool IsPropertyIncluded(PropertyInfo property, out bool explicitly);
    bool IsMethodIncluded(MethodInfo method, out bool explicitly);
    bool IsFieldIncluded(FieldInfo field, out bool explicitly);
    bool IsEventIncluded(EventInfo @event, out bool explicitly);
    MemberFlags GetTypeInfo(Type type);
    void Exclude(IRegistryEntry entry);
    void Include(IRegistryEntry entry);
}
