/*
 * Lists the full attribute names on a type: names scanned from its custom attributes, then
 * Serializable and ComImport when the type's flags report them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;

[Export]
sealed partial class MemberAttributeProvider : SymbolRuleBase<ComposablePart>
{
    IEnumerable<string> EnumerateTypeAttributeNames(Type type)
    {
        foreach (var name in AttributeScanner.EnumerateAttributeNames(_AttributeSource.GetCustomAttributes(type)))
            yield return name;

        // These two come from flags on the type rather than the scanned attribute list, so they
        // are appended after the scanned names.
        if (type.IsSerializable)
            yield return typeof(SerializableAttribute).FullName;

        if (type.IsImport)
            yield return typeof(ComImportAttribute).FullName;
    }
}
