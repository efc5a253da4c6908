/*
 * Builds reflection custom-attribute and marshalling objects from metadata. The argument
 * converters copy argument lists into read-only collections and rebuild array-valued arguments
 * recursively, so nested arrays also become read-only collections. CreateMarshalAs decodes a
 * marshalling descriptor blob from the module's metadata store into a MarshalAsAttribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.InteropServices;

static class ReflectionExtensions3 {
    public static CustomAttributeNamedArgument CreateNamedArgument(this Type type, string memberName, Type argumentType, object value) {
        // Only public instance fields and properties are searched; no match raises
        // MissingMemberException and more than one raises AmbiguousMatchException.
        MemberInfo[] members = type.GetMember(memberName, MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance);
        if (members.Length == 0)
            throw new MissingMemberException(type.FullName, memberName);
        else if (members.Length > 1)
            throw new AmbiguousMatchException();
        return new CustomAttributeNamedArgument(members[0], new CustomAttributeTypedArgument(argumentType, value));
    }

    /// <summary>
    /// Each typed argument is converted by the recursive converter into a fresh array, which is
    /// then wrapped read-only; an empty list yields an empty collection.
    /// </summary>
    public static ReadOnlyCollection<CustomAttributeTypedArgument> ToReadOnlyNamedArguments(this IList<CustomAttributeTypedArgument> list) {
        int n = list.Count;
        var result = new CustomAttributeTypedArgument[n];
        for (int i = 0; i < n; i++)
            result[i] = ToRuntimeCustomAttributeTypedArgument(list[i]);
        return new ReadOnlyCollection<CustomAttributeTypedArgument>(result);
    }

    /// <summary>
    /// Named arguments keep their member, and only their typed value is converted.
    /// </summary>
    public static ReadOnlyCollection<CustomAttributeNamedArgument> ToReadOnlyNamedArguments(this IList<CustomAttributeNamedArgument> list) {
        int n = list.Count;
        var result = new CustomAttributeNamedArgument[n];
        for (int i = 0; i < n; i++)
            result[i] = ToRuntimeCustomAttributeNamedArgument(list[i]);
        return new ReadOnlyCollection<CustomAttributeNamedArgument>(result);
    }

    static CustomAttributeTypedArgument ToRuntimeCustomAttributeTypedArgument(this CustomAttributeTypedArgument val) {
        var type = val.ArgumentType;
        if (val.Value is not IList<CustomAttributeTypedArgument> array)
            return val; // fail safe

        // An array-valued argument keeps its ArgumentType while each element is converted
        // recursively, so an array of arrays becomes nested read-only collections.
        int n = array.Count;
        var result = new CustomAttributeTypedArgument[n];
        for (int i = 0; i < n; i++)
            result[i] = ToRuntimeCustomAttributeTypedArgument(array[i]);
        return new CustomAttributeTypedArgument(type, new ReadOnlyCollection<CustomAttributeTypedArgument>(result));
    }

    static CustomAttributeNamedArgument ToRuntimeCustomAttributeNamedArgument(this CustomAttributeNamedArgument arg) {
        return new CustomAttributeNamedArgument(arg.MemberInfo, ToRuntimeCustomAttributeTypedArgument(arg.TypedValue));
    }

    public static MarshalAsAttribute CreateMarshalAs(this GuidRef blob, AttributedModule module) {
        AssemblyReader store = module.GetMetadataStore();
        // The blob bytes come from the module's metadata store; the first byte is the native type,
        // and every later field is optional and read only while bytes remain.
        BlobReader reader = VisitorExtensions.AcceptBytes(blob, store);
        var unmanagedType = (UnmanagedType)reader.ReadByte();
        var mAttrib = new MarshalAsAttribute(unmanagedType);
        switch (unmanagedType) {
        case UnmanagedType.LPArray:
            // For LPArray the order is element type, size parameter index, then constant size; a
            // blob holding only the first two fields leaves SizeConst unset.
            if (reader.GetRemainingLength() != 0)
                mAttrib.ArraySubType = (UnmanagedType)ByteReaderExtensions.ReadCompressedInt(ref reader);
            if (reader.GetRemainingLength() != 0)
                mAttrib.SizeParamIndex = (short)ByteReaderExtensions.ReadCompressedInt(ref reader);
            if (reader.GetRemainingLength() != 0)
                mAttrib.SizeConst = ByteReaderExtensions.ReadCompressedInt(ref reader);
            break;
        case UnmanagedType.ByValArray:
            // ByValArray stores the constant size before the element type, the reverse of the
            // LPArray order.
            if (reader.GetRemainingLength() != 0)
                mAttrib.SizeConst = ByteReaderExtensions.ReadCompressedInt(ref reader);
            if (reader.GetRemainingLength() != 0)
                mAttrib.ArraySubType = (UnmanagedType)ByteReaderExtensions.ReadCompressedInt(ref reader);
            break;
        case UnmanagedType.SafeArray:
            if (reader.GetRemainingLength() != 0)
                mAttrib.SafeArraySubType = (VarEnum)ByteReaderExtensions.ReadCompressedInt(ref reader);
            if (reader.GetRemainingLength() != 0) {
                string typeName = ByteReaderExtensions.ReadSerializedString(ref reader);
                // The user-defined subtype is looked up through the module by its serialized type
                // name.
                mAttrib.SafeArrayUserDefinedSubType = module.GetType(typeName, false, false);
            }
            break;
        case UnmanagedType.CustomMarshaler:
            if (reader.GetRemainingLength() != 0) {
                // The first two serialized strings are read only to move past them and are
                // discarded; each later field is read only if every earlier one was present.
                ByteReaderExtensions.ReadSerializedString(ref reader);
                if (reader.GetRemainingLength() != 0) {
                    ByteReaderExtensions.ReadSerializedString(ref reader);
                    if (reader.GetRemainingLength() != 0) {
                        mAttrib.MarshalType = ByteReaderExtensions.ReadSerializedString(ref reader);
                        // The marshaler type name is kept as a string and is also resolved to a
                        // Type through the module.
                        mAttrib.MarshalTypeRef = module.GetType(mAttrib.MarshalType, false, false);
                        if (reader.GetRemainingLength() != 0)
                            mAttrib.MarshalCookie = ByteReaderExtensions.ReadSerializedString(ref reader);
                    }
                }
            }
            break;
        case UnmanagedType.IUnknown:
        case UnmanagedType.IDispatch:
        case UnmanagedType.Interface:
            if (reader.GetRemainingLength() != 0)
                mAttrib.IidParameterIndex = ByteReaderExtensions.ReadCompressedInt(ref reader);
            break;
        case UnmanagedType.ByValTStr:
            if (reader.GetRemainingLength() != 0)
                mAttrib.SizeConst = ByteReaderExtensions.ReadCompressedInt(ref reader);
            break;
        default:
            break;
        }
        return mAttrib;
    }
}
