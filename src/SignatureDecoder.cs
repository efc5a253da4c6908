/*
 * Decodes CLI metadata signature blobs into runtime types and call-signature objects, and converts
 * calling-convention flag sets. ReadMethodSignature walks one whole blob in order: the header, an
 * optional generic-parameter count that extends the generic context, the parameter count, then the
 * return and parameter types, each preceded by custom modifiers gathered by ReadModifiers.
 * ReadTypeSignature recurses through ReadType for composite types and resolves named types,
 * generic placeholders and built-in kinds through the module and its host. Every reader advances
 * one shared offset passed by reference. GenericParameterContext supplies placeholder types for a
 * generic type's and a generic method's parameters.
 */
using Talrono.FX.Data.Encoding;
using Talrono.FX.IO;
using Talrono.FX.Memory;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.SymbolStore;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Versioning;
using System.Security;
using System.Text;

internal static partial class SignatureDecoder
{
    #region Reflection

    /// <summary>
    /// The compressed value is truncated to a byte, so only its low eight bits become the element
    /// kind.
    /// </summary>
    internal static ArgumentKind2 ReadElementType(byte[] data, ref int offset)
    {
        return (ArgumentKind2)(byte)ReadCompressedInt(data, ref offset);
    }

    internal static CallConvFlags ReadSignatureHeader(byte[] data, ref int offset)
    {
        return (CallConvFlags)(byte)ReadCompressedInt(data, ref offset);
    }

    /// <summary>
    /// Peeks at the next element. If it is not a modifier, the offset is rewound and null is
    /// returned, so callers can call this before every type. Otherwise it consumes the whole run of
    /// optional and required modifiers, resolving each type token. It leaves the offset at the
    /// first non-modifier element, so ReadTypeSignature then reads the modified type itself.
    /// </summary>
    internal static TypeSignature2 ReadModifiers(byte[] data, ref int offset, AttributedModule module, GenericArgumentSet context)
    {
        int start = offset;
        ArgumentKind2 kind = ReadElementType(data, ref offset);
        List<System.Type> optionalModifiers = null;
        List<System.Type> requiredModifiers = null;

        if (kind == ArgumentKind2.CModOptional || kind == ArgumentKind2.CModRequired)
        {
            optionalModifiers = new List<System.Type>();
            requiredModifiers = new List<System.Type>();
        }
        else
        {
            offset = start;
            return null;
        }

        while (kind == ArgumentKind2.CModOptional || kind == ArgumentKind2.CModRequired)
        {
            Token2 token = ReadTypeToken(data, ref offset);

            System.Type modifier = module.ResolveTypeReference(token, context);

            if (kind == ArgumentKind2.CModOptional)
            {
                optionalModifiers.Add(modifier);
            }
            else
            {
                requiredModifiers.Add(modifier);
            }

            // start marks where the element after the latest modifier begins, so the rewind below
            // undoes only the final peek.
            start = offset;
            kind = ReadElementType(data, ref offset);
        }

        offset = start;

        // Both lists come back in reverse order of appearance. For example, optional modifiers A
        // then B in the blob are returned as B, A.
        optionalModifiers.Reverse();
        requiredModifiers.Reverse();

        return new TypeSignature2(optionalModifiers, requiredModifiers);
    }

    internal static System.Type ReadType(byte[] data, ref int offset, AttributedModule module, GenericArgumentSet context)
    {
        return ReadTypeSignature(data, ref offset, module, context, false).GetTargetType();
    }

    internal static MemberBinding2 ReadTypeSignature(byte[] data, ref int offset, AttributedModule module, GenericArgumentSet context, bool flag)
    {
        MemberBinding2 result = new MemberBinding2();

        // IsFlagged stays false unless a Pinned prefix is met.
        result.SetIsFlagged(false);

        ArgumentKind2 kind = ReadElementType(data, ref offset);

        switch (kind)
        {
            case ArgumentKind2.Void:
            case ArgumentKind2.Boolean:
            case ArgumentKind2.Char:
            case ArgumentKind2.SByte:
            case ArgumentKind2.Byte:
            case ArgumentKind2.Int16:
            case ArgumentKind2.UInt16:
            case ArgumentKind2.Int32:
            case ArgumentKind2.UInt32:
            case ArgumentKind2.Int64:
            case ArgumentKind2.UInt64:
            case ArgumentKind2.Single:
            case ArgumentKind2.Double:
            case ArgumentKind2.String:
            case ArgumentKind2.IntPtr:
            case ArgumentKind2.UIntPtr:
            case ArgumentKind2.Object:
                {
                    // Built-in kinds carry no further bytes and are fetched from the module's host
                    // by kind.
                    result.SetTargetType(module.GetHost().GetTypeByReference(kind));

                    break;
                }

            case ArgumentKind2.Array:
                {
                    System.Type elementType = ReadType(data, ref offset, module, context);

                    // A general array stores its element type, its rank, then counted lists of
                    // sizes and lower bounds, which are read only to advance the offset. For
                    // example, rank 2 with one size and no bounds consumes four compressed values
                    // after the element type and yields T[,]. MakeArrayType(rank) always builds a
                    // multidimensional type, so rank 1 gives T[*], not the T[] that SZArray
                    // produces.
                    int rank = ReadCompressedInt(data, ref offset);
                    int sizeCount = ReadCompressedInt(data, ref offset);

                    int i;

                    for (i = 0; i < sizeCount; i++)
                    {
                        ReadCompressedInt(data, ref offset); // size
                    }

                    int lowerBoundCount = ReadCompressedInt(data, ref offset);

                    int j;

                    for (j = 0; j < lowerBoundCount; j++)
                    {
                        ReadCompressedInt(data, ref offset); // lower bound
                    }

                    result.SetTargetType(elementType.MakeArrayType(rank));

                    break;
                }

            case ArgumentKind2.ByRef:
                {
                    result.SetTargetType(ReadType(data, ref offset, module, context).MakeByRefType());
                    break;
                }

            case ArgumentKind2.Pointer:
                {
                    result.SetTargetType(ReadType(data, ref offset, module, context).MakePointerType());
                    break;
                }

            case ArgumentKind2.SZArray:
                {
                    result.SetTargetType(ReadType(data, ref offset, module, context).MakeArrayType());
                    break;
                }

            case ArgumentKind2.ValueType:
            case ArgumentKind2.Class:
                {
                    Token2 token = ReadTypeToken(data, ref offset);

                    result.SetTargetType(module.ResolveTypeReference(token, context));
                    break;
                }

            case ArgumentKind2.CModOptional:
                {
                    // A modifier met here is resolved and then dropped, so the result is just the
                    // type it modifies.
                    Token2 token = ReadTypeToken(data, ref offset);

                    module.ResolveTypeReference(token, context);

                    result.SetTargetType(ReadType(data, ref offset, module, context));
                    break;
                }

            case ArgumentKind2.CModRequired:
                {
                    Token2 token = ReadTypeToken(data, ref offset);

                    module.ResolveTypeReference(token, context);

                    result.SetTargetType(ReadType(data, ref offset, module, context));
                    break;
                }

            case ArgumentKind2.GenericInstance:
                {
                    // The generic definition is read with no context, and only the type arguments
                    // are bound against the caller's generic context. For example, List<!0> in a
                    // context whose first type argument is int yields List<int>.
                    System.Type genericType = ReadType(data, ref offset, module, null);

                    System.Type[] typeArguments = new System.Type[ReadCompressedInt(data, ref offset)];

                    for (int i = 0; i < typeArguments.Length; i++)
                    {
                        typeArguments[i] = ReadType(data, ref offset, module, context);
                    }

                    result.SetTargetType(genericType.MakeGenericType(typeArguments));
                    break;
                }

            case ArgumentKind2.MVar:
                {
                    // MVar indexes the method's generic arguments and Var indexes the type's. A
                    // context lacking the needed set throws ArgumentException before any indexing.
                    int index = ReadCompressedInt(data, ref offset);

                    if (GenericArgumentSet.LacksMethodArguments(context))
                    {
                        throw new ArgumentException(ErrorMessages.MissingGenericArguments());
                    }

                    result.SetTargetType(context.GetMethodArguments()[index]);
                    break;
                }

            case ArgumentKind2.Var:
                {
                    int index = ReadCompressedInt(data, ref offset);

                    if (GenericArgumentSet.LacksTypeArguments(context))
                    {
                        throw new ArgumentException(ErrorMessages.MissingGenericArguments());
                    }

                    result.SetTargetType(context.GetTypeArguments()[index]);
                    break;
                }

            case ArgumentKind2.FunctionPointer:
                {
                    // The nested signature is read in full only to move the offset past it. Every
                    // function pointer resolves to the host's IntPtr type.
                    ReadSignatureHeader(data, ref offset);

                    int parameterCount = ReadCompressedInt(data, ref offset);

                    ReadType(data, ref offset, module, context); // return type

                    for (int i = 0; i < parameterCount; i++)
                    {
                        ReadType(data, ref offset, module, context);
                    }

                    result.SetTargetType(module.GetHost().GetTypeByReference(ArgumentKind2.IntPtr));
                    break;
                }

            case ArgumentKind2.TypedByRef:
                {
                    // The typed-reference type is found by name, which requires the host to be an
                    // AssemblyLoaderBase. Any other host makes the cast throw
                    // InvalidCastException.
                    result.SetTargetType(((AssemblyLoaderBase)module.GetHost()).GetTypeFromName(StringTable4.GetString(-661685362)));
                    break;
                }

            case ArgumentKind2.Pinned:
                {
                    // Pinned only marks the result; the pinned type itself follows and is read
                    // normally.
                    result.SetIsFlagged(true);
                    result.SetTargetType(ReadType(data, ref offset, module, context));
                    break;
                }

            default:
                throw new ArgumentException(ErrorMessages.UnknownElementType());
        }

        return result;
    }

    /// <summary>
    /// Decodes a compressed unsigned integer. A lead byte 0xxxxxxx holds 0 to 0x7F in one byte,
    /// 10xxxxxx starts a two-byte value up to 0x3FFF, and 110xxxxx starts a four-byte value up to
    /// 0x1FFFFFFF. Any other lead byte throws. For example, 0x81 0x23 gives (0x01 &lt;&lt; 8) |
    /// 0x23 = 291 and advances offset by 2. Running past the end of the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    internal static int ReadCompressedInt(byte[] data, ref int offset)
    {
        int n;

        if ((data[offset] & 0x80) == 0)
        {
            n = data[offset];

            offset += 1;
        }
        else if ((data[offset] & 0xC0) == 0x80)
        {
            n = (((int)data[offset] & 0x3F) << 8) | (int)data[offset + 1];

            offset += 2;
        }
        else if ((data[offset] & 0xE0) == 0xC0)
        {
            n = (((int)data[offset] & 0x1F) << 24) | ((int)data[offset + 1] << 16) | ((int)data[offset + 2] << 8) | (int)data[offset + 3];

            offset += 4;
        }
        else
            throw new ArgumentException(ErrorMessages.BadSignatureFormat());

        return n;
    }

    internal static Token2 ReadTypeToken(byte[] data, ref int offset)
    {
        int n = ReadCompressedInt(data, ref offset);

        // The value is a coded index: its low two bits pick an entry of TypeTokenTables and the
        // remaining bits give the row. For example, n = 0x49 selects entry 1 with row 18.
        int tableIndex = TypeTokenTables[n & 3];

        return MetadataTokenConverter.ToToken(Combine(n >> 2, tableIndex));
    }

    /// <summary>
    /// Indexed only by a coded index's low two bits, so entries 0 to 3 are the reachable ones.
    /// </summary>
    private static readonly int[] TypeTokenTables;

    /// <summary>
    /// Encodes the specified type.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <returns>Compact encoding of the type.</returns>
    internal static ArgumentKind2 GetElementType(System.Type type)
    {
        // Enums are encoded as their underlying type, and every array, whatever its rank, as
        // SZArray. Any other type must be found in ElementTypeTable or ArgumentException is
        // thrown.
        if (type.IsEnum)
        {
            return GetElementType(AttributedModule.GetEnumValueType(type));
        }

        if (type.IsArray)
        {
            return ArgumentKind2.SZArray;
        }

        ArgumentKind2 kind;

        if (ElementTypeTable.TryGetElementType(type, out kind))
        {
            return kind;
        }

        throw new ArgumentException(ErrorMessages.UnsupportedType());
    }

    /// <summary>
    /// Expects data to hold exactly one method signature: decoding starts at offset 0, and any
    /// bytes left after the last parameter throw.
    /// </summary>
    internal static CallSignature ReadMethodSignature(byte[] data, AttributedModule module, GenericArgumentSet context)
    {
        CallSignature signature = new CallSignature();

        signature.SetReturnType(new MemberBinding2());

        signature.SetGenericParameterCount(0);

        int offset = 0; // offset in the data

        // load call conv
        signature.SetCallingConvention(ReadSignatureHeader(data, ref offset));

        bool hasExplicitThis = (signature.GetCallingConvention() & CallConvFlags.ExplicitThis) != 0;

        // if this is a generic method
        if ((signature.GetCallingConvention() & CallConvFlags.Generic) != 0)
        {
            // A generic method extends the context with this many method arguments, so MVar
            // elements in the return and parameter types can resolve. A count of zero or less is
            // rejected.
            int genericParameterCount = ReadCompressedInt(data, ref offset);

            if (genericParameterCount <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, StringTable4.GetString(-662454769), ErrorMessages.BadSignatureFormat(), ErrorMessages.InvalidGenericArgumentCount()));
            }

            context = context.WithMethodArgumentCount(genericParameterCount);

            signature.SetGenericParameterCount(genericParameterCount);
        }

        // numPars
        int parameterCount = ReadCompressedInt(data, ref offset);

        // Load ret type

        bool nested = false;

        // ReadModifiers returns null when no modifiers are present, so the return type's signature
        // may be null.
        TypeSignature2 modifiers = ReadModifiers(data, ref offset, module, context);

        signature.SetReturnType(ReadTypeSignature(data, ref offset, module, context, nested));

        signature.GetReturnType().SetSignature(modifiers);

        // With ExplicitThis, the first counted parameter is the this type; it is read, discarded
        // and removed from the count. For example, a count of 3 leaves two parameters.
        if (hasExplicitThis)
        {
            ReadType(data, ref offset, module, context);

            parameterCount--;
        }

        signature.SetParameters(new MemberBinding2[parameterCount]);

        // Load arg types
        for (int i = 0; i < parameterCount; i++)
        {
            modifiers = ReadModifiers(data, ref offset, module, context);

            signature.GetParameters()[i] = ReadTypeSignature(data, ref offset, module, context, nested);
            signature.GetParameters()[i].SetSignature(modifiers);
        }

        if (offset != data.Length)
        {
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, StringTable4.GetString(-662454769), ErrorMessages.BadSignatureFormat(), ErrorMessages.TrailingSignatureData()));
        }

        return signature;
    }

    /// <summary>
    /// Converts <see cref="CallConvFlags"/> to <see cref="CallingConventions"/>.
    /// </summary>
    /// <param name="callConv">Calling conventions.</param>
    /// <returns>The corresponding <see cref="CallingConventions"/>.</returns>
    public static CallingConventions ToCallingConventions(CallConvFlags callConv)
    {
        CallingConventions result;

        // Only the masked kind decides VarArgs, and every other kind maps to Standard. HasThis and
        // ExplicitThis are then added independently of that choice.
        if ((callConv & CallConvFlags.Mask) == CallConvFlags.VarArg)
        {
            result = CallingConventions.VarArgs;
        }
        else
        {
            result = CallingConventions.Standard;
        }

        if ((callConv & CallConvFlags.HasThis) != 0)
        {
            result |= CallingConventions.HasThis;
        }

        if ((callConv & CallConvFlags.ExplicitThis) != 0)
        {
            result |= CallingConventions.ExplicitThis;
        }

        return result;
    }

    internal static bool MatchesCallingConvention(System.Reflection.MethodBase method, CallingConventions callConv)
    {
        if ((callConv & CallingConventions.Any) != 0)
        {
            return true;
        }

        if ((callConv & CallingConventions.VarArgs) != 0 && (method.CallingConvention & CallingConventions.VarArgs) == 0)
        {
            return false;
        }

        if ((callConv & CallingConventions.Standard) != 0 &&
            (method.CallingConvention & CallingConventions.Standard) == 0)
        {
            return false;
        }

        return true;
    }

    internal static bool HasGenericArgumentCount(System.Reflection.MethodInfo method, int count)
    {
        // A non-generic method counts as zero, so a count of 0 matches exactly the non-generic
        // methods.
        int actual = 0;

        if (method.IsGenericMethod)
        {
            actual = method.GetGenericArguments().Length;
        }

        return actual == count;
    }

    /// <summary>
    /// Determines whether the parameter is of the specified type.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="parameter">Parameter.</param>
    /// <returns>True if the parameter type equals <paramref name="type"/>, otherwise false.</returns>
    public static bool IsParameterOfType(this System.Type type, ParameterInfo parameter)
    {
        // Uses exact type equality, so a ByRef or derived parameter type does not match. For
        // example, int does not match an out int parameter, whose type is Int32&.
        return type.Equals(parameter.ParameterType);
    }

    /// <summary>
    /// OR merges the two correctly only when the table value's set bits all lie above the row's
    /// bits; overlapping bits would blend them.
    /// </summary>
    private static int Combine(int value, int table)
    {
        int result = value | table;

        return result;
    }

    #endregion

    public static partial class ElementTypeTable
    {
        /// <summary>
        /// Keys compare ordinally, so lookups are case-sensitive and culture-independent.
        /// </summary>
        private static readonly Dictionary<string, ArgumentKind2> Map = new Dictionary<string, ArgumentKind2>(StringComparer.Ordinal)
        {
            { StringTable4.GetString(-662213617), ArgumentKind2.Boolean },
            { StringTable4.GetString(-662020742), ArgumentKind2.Char },
            { StringTable4.GetString(-662020618), ArgumentKind2.SByte },
            { StringTable4.GetString(-662020780), ArgumentKind2.Byte },
            { StringTable4.GetString(-662020639), ArgumentKind2.Int16 },
            { StringTable4.GetString(-662020643), ArgumentKind2.UInt16 },
            { StringTable4.GetString(-662231675), ArgumentKind2.Int32 },
            { StringTable4.GetString(-662231617), ArgumentKind2.UInt32 },
            { StringTable4.GetString(-662231638), ArgumentKind2.Int64 },
            { StringTable4.GetString(-662231485), ArgumentKind2.UInt64 },
            { StringTable4.GetString(-662020663), ArgumentKind2.Single },
            { StringTable4.GetString(-662020827), ArgumentKind2.Double },
            { StringTable4.GetString(-662231465), ArgumentKind2.IntPtr },
            { StringTable4.GetString(-662231429), ArgumentKind2.UIntPtr },
            { StringTable4.GetString(-661716152), ArgumentKind2.SZArray },
            { StringTable4.GetString(-662414121), ArgumentKind2.String },
            { StringTable4.GetString(-662414143), ArgumentKind2.SystemType },
            { StringTable4.GetString(-662213614), ArgumentKind2.Object },
        };
    }
}

internal sealed partial class GenericParameterContext : GenericArgumentSet
{
    /// <summary>
    /// module and ownerAddress are kept so WithMethodArgumentCount can later build method-parameter
    /// placeholders owned by ownerAddress.
    /// </summary>
    private readonly AttributedModule module;
    private readonly TenBlockAddress ownerAddress;

    #region Construction

    /// <summary>
    /// Constructs <see cref="GenericParameterContext"/>.
    /// </summary>
    /// <param name="module">Module.</param>
    /// <param name="type">Generic type.</param>
    /// <param name="ownerAddress">Owner address.</param>
    public GenericParameterContext(AttributedModule module, System.Type type, TenBlockAddress ownerAddress)
        : base(null, null)
    {
        this.module = module;
        this.ownerAddress = ownerAddress;
        // Each generic argument of the type is replaced by a placeholder that carries the type's
        // metadata token and its position. For example, a type with two parameters gets
        // placeholders 0 and 1.
        int count = type.GetGenericArguments().Length;

        System.Type[] rgTypes = new System.Type[count];

        Token2 token = MetadataTokenConverter.ToToken(type.MetadataToken);

        for (int i = 0; i < count; i++)
        {
            rgTypes[i] = new GenericParameterType(module, token, i);
        }

        this.SetTypeArguments(rgTypes);
    }

    #endregion

    public override GenericArgumentSet WithMethodArgumentCount(int count)
    {
        // Returns this context when the method-argument count already matches. Otherwise it builds
        // count placeholders owned by ownerAddress and returns a new context with the same type
        // arguments, leaving this one unchanged.
        if (count == this.GetMethodArguments().Length)
        {
            return this;
        }
        else
        {
            System.Type[] rgTypes = new System.Type[count];

            for (int i = 0; i < count; i++)
            {
                rgTypes[i] = new GenericParameterType(module, (Token2)ownerAddress, i);
            }

            return new GenericParameterContext(this.GetTypeArguments(), rgTypes);
        }
    }
}
