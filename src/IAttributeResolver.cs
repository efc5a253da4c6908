/*
 * Declares custom-attribute lookup on assemblies and members. Results come back either as
 * attribute objects or as CustomAttributeData. Matching helpers compare assembly names, types and
 * members against AttributeKey values under MemberLookupFlags.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

interface IAttributeResolver
{
    IEnumerable<object> GetAssemblyAttributes(Assembly assembly, Type attributeType, bool inherit, MemberLookupFlags flags);
    /// <summary>
    /// The Attribute constraint limits the generic overloads to attribute types and yields typed
    /// results instead of object.
    /// </summary>
    IEnumerable<T> GetAssemblyAttributes<T>(Assembly assembly, bool inherit, MemberLookupFlags flags) where T : Attribute;
    IEnumerable<object> GetMemberAttributes(MemberInfo member, Type attributeType, bool inherit, MemberLookupFlags flags);
    IEnumerable<T> GetMemberAttributes<T>(MemberInfo member, bool inherit, MemberLookupFlags flags) where T : Attribute;
    /// <summary>
    /// Both sides are nullable, so implementations must decide the result when either or both are
    /// null.
    /// </summary>
    bool IsSameName(AssemblyInfo? a, AssemblyInfo? b, MemberLookupFlags flags);
    bool IsSameType(Type? a, Type? b, MemberLookupFlags flags);
    bool IsTypeMatch(Type? type, AttributeKey? key, MemberLookupFlags flags);
    bool IsMemberMatch(ScopedItem? item, AttributeKey? key, MemberLookupFlags flags);
    bool IsAssignable(Type a, Type b, MemberLookupFlags flags);
    bool MatchesType(AttributeKey key, Type type, MemberLookupFlags flags);
    bool MatchesMember(AttributeKey key, ScopedItem item, MemberLookupFlags flags);
    bool HasAttribute(CustomAttributeData data, AttributeKey key);
    IEnumerable<CustomAttributeData> GetAssemblyAttributeData(Assembly assembly, AttributeKey key, bool inherit);
    IEnumerable<CustomAttributeData> GetMemberAttributeData(MemberInfo member, AttributeKey key, bool inherit);
    /// <summary>
    /// Works on an already gathered sequence, so it can narrow the output of any GetAttributeData
    /// overload by key.
    /// </summary>
    IEnumerable<CustomAttributeData> FilterAttributes(IEnumerable<CustomAttributeData> attributes, AttributeKey key);
    IEnumerable<CustomAttributeData> GetAttributeData(MemberInfo member);
    IEnumerable<CustomAttributeData> GetAttributeData(MemberInfo member, bool inherit);
}
