/*
 * Lazily loads, converts and caches a target's custom attributes as descriptors, and turns one
 * narrowly matched file-not-found failure into an empty list when the target is a method or type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

abstract class AttributeReader<T> : AttributeSourceBase<T>, IAttributeSource
    where T : ICustomAttributeProvider
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    IReadOnlyList<AttributeDescriptor>? m_Attributes;

    protected abstract IEnumerable<CustomAttributeData> LoadAttributes();

    public IReadOnlyList<AttributeDescriptor> GetAttributes()
    {
        // A null cache triggers one load and conversion; later calls return the stored list.
        return m_Attributes ??= ListConverter.Convert(ReadAttributes());
    }

    IEnumerable<CustomAttributeData> ReadAttributes()
    {
        try
        {
            return LoadAttributes();
        }
        catch (FileNotFoundException e)
        {
            var targetSite = e.TargetSite;
            // The exception is absorbed only if all four checks match: a target site exists, the
            // HRESULT equals this value, and Source and TargetSite text equal these literals.
            if (targetSite != null &&
                Marshal.GetHRForException(e) == unchecked((int)0x80070002) &&
                e.Source == "ExceptionSource" &&
                targetSite.ToString() == "TargetSite")
            {
                var member = (object?)Target as MemberInfo;
                // A target that is not a MemberInfo yields MemberType 0, so the mask test fails
                // and the exception is rethrown.
                var memberType = member is null ? default : member.MemberType;
                if ((memberType & (MemberTypes.Method | MemberTypes.TypeInfo)) != 0)
                    return Array.Empty<CustomAttributeData>();
            }
            // A bare throw keeps the original stack trace.
            throw;
        }
    }
}
