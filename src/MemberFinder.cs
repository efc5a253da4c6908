/*
 * Writes a text dump of one loaded metadata image to an OutputWriter, section by section, with the
 * DumpOptions bit flags choosing the sections. DumpFile and DumpReader are the static entry
 * points. They wrap the output in a PrefixedOutputWriter and call DumpCore, which builds a Project
 * from the reader, picks the entry-point token and runs Dump on a new instance. Dump either writes
 * table and heap summaries or walks the tables row by row. Nested writers such as
 * WriteTypeDefList, WriteCustomAttributeList and WriteBlobSignature call one another and share the
 * metadata context, the writer, the options and the running codeBytes total. Many flag writers
 * record the writer's written length first, so they can add a fallback word when no flag text was
 * produced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;

sealed partial class MemberFinder
{
    /// <summary>
    /// Source of the AssemblyContext read in the constructor, and of the member-reference lists
    /// that GetMemberReferences returns for an owner token in the field sections.
    /// </summary>
    readonly Project image;
    readonly AssemblyContext metadata;
    readonly OutputWriter writer;
    /// <summary>
    /// DumpOptions bit set, tested with masks all through the class. It is given once in the
    /// constructor and not changed by the shown code.
    /// </summary>
    DumpOptions options;
    /// <summary>
    /// Running byte total grown by WriteMethodSignatureDetails for attributes whose type name
    /// matches one fixed string. Each match adds the value blob's length plus 6, so a 20-byte blob
    /// adds 26. Dump prints the total after the detailed sections.
    /// </summary>
    int codeBytes;
    /// <summary>
    /// Entry-point method token set by DumpCore. It stays default when the image header has no
    /// MethodDef entry point. WriteTypeDefList compares each listed token against it to add a
    /// marker.
    /// </summary>
    SignatureReference currentType;
    readonly ILoggerFactory loggerFactory;
    /// <summary>
    /// Created on first use by GetLogger; it stays null until an attribute signature dump fails.
    /// </summary>
    ILogger logger;

    /// <summary>
    /// Only writer and image are null-checked. image must be checked before GetContext is called on
    /// it, and loggerFactory is first touched when GetLogger runs.
    /// </summary>
    public MemberFinder(Project image, OutputWriter writer, DumpOptions options, SignatureReference currentType, ILoggerFactory loggerFactory)
    {
        this.writer = writer ?? throw new ArgumentNullException(StringTable2.Get(1680867697));
        this.options = options;
        this.image = image ?? throw new ArgumentNullException(StringTable2.Get(1680867686));
        metadata = this.image.GetContext();
        this.currentType = currentType;
        this.loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Static and shared by every instance. ReadSerString reads it to choose the byte-by-byte UTF-8
    /// path when a declared string length exceeds the bytes left.
    /// </summary>
    static bool preferBufferedUtf8 = true;

    /// <summary>
    /// Token for row 1 of the table that the shown code resolves as a type definition. Dump checks
    /// that the row exists before resolving it to list the global members.
    /// </summary>
    static readonly AttributeReference moduleRow = ArrayRankLimits.CreateTypeDefinition(1);

    /// <summary>
    /// 34 display names indexed by an element-type byte. AppendTypeSignature rejects a first byte
    /// of 34 or more before indexing. FormatConstant checks the kind against Length and falls back
    /// to a hex code.
    /// </summary>
    static readonly string[] elementTypeNames = new string[]
    {
        StringTable2.Get(1680867691), StringTable2.Get(1680867473), StringTable2.Get(1680867462), StringTable2.Get(1680867464),
        StringTable2.Get(1680867517), StringTable2.Get(1680867492), StringTable2.Get(1680867498), StringTable2.Get(1680867537),
        StringTable2.Get(1680867527), StringTable2.Get(1680867534), StringTable2.Get(1680867572), StringTable2.Get(1680867579),
        StringTable2.Get(1680867553), StringTable2.Get(1680867560), StringTable2.Get(1680867359), StringTable2.Get(1680867330),
        StringTable2.Get(1680867336), StringTable2.Get(1680867388), StringTable2.Get(1680867371), StringTable2.Get(1680867423),
        StringTable2.Get(1680867397), StringTable2.Get(1680867447), StringTable2.Get(1680867429), StringTable2.Get(1680868244),
        StringTable2.Get(1680927200), StringTable2.Get(1680868227), StringTable2.Get(1680868235), StringTable2.Get(1680868275),
        StringTable2.Get(1680868263), StringTable2.Get(1680868266), StringTable2.Get(1680868316), StringTable2.Get(1680868289),
        StringTable2.Get(1680868337), StringTable2.Get(1680868322)
    };

    /// <summary>
    /// 16 names indexed by the low four bits of a calling-convention byte (value &amp; 15), so any
    /// byte maps to an entry. The last four entries share one string handle.
    /// </summary>
    static readonly string[] callingConventionNames = new string[]
    {
        StringTable2.Get(1680868115), StringTable2.Get(1680868099), StringTable2.Get(1680868105), StringTable2.Get(1680868153),
        StringTable2.Get(1680868136), StringTable2.Get(1680868167), StringTable2.Get(1680868168), StringTable2.Get(1680868218),
        StringTable2.Get(1680868201), StringTable2.Get(1680867992), StringTable2.Get(1680868022), StringTable2.Get(1680868002),
        StringTable2.Get(1680868061), StringTable2.Get(1680868061), StringTable2.Get(1680868061), StringTable2.Get(1680868061)
    };

    /// <summary>
    /// 46 names indexed by each compressed value that TryWriteMarshalDescriptor reads as an entry
    /// kind; a value of 46 or more makes that method return false.
    /// </summary>
    static readonly string[] ilOpcodeNames = new string[]
    {
        StringTable2.Get(1680868045), StringTable2.Get(1680868074), StringTable2.Get(1680867894), StringTable2.Get(1680867884),
        StringTable2.Get(1680867911), StringTable2.Get(1680867954), StringTable2.Get(1680867949), StringTable2.Get(1680899480),
        StringTable2.Get(1680899507), StringTable2.Get(1680899502), StringTable2.Get(1680899545), StringTable2.Get(1680899572),
        StringTable2.Get(1680899567), StringTable2.Get(1680899354), StringTable2.Get(1680899363), StringTable2.Get(1680899404),
        StringTable2.Get(1680899425), StringTable2.Get(1680899214), StringTable2.Get(1680899287), StringTable2.Get(1680899315),
        StringTable2.Get(1680899308), StringTable2.Get(1680899076), StringTable2.Get(1680899131), StringTable2.Get(1680899154),
        StringTable2.Get(1680899185), StringTable2.Get(1680899992), StringTable2.Get(1680900029), StringTable2.Get(1680900049),
        StringTable2.Get(1680900040), StringTable2.Get(1680900065), StringTable2.Get(1680899845), StringTable2.Get(1680899896),
        StringTable2.Get(1680899922), StringTable2.Get(1680899915), StringTable2.Get(1680899743), StringTable2.Get(1680899764),
        StringTable2.Get(1680899753), StringTable2.Get(1680899777), StringTable2.Get(1680899811), StringTable2.Get(1680899612),
        StringTable2.Get(1680899635), StringTable2.Get(1680899627), StringTable2.Get(1680899656), StringTable2.Get(1680899680),
        StringTable2.Get(1680898437), StringTable2.Get(1680898467)
    };

    /// <summary>
    /// Lazily creates the logger once and caches it in the logger field. Later calls reuse the same
    /// instance.
    /// </summary>
    ILogger GetLogger()
    {
        return logger ?? (logger = loggerFactory.CreateLogger(StringTable2.Get(1680898523)));
    }

    /// <summary>
    /// Writes the assembly manifest first when the Assembly flag is set. Any of the Csv, Headers,
    /// Raw, RawHeaps, Schema or Statistics flags then selects the table and heap summary branch.
    /// Without them, Dump writes the detailed row-by-row walk ending with the codeBytes total, and
    /// only then the unresolved externals.
    /// </summary>
    public void Dump()
    {
        if ((options & DumpOptions.Assembly) != 0)
            new AssemblySectionWriter(this, metadata).WriteAssemblyManifest();
        WriteLine(StringTable2.Get(1680898508));
        if ((options & (DumpOptions.Csv | DumpOptions.Headers | DumpOptions.Raw | DumpOptions.RawHeaps | DumpOptions.Schema | DumpOptions.Statistics)) != 0)
        {
            WriteTableSections();
        }
        else
        {
            WriteBanner();
            WriteModuleInfo();
            WriteLine(StringTable2.Get(1680898508));
            // The global-member sections are written only when row 1 of the type table resolves.
            // An image without that row skips straight to the per-table sections.
            if (NameResolver.Lookup(metadata, (CompactToken)moduleRow))
            {
                AttributeValue module = TypeRefHelpers.Resolve(moduleRow, metadata);
                WriteTypeDefinitions(module.GetSignatureReferences());
                // hasLayout is true when any bit under NodeFlags.LayoutMask is set in the row's
                // flags. WriteMethodDefList takes it as a parameter.
                WriteMethodDefinitions(module.GetMethods(), (module.GetFlags() & NodeFlags.LayoutMask) != 0);
                // A default LongToken is passed as the owner, so this lists the member references
                // that the Project groups under a nil owner.
                WriteFieldDefinitions(image.GetMemberReferences(default(LongToken)));
            }
            WriteTypeDefinitionsSection();
            WriteTypeSpecSection();
            WriteMethodSpecSection();
            WriteStandaloneSignatures();
            WriteEventMapSection();
            WritePropertyMapSection();
            WriteExtraSections();
            WriteUserStrings();
            // Printed after all detailed sections because the count only grows while custom
            // attribute lists are written inside them.
            Write(string.Format(StringTable2.Get(1680898314), codeBytes));
        }
        WriteLine(StringTable2.Get(1680898508));
        if ((options & DumpOptions.UnresolvedExternals) != 0)
            WriteUnresolvedExternals();
        WriteLine(StringTable2.Get(1680898508));
        if ((options & DumpOptions.Validate) != 0)
            throw new NotSupportedException(StringTable2.Get(1680898385));
        WriteLine(StringTable2.Get(1680898508));
    }

    /// <summary>
    /// With NoLogo clear, writes the metadata root version string, but only when it starts with a
    /// fixed prefix under ordinal, case-sensitive comparison.
    /// </summary>
    public void WriteBanner()
    {
        if ((options & DumpOptions.NoLogo) == 0)
        {
            string version = metadata.GetMetadataRoot().GetVersionString();
            if (version.StartsWith(StringTable2.Get(1680898406), StringComparison.Ordinal))
                WriteLine(version);
        }
    }

    public void WriteModuleInfo()
    {
        // A missing module row is reported through ThrowBadImage with error code -1. That appends
        // a code line and the Win32Exception message to the BadImageFormatException text.
        if (!NameResolver.Lookup(metadata, (CompactToken)LongToken.Module))
        {
            ThrowBadImage(StringTable2.Get(1680898232), -1);
            return;
        }
        ModuleInfo module = metadata.GetModule();
        string name = NameResolver.Lookup(module.GetName(), metadata) ?? string.Empty;
        WriteLine(StringTable2.Get(1680898268) + name);
        if ((options & DumpOptions.NoLogo) == 0)
        {
            Write(StringTable2.Get(1680898249));
            // The module MVID is written only without NoLogo, formatted with a fixed format string
            // and upper-cased invariantly.
            WriteLine(TypeRefHelpers.Resolve(module.GetMvid(), metadata).ToString(StringTable2.Get(1680874135)).ToUpperInvariant());
        }
        WriteCustomAttributeList(LongToken.Module, StringTable2.Get(1680881220));
    }

    /// <summary>
    /// Writes a heading and a divider, then the list from WriteTypeDefList, then a blank line. The
    /// two sections below follow the same pattern.
    /// </summary>
    public void WriteTypeDefinitions(IEnumerable<SignatureReference> methods)
    {
        WriteLine(StringTable2.Get(1680898278));
        WriteLine(StringTable2.Get(1680868438));
        WriteTypeDefList(methods);
        WriteLine(string.Empty);
    }

    public void WriteMethodDefinitions(IEnumerable<MethodDefinition> methods, bool hasLayout)
    {
        WriteLine(StringTable2.Get(1680898079));
        WriteLine(StringTable2.Get(1680868438));
        WriteMethodDefList(methods, true, hasLayout);
        WriteLine(string.Empty);
    }

    public void WriteFieldDefinitions(IEnumerable<SignatureCommon> fields)
    {
        WriteLine(StringTable2.Get(1680898059));
        WriteLine(StringTable2.Get(1680868438));
        WriteFieldList(fields, string.Empty);
        WriteLine(string.Empty);
    }

    /// <summary>
    /// Writes one type row: its header, indexed items, method list (without RVA), the other member
    /// lists, links, interface implementations, generic parameters and custom attributes, in that
    /// order.
    /// </summary>
    public void WriteTypeDetails(AttributeReference type)
    {
        AttributeValue row = TypeRefHelpers.Resolve(type, metadata);
        WriteTypeReferenceDetails(type);
        WriteParameters(row.GetIndexedItems(), StringTable2.Get(1680881220));
        WriteMethodDefList(row.GetMethods(), false, (row.GetFlags() & NodeFlags.LayoutMask) != 0);
        WriteTypeDefList(row.GetSignatureReferences());
        WriteEventDefinitions(row.GetEvents());
        WritePropertyDefinitions(row.GetProperties());
        WriteTypeLinks(row.GetTypeLinks());
        WriteInterfaceImplementations((LongToken)type, string.Empty);
        WriteGenericParameters(type, row.GetByteCounters());
        WriteCustomAttributeList((LongToken)type, StringTable2.Get(1680881220));
    }

    public void WriteTypeReferenceDetails(AttributeReference type)
    {
        // The qualified name comes from FormatQualifiedName, so an empty namespace gives the bare
        // name without a separator.
        AttributeValue row = TypeRefHelpers.Resolve(type, metadata);
        string name = FormatQualifiedName(row.GetNamespace(), row.GetName());
        WriteLine(string.Format(StringTable2.Get(1680898083), name, TypeRefHelpers.Resolve(type)));
        NodeFlags flags = row.GetFlags();
        WriteLine(string.Format(StringTable2.Get(1680868908), FormatMethodFlags(flags), (uint)flags));
        LongToken baseType = row.GetBaseType();
        // A nil base token is replaced by a default SubjectReference before it is formatted, so
        // all three formatters on the next line receive that value.
        if (baseType.IsNil())
            baseType = (LongToken)default(SubjectReference);
        WriteLine(string.Format(StringTable2.Get(1680898114), TypeRefHelpers.Resolve(baseType), DescribeElementKind(baseType), DescribeToken(baseType)));
        // Layout packing and size appear only when the row has a layout entry.
        if (row.TryGetLayout(out ClassLayout layout))
            WriteLine(string.Format(StringTable2.Get(1680898158), layout.GetPackingSize(), layout.GetSize()));
        // For nested types, a non-nil declaring type is written with its name and resolved value
        // and the method returns. A nil one gets a fixed line instead.
        if (TypeFlagHelpers.IsNested(flags))
        {
            AttributeReference declaringType = row.GetDeclaringType();
            if (!declaringType.IsNil())
            {
                string declaringName = DescribeToken((LongToken)declaringType);
                WriteLine(string.Format(StringTable2.Get(1680898997), declaringName, TypeRefHelpers.Resolve(declaringType)));
                return;
            }
            WriteLine(StringTable2.Get(1680899024));
        }
    }

    /// <summary>
    /// Writes the row's resolved value and name, or an empty name when the name handle does not
    /// resolve, then its custom attributes.
    /// </summary>
    public void WriteEventDetails(EventMapEntry entry)
    {
        EventMapRow row = TypeRefHelpers.Resolve(entry, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680899050), TypeRefHelpers.Resolve(entry), name));
        WriteCustomAttributeList((LongToken)entry, StringTable2.Get(1680898824));
    }

    /// <summary>
    /// An empty signature blob gets the same fixed line that other writers use for a missing
    /// signature, instead of a signature dump.
    /// </summary>
    public void WriteMethodSemantics(PropertyMapEntry entry)
    {
        PropertyMapRow row = TypeRefHelpers.Resolve(entry, metadata);
        Cursor signature = TypeRefHelpers.ReadBlob(row.GetSignature(), metadata);
        if (signature.GetLength() != 0)
        {
            WriteBlobSignature(signature, string.Empty);
            return;
        }
        WriteLine(StringTable2.Get(1680898879));
    }

    /// <summary>
    /// Gives an empty string for nil tokens and resolved names for TypeDef and TypeRef. TypeSpec
    /// tokens and every other table get fixed texts.
    /// </summary>
    public string DescribeToken(LongToken token)
    {
        if (!token.IsNil())
        {
            if (token.GetTable() == AttributeTarget.TypeDef)
                return FormatTypeName((AttributeReference)token);
            if (token.GetTable() == AttributeTarget.TypeRef)
                return FormatTypeRefName((SubjectReference)token);
            if (token.GetTable() == AttributeTarget.TypeSpec)
                return StringTable2.Get(1680898908);
            return StringTable2.Get(1680898891);
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns a placeholder when the row does not exist or its name does not resolve. When the
    /// namespace does not resolve (null) the name is returned alone. Unlike FormatQualifiedName, an
    /// empty but non-null namespace still gets the separator.
    /// </summary>
    public string FormatTypeName(AttributeReference type)
    {
        if (!NameResolver.Lookup(metadata, (CompactToken)type))
            return StringTable2.Get(1680898914);
        AttributeValue row = TypeRefHelpers.Resolve(type, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata);
        if (name == null)
            return StringTable2.Get(1680898914);
        string ns = NameResolver.Lookup(row.GetNamespace(), metadata);
        if (ns == null)
            return name;
        return ns + StringTable2.Get(1680916281) + name;
    }

    /// <summary>
    /// Same rules as FormatTypeName for type references, with its own placeholder text for an
    /// unresolvable row or name.
    /// </summary>
    public string FormatTypeRefName(SubjectReference reference)
    {
        string unknown = StringTable2.Get(1680898714);
        if (!NameResolver.Lookup(metadata, (CompactToken)reference))
            return unknown;
        AttributeSet row = TypeRefHelpers.Resolve(reference, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata);
        if (name == null)
            return unknown;
        string ns = NameResolver.Lookup(row.GetNamespace(), metadata);
        if (ns == null)
            return name;
        return ns + StringTable2.Get(1680916281) + name;
    }

    /// <summary>
    /// Each of the three tables is cast to the handle type its helper expects. Nil gives an empty
    /// string, and other tables give a fixed text. The event and property writers append this to
    /// their accessor lines.
    /// </summary>
    public string FormatTokenName(LongToken token)
    {
        if (token.IsNil())
            return string.Empty;
        string name;
        switch (token.GetTable())
        {
            case AttributeTarget.MethodDef:
                name = TypeDefName((SignatureReference)token);
                break;
            case AttributeTarget.Field:
                name = MethodName((MethodDefinition)token);
                break;
            case AttributeTarget.MemberRef:
                name = FieldName((SignatureCommon)token);
                break;
            default:
                name = StringTable2.Get(1680898891);
                break;
        }
        return name;
    }

    /// <summary>
    /// Each of these three helpers resolves the handle's row and looks up its name, returning an
    /// empty string instead of null when the lookup fails.
    /// </summary>
    public string FieldName(SignatureCommon field)
    {
        return NameResolver.Lookup(TypeRefHelpers.Resolve(field, metadata).GetName(), metadata) ?? string.Empty;
    }

    public string TypeDefName(SignatureReference method)
    {
        return NameResolver.Lookup(TypeRefHelpers.ResolveSection(method, metadata).GetName(), metadata) ?? string.Empty;
    }

    public string MethodName(MethodDefinition method)
    {
        return NameResolver.Lookup(TypeRefHelpers.Resolve(method, metadata).GetName(), metadata) ?? string.Empty;
    }

    /// <summary>
    /// Each switch adds at most one text for its bit group (visibility, layout, semantics, string
    /// format). Single-bit flags then add one text each, in a fixed order. When nothing was
    /// appended, a fallback text is returned, so the result is never empty.
    /// </summary>
    public static string FormatMethodFlags(NodeFlags flags)
    {
        var sb = new StringBuilder();
        switch (TypeFlagHelpers.GetVisibility(flags))
        {
            case NodeFlags.NotPublic:
                sb.Append(StringTable2.Get(1680898738));
                break;
            case NodeFlags.Public:
                sb.Append(StringTable2.Get(1680867763));
                break;
            case NodeFlags.NestedPublic:
                sb.Append(StringTable2.Get(1680898735));
                break;
            case NodeFlags.NestedPrivate:
                sb.Append(StringTable2.Get(1680898777));
                break;
            case NodeFlags.NestedFamily:
                sb.Append(StringTable2.Get(1680898802));
                break;
            case NodeFlags.NestedAssembly:
                sb.Append(StringTable2.Get(1680898796));
                break;
            case NodeFlags.NestedFamAndAssem:
                sb.Append(StringTable2.Get(1680898564));
                break;
            case NodeFlags.NestedFamOrAssem:
                sb.Append(StringTable2.Get(1680898617));
                break;
        }
        switch (TypeFlagHelpers.GetLayout(flags))
        {
            case NodeFlags.AutoLayout:
                sb.Append(StringTable2.Get(1680898655));
                break;
            case NodeFlags.SequentialLayout:
                sb.Append(StringTable2.Get(1680898635));
                break;
            case NodeFlags.ExplicitLayout:
                sb.Append(StringTable2.Get(1680898657));
                break;
        }
        switch (TypeFlagHelpers.GetSemantics(flags))
        {
            case NodeFlags.Class:
                sb.Append(StringTable2.Get(1680897433));
                break;
            case NodeFlags.Interface:
                sb.Append(StringTable2.Get(1680897418));
                break;
        }
        if ((flags & NodeFlags.Abstract) != 0)
            sb.Append(StringTable2.Get(1680897447));
        if ((flags & NodeFlags.Sealed) != 0)
            sb.Append(StringTable2.Get(1680897493));
        if ((flags & NodeFlags.SpecialName) != 0)
            sb.Append(StringTable2.Get(1680897477));
        if ((flags & NodeFlags.Import) != 0)
            sb.Append(StringTable2.Get(1680897520));
        if ((flags & NodeFlags.Serializable) != 0)
            sb.Append(StringTable2.Get(1680897504));
        switch (TypeFlagHelpers.GetStringFormat(flags))
        {
            case NodeFlags.AnsiClass:
                sb.Append(StringTable2.Get(1680897306));
                break;
            case NodeFlags.UnicodeClass:
                sb.Append(StringTable2.Get(1680897335));
                break;
            case NodeFlags.AutoClass:
                sb.Append(StringTable2.Get(1680897313));
                break;
        }
        if ((flags & NodeFlags.BeforeFieldInit) != 0)
            sb.Append(StringTable2.Get(1680897374));
        if ((flags & NodeFlags.Forwarder) != 0)
            sb.Append(StringTable2.Get(1680897397));
        if ((flags & NodeFlags.RTSpecialName) != 0)
            sb.Append(StringTable2.Get(1680897378));
        if ((flags & NodeFlags.HasSecurity) != 0)
            sb.Append(StringTable2.Get(1680897179));
        if ((flags & NodeFlags.WindowsRuntime) != 0)
            sb.Append(StringTable2.Get(1680869122));
        if (sb.Length == 0)
            sb.Append(StringTable2.Get(1680869178));
        return sb.ToString();
    }

    public void WriteTypeRefInfo(SubjectReference reference)
    {
        // Writes the resolved token, the resolution scope value, the namespace-qualified name and
        // the reference's custom attributes.
        AttributeSet row = TypeRefHelpers.Resolve(reference, metadata);
        WriteLine(string.Format(StringTable2.Get(1680897206), TypeRefHelpers.Resolve(reference)));
        WriteLine(string.Format(StringTable2.Get(1680897236), TypeRefHelpers.Resolve(row.GetResolutionScope())));
        string name = FormatQualifiedName(row.GetNamespace(), row.GetName());
        WriteLine(StringTable2.Get(1680897266) + name);
        WriteCustomAttributeList((LongToken)reference, StringTable2.Get(1680881220));
    }

    /// <summary>
    /// start holds the blob position before FormatTypeSignature moves signature forward, and the
    /// hex dump is given start so it covers the whole blob. The text is written only after parsing
    /// succeeds. A parse exception therefore writes nothing, and the empty catch also hides
    /// hex-dump failures.
    /// </summary>
    public void WriteMemberRefDetails(TokenHandle27 typeSpec, string indent)
    {
        LayoutSnapshot row = TypeRefHelpers.Resolve(typeSpec, metadata);
        Cursor signature = TypeRefHelpers.ReadBlob(row.GetSignature(), metadata);
        if (signature.GetLength() != 0)
        {
            Cursor start = signature;
            try
            {
                string text = FormatTypeSignature(ref signature);
                Write(indent);
                Write(StringTable2.Get(1680897256));
                WriteLine(text);
                if ((options & DumpOptions.Hex) != 0)
                    WriteHexDump(indent + StringTable2.Get(1680897030), start, false, 24);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Writes the resolved method token, then decodes the instantiation blob with
    /// WriteBlobSignature at the same indent.
    /// </summary>
    public void WriteStandaloneSignature(StandaloneSignature signature, string indent)
    {
        StandaloneSignatureRow row = TypeRefHelpers.Resolve(signature, metadata);
        Write(indent);
        WriteLine(string.Format(StringTable2.Get(1680897077), TypeRefHelpers.Resolve(row.GetMethod())));
        WriteBlobSignature(TypeRefHelpers.ReadBlob(row.GetInstantiation(), metadata), indent);
    }

    /// <summary>
    /// Writes one custom attribute. It resolves the constructor, writes the owning type name and
    /// constructor signature, and adds to codeBytes for one type name. It then hex-dumps the value
    /// blob and decodes the fixed arguments by walking the constructor signature.
    /// </summary>
    public void WriteMethodSignatureDetails(SignerAttribute attribute, string indent)
    {
        SignedItem row = TypeRefHelpers.Resolve(attribute, metadata);
        Cursor value = TypeRefHelpers.ReadBlob(row.GetValue(), metadata);
        Write(indent);
        WriteLine(string.Format(StringTable2.Get(1680897066), TypeRefHelpers.Resolve(row.GetConstructor())));

        // After the branch below, constructor holds the parent type token rather than the method
        // token, for the type-name lookup that follows.
        LongToken constructor = row.GetConstructor();
        string constructorName = null;
        Cursor constructorSignature = default(Cursor);
        AttributeTarget table = constructor.GetTable();
        if (table == AttributeTarget.MethodDef)
        {
            SectionInfo2 method = TypeRefHelpers.ResolveSection((SignatureReference)constructor, metadata);
            constructorName = NameResolver.Lookup(method.GetName(), metadata) ?? string.Empty;
            constructorSignature = TypeRefHelpers.ReadBlob(method.GetSignature(), metadata);
            constructor = (LongToken)method.GetParent();
        }
        else if (table == AttributeTarget.MemberRef)
        {
            FieldRow memberRef = TypeRefHelpers.Resolve((SignatureCommon)constructor, metadata);
            constructorName = NameResolver.Lookup(memberRef.GetName(), metadata) ?? string.Empty;
            constructorSignature = TypeRefHelpers.ReadBlob(memberRef.GetSignature(), metadata);
            constructor = memberRef.GetParent();
        }

        Write(indent);
        Write(StringTable2.Get(1680897142));
        string typeName = null;
        // The table is read again from the parent. typeName stays null when the parent is neither
        // a TypeRef nor a TypeDef.
        table = constructor.GetTable();
        if (table == AttributeTarget.TypeRef)
            typeName = FormatTypeRefName((SubjectReference)constructor);
        else if (table == AttributeTarget.TypeDef)
            typeName = FormatTypeName((AttributeReference)constructor);
        Write(typeName);

        // The signature is dumped only when both a signature blob and a non-empty name exist. A
        // dump failure writes a fallback marker and logs the exception without stopping the
        // attribute output.
        if (constructorSignature.GetLength() > 0 && !string.IsNullOrEmpty(constructorName))
        {
            Write(StringTable2.Get(1680897129));
            try
            {
                SignatureDumper.Dump(constructorSignature, constructorName, (ITextAppender)writer, metadata);
            }
            catch (Exception exception)
            {
                Write(StringTable2.Get(1680897950));
                GetLogger().LogError(exception, StringTable2.Get(1680897920));
            }
        }

        bool isCodeBlock = false;
        // Compared by exact string equality against a fixed name. For a match, the value length
        // plus 6 is added, so a 10-byte value adds 16.
        if (string.Equals(StringTable2.Get(1680898004), typeName))
        {
            isCodeBlock = true;
            codeBytes += value.GetLength() + 6;
        }

        WriteLine(string.Empty);
        Write(indent);
        WriteLine(string.Format(StringTable2.Get(1680897998), value.GetLength()));
        WriteHexDump(indent + StringTable2.Get(1680898043), value, true, 16);

        if (isCodeBlock)
        {
            Write(indent);
            WriteLine(StringTable2.Get(1680898029));
            string text = null;
            // The text is read from textCursor, leaving value for the BlobReader below. A read
            // failure is swallowed and replaced by a fallback text.
            Cursor textCursor = value;
            try
            {
                text = AsnReader.ReadText(ref textCursor);
            }
            catch
            {
            }
            WriteLine(text ?? StringTable2.Get(1680897950));
        }

        // Decoding starts by reading the prolog from the value blob and skipping the
        // calling-convention byte in the signature. The parameter count and return type follow,
        // and arguments are printed only when the return type reads as Void.
        if (constructorSignature.GetLength() > 0)
        {
            Cursor signature = constructorSignature;
            var reader = new BlobReader(value);
            reader.ReadProlog();
            AsnReader.ReadCompressed(ref signature);
            int parameterCount = AsnReader.ReadCompressed(ref signature);
            var elementType = (ResolutionResult)(byte)AsnReader.ReadCompressed(ref signature);
            if (elementType == ResolutionResult.Void)
            {
                Write(indent);
                Write(StringTable2.Get(1680897817));
                try
                {
                    for (int i = 0; i < parameterCount; i++)
                    {
                        // Each parameter type comes from the signature. A boxed Object parameter
                        // has its real type byte stored in the value blob, and the while loop
                        // reads it from there.
                        elementType = (ResolutionResult)(byte)AsnReader.ReadCompressed(ref signature);
                        if (i != 0)
                            Write(StringTable2.Get(1680916207));
                        while (elementType == ResolutionResult.Object)
                            elementType = (ResolutionResult)reader.ReadByte();
                        // Integers are read unsigned whatever their declared sign, so an I2
                        // argument stored as FF FF prints as 65535. The 8-byte forms are printed
                        // in hex with a prefix.
                        switch (elementType)
                        {
                            case ResolutionResult.I1:
                            case ResolutionResult.U1:
                                Write(reader.ReadByte().ToString());
                                break;
                            case ResolutionResult.I2:
                            case ResolutionResult.U2:
                                Write(reader.ReadUInt16().ToString());
                                break;
                            case ResolutionResult.I4:
                            case ResolutionResult.U4:
                                Write(reader.ReadUInt32().ToString());
                                break;
                            case ResolutionResult.I8:
                            case ResolutionResult.U8:
                                Write(StringTable2.Get(1680928277));
                                Write(reader.ReadUInt64().ToString(StringTable2.Get(1680873387)));
                                break;
                            case ResolutionResult.R4:
                                Write(NumberFormatter.FormatSingle(reader.ReadSingle()));
                                break;
                            case ResolutionResult.R8:
                                Write(NumberFormatter.FormatDouble(reader.ReadDouble()));
                                break;
                            case ResolutionResult.String:
                                {
                                    string text = ReadSerString(reader);
                                    Write('"');
                                    Write(text);
                                    Write('"');
                                    break;
                                }
                            // The compressed value that follows Class in the signature is skipped
                            // before the serialized string is read from the value.
                            case ResolutionResult.Class:
                                {
                                    AsnReader.ReadCompressed(ref signature);
                                    string text = ReadSerString(reader);
                                    Write(StringTable2.Get(1680897845));
                                    Write(text);
                                    Write(')');
                                    break;
                                }
                            case ResolutionResult.SystemType:
                                {
                                    string text = ReadSerString(reader);
                                    Write(StringTable2.Get(1680897845));
                                    Write(text);
                                    Write(')');
                                    break;
                                }
                            // An unsupported type throws. The catch writes a marker and ends the
                            // argument list early, but the closing text on the following line is
                            // still written.
                            default:
                                throw new NotSupportedException();
                        }
                    }
                }
                catch
                {
                    Write(StringTable2.Get(1680897831));
                }
                WriteLine(StringTable2.Get(1680915998));
            }
        }
        WriteLine(string.Empty);
    }

    /// <summary>
    /// Reads a length-prefixed string at the BlobReader's position, and gives null without moving
    /// the reader when the length cannot be read. When the length exceeds the bytes left and
    /// preferBufferedUtf8 is set, it collects bytes up to a zero or the end and decodes them as
    /// UTF-8. With a length of 10 and 4 bytes left, at most 4 bytes are decoded. The advanced
    /// cursor is then stored back.
    /// </summary>
    static string ReadSerString(BlobReader reader)
    {
        Cursor data = reader.Data;
        if (!AsnReader.TryReadCompressed(ref data, out int length))
            return null;
        string text;
        if (preferBufferedUtf8 && data.GetRemaining() < length)
        {
            var buffer = new TreeNode(256);
            while (data.GetRemaining() > 0)
            {
                byte b = data.ReadByte();
                if (b == 0)
                    break;
                buffer.Add(b);
            }
            text = Encoding.UTF8.GetString(buffer.ToArray());
        }
        else
        {
            text = AsnReader.ReadCompressed(ref data, length);
        }
        reader.Data = data;
        return text;
    }

    /// <summary>
    /// Writes the owner type's description and the row's interface token with its table kind and
    /// name, then the item's custom attributes.
    /// </summary>
    public void WriteGenericParameter(AttributeReference type, ByteCounter item)
    {
        RegionKey row = TypeRefHelpers.Resolve(item, metadata);
        LongToken interfaceToken = row.GetInterface();
        WriteLine(StringTable2.Get(1680897886) + DescribeToken((LongToken)type));
        WriteLine(string.Format(StringTable2.Get(1680897865), TypeRefHelpers.Resolve(interfaceToken), DescribeElementKind(interfaceToken), DescribeToken(interfaceToken)));
        WriteCustomAttributeList((LongToken)item, StringTable2.Get(1680898824));
    }

    /// <summary>
    /// Maps the token's table to a fixed label, with a default label for any other table.
    /// </summary>
    public string DescribeElementKind(LongToken token)
    {
        string kind;
        switch (token.GetTable())
        {
            case AttributeTarget.TypeDef:
                kind = StringTable2.Get(1680897684);
                break;
            case AttributeTarget.InterfaceImpl:
                kind = StringTable2.Get(1680897670);
                break;
            case AttributeTarget.MethodDef:
                kind = StringTable2.Get(1680897714);
                break;
            case AttributeTarget.Field:
                kind = StringTable2.Get(1680897698);
                break;
            case AttributeTarget.TypeRef:
                kind = StringTable2.Get(1680897747);
                break;
            case AttributeTarget.MemberRef:
                kind = StringTable2.Get(1680897733);
                break;
            case AttributeTarget.CustomAttribute:
                kind = StringTable2.Get(1680897781);
                break;
            case AttributeTarget.Param:
                kind = StringTable2.Get(1680897775);
                break;
            case AttributeTarget.Property:
                kind = StringTable2.Get(1680897552);
                break;
            case AttributeTarget.Event:
                kind = StringTable2.Get(1680897537);
                break;
            case AttributeTarget.TypeSpec:
                kind = StringTable2.Get(1680897589);
                break;
            default:
                kind = StringTable2.Get(1680897574);
                break;
        }
        return kind;
    }

    /// <summary>
    /// The mark taken after the label is compared with the writer's length later. If no flag text
    /// was written in between, a fallback text is added. The raw flags print as the unsigned value
    /// of their low 16 bits.
    /// </summary>
    public void WriteTypeDefFlags(SignatureReference method)
    {
        SectionInfo2 row = TypeRefHelpers.ResolveSection(method, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680897629), name, TypeRefHelpers.Resolve(method)));
        Write(StringTable2.Get(1680897660));
        int mark = writer.GetWrittenLength();
        AccessorKind flags = row.GetFlags();
        switch (TypeDefFlagHelpers.GetAccess(flags))
        {
            case AccessorKind.Public:
                Write(StringTable2.Get(1680867763));
                break;
            case AccessorKind.Private:
                Write(StringTable2.Get(1680867747));
                break;
            case AccessorKind.Family:
                Write(StringTable2.Get(1680896407));
                break;
            case AccessorKind.Assembly:
                Write(StringTable2.Get(1680896391));
                break;
            case AccessorKind.FamAndAssem:
                Write(StringTable2.Get(1680896392));
                break;
            case AccessorKind.FamOrAssem:
                Write(StringTable2.Get(1680896419));
                break;
            case AccessorKind.CompilerControlled:
                Write(StringTable2.Get(1680896479));
                break;
        }
        if ((flags & AccessorKind.Static) != 0)
            Write(StringTable2.Get(1680896457));
        if ((flags & AccessorKind.Final) != 0)
            Write(StringTable2.Get(1680896505));
        if ((flags & AccessorKind.Virtual) != 0)
            Write(StringTable2.Get(1680896490));
        if ((flags & AccessorKind.HideBySig) != 0)
            Write(StringTable2.Get(1680896281));
        switch (TypeDefFlagHelpers.GetVtableLayout(flags))
        {
            case AccessorKind.ReuseSlot:
                Write(StringTable2.Get(1680896310));
                break;
            case AccessorKind.NewSlot:
                Write(StringTable2.Get(1680896291));
                break;
        }
        if ((flags & AccessorKind.Abstract) != 0)
            Write(StringTable2.Get(1680897447));
        if ((flags & AccessorKind.SpecialName) != 0)
            Write(StringTable2.Get(1680897477));
        if ((flags & AccessorKind.RTSpecialName) != 0)
            Write(StringTable2.Get(1680897378));
        if ((flags & AccessorKind.PinvokeImpl) != 0)
            Write(StringTable2.Get(1680896338));
        if ((flags & AccessorKind.UnmanagedExport) != 0)
            Write(StringTable2.Get(1680896333));
        if (writer.GetWrittenLength() == mark)
            Write(StringTable2.Get(1680869178));
        // These constructor markers come after the fallback check, so a row with no flag text gets
        // the fallback and can still get a marker.
        if (NamingRules.IsConstructor(flags, name))
            Write(StringTable2.Get(1680896356));
        if (NamingRules.IsClassConstructor(flags, name))
            Write(StringTable2.Get(1680896149));
        if ((flags & AccessorKind.HasSecurity) != 0)
            Write(StringTable2.Get(1680897179));
        if ((flags & AccessorKind.RequireSecObject) != 0)
            Write(StringTable2.Get(1680896133));
        WriteLine(string.Format(StringTable2.Get(1680869165), (uint)(ushort)flags));
        // The RVA line follows the flags, and the implementation flags then get the same
        // mark-and-fallback handling.
        WriteLine(string.Format(StringTable2.Get(1680896187), row.GetRva()));

        Write(StringTable2.Get(1680896222));
        mark = writer.GetWrittenLength();
        MethodImplFlags implFlags = row.GetImplFlags();
        switch (ImplFlagHelpers.GetCodeType(implFlags))
        {
            case MethodImplFlags.IL:
                Write(StringTable2.Get(1680896201));
                break;
            case MethodImplFlags.Native:
                Write(StringTable2.Get(1680896253));
                break;
            case MethodImplFlags.OPTIL:
                Write(StringTable2.Get(1680896237));
                break;
            case MethodImplFlags.Runtime:
                Write(StringTable2.Get(1680896030));
                break;
        }
        MethodImplFlags managed = ImplFlagHelpers.GetManaged(implFlags);
        if (managed == MethodImplFlags.Managed)
            Write(StringTable2.Get(1680896058));
        else if (managed == MethodImplFlags.Unmanaged)
            Write(StringTable2.Get(1680896013));
        if ((implFlags & MethodImplFlags.ForwardRef) != 0)
            Write(StringTable2.Get(1680896041));
        if ((implFlags & MethodImplFlags.PreserveSig) != 0)
            Write(StringTable2.Get(1680896069));
        if ((implFlags & MethodImplFlags.InternalCall) != 0)
            Write(StringTable2.Get(1680896112));
        if ((implFlags & MethodImplFlags.Synchronized) != 0)
            Write(StringTable2.Get(1680896106));
        if ((implFlags & MethodImplFlags.NoInlining) != 0)
            Write(StringTable2.Get(1680896900));
        if (mark == writer.GetWrittenLength())
            Write(StringTable2.Get(1680869178));
        // Here the raw value is sign-extended through short before it becomes uint, so a value
        // with bit 15 set, 0x8000, prints as 0xFFFF8000.
        WriteLine(string.Format(StringTable2.Get(1680869165), (uint)(short)implFlags));

        // A missing signature blob gets the fixed fallback line instead of a decode, and the
        // parameter rows always follow.
        Cursor signature = TypeRefHelpers.ReadBlob(row.GetSignature(), metadata);
        if (signature.GetLength() > 0)
            WriteBlobSignature(signature, string.Empty);
        else
            WriteLine(StringTable2.Get(1680898879));
        WriteParameters(row.GetIndexedItems(), StringTable2.Get(1680898824));
    }

    /// <summary>
    /// Same mark-and-fallback pattern as WriteTypeDefFlags. HasDefault both adds a flag text and,
    /// after the raw flags line, a line with the formatted constant from FormatConstant.
    /// </summary>
    public void WriteMethodDefFlags(MethodDefinition method)
    {
        MethodRow row = TypeRefHelpers.Resolve(method, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680896944), name, TypeRefHelpers.Resolve(method)));
        Write(StringTable2.Get(1680897660));
        MethodDefFlags flags = row.GetFlags();
        int mark = writer.GetWrittenLength();
        switch (MethodFlagHelpers.GetAccess(flags))
        {
            case MethodDefFlags.Public:
                Write(StringTable2.Get(1680867763));
                break;
            case MethodDefFlags.Private:
                Write(StringTable2.Get(1680867747));
                break;
            case MethodDefFlags.Family:
                Write(StringTable2.Get(1680896407));
                break;
            case MethodDefFlags.Assembly:
                Write(StringTable2.Get(1680896991));
                break;
            case MethodDefFlags.FamAndAssem:
                Write(StringTable2.Get(1680896392));
                break;
            case MethodDefFlags.FamOrAssem:
                Write(StringTable2.Get(1680896419));
                break;
            case MethodDefFlags.CompilerControlled:
                Write(StringTable2.Get(1680896479));
                break;
        }
        if ((flags & MethodDefFlags.Static) != 0)
            Write(StringTable2.Get(1680896457));
        if ((flags & MethodDefFlags.InitOnly) != 0)
            Write(StringTable2.Get(1680896973));
        if ((flags & MethodDefFlags.Literal) != 0)
            Write(StringTable2.Get(1680897019));
        if ((flags & MethodDefFlags.NotSerialized) != 0)
            Write(StringTable2.Get(1680897002));
        if ((flags & MethodDefFlags.SpecialName) != 0)
            Write(StringTable2.Get(1680897477));
        if ((flags & MethodDefFlags.RTSpecialName) != 0)
            Write(StringTable2.Get(1680897378));
        if ((flags & MethodDefFlags.PinvokeImpl) != 0)
            Write(StringTable2.Get(1680896338));
        bool hasDefault = (flags & MethodDefFlags.HasDefault) != 0;
        if (hasDefault)
            Write(StringTable2.Get(1680896771));
        if (writer.GetWrittenLength() == mark)
            Write(StringTable2.Get(1680869178));
        WriteLine(string.Format(StringTable2.Get(1680869165), (uint)(ushort)flags));
        if (hasDefault)
            WriteLine(string.Concat(StringTable2.Get(1680896831), FormatConstant(row.GetConstant())));
        Cursor signature = TypeRefHelpers.ReadBlob(row.GetSignature(), metadata);
        // With no signature blob the method returns after the fallback line, so nothing else
        // follows.
        if (signature.GetLength() == 0)
        {
            WriteLine(StringTable2.Get(1680898879));
            return;
        }
        WriteBlobSignature(signature, string.Empty);
    }

    /// <summary>
    /// Numbers entries from 1 and marks the entry matching currentType. Each entry then gets its
    /// flags, parameter spans, custom attributes, interface implementations and owned member
    /// references. Import details follow only when PinvokeImpl is set.
    /// </summary>
    public void WriteTypeDefList(IEnumerable<SignatureReference> methods)
    {
        int index = 1;
        foreach (SignatureReference method in methods)
        {
            Write(string.Format(StringTable2.Get(1680896811), index++, TypeRefHelpers.Resolve(method)));
            if (method == currentType)
                Write(StringTable2.Get(1680896846));
            WriteLine();
            WriteLine(StringTable2.Get(1680896891));
            SectionInfo2 row = TypeRefHelpers.ResolveSection(method, metadata);
            WriteTypeDefFlags(method);
            WriteCustomAttributes(row.GetSpans());
            WriteCustomAttributeList((LongToken)method, StringTable2.Get(1680898824));
            WriteInterfaceImplementations((LongToken)method, StringTable2.Get(1680881220));
            WriteFieldList(image.GetMemberReferences((LongToken)method), StringTable2.Get(1680881220));
            if ((row.GetFlags() & AccessorKind.PinvokeImpl) != 0)
                WriteMethodImplFlags(row.GetImplInfo());
            WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// withRva adds an RVA line, 0 when the row has none. The offset line appears only when
    /// GetOffset returns something other than -1.
    /// </summary>
    public void WriteMethodDefList(IEnumerable<MethodDefinition> methods, bool withRva, bool hasLayout)
    {
        int index = 1;
        foreach (MethodDefinition method in methods)
        {
            MethodRow row = TypeRefHelpers.Resolve(method, metadata);
            WriteLine(string.Format(StringTable2.Get(1680896700), index++, TypeRefHelpers.Resolve(method)));
            WriteLine(StringTable2.Get(1680896891));
            WriteMethodDefFlags(method);
            WriteCustomAttributeList((LongToken)method, StringTable2.Get(1680898824));
            WriteManifestResource(row.GetAlgorithm());
            if (withRva)
            {
                if (!row.TryGetRva(out int rva))
                    rva = 0;
                WriteLine(string.Format(StringTable2.Get(1680896187), rva));
            }
            int offset = row.GetOffset();
            if (offset != -1)
                WriteLine(string.Format(StringTable2.Get(1680896721), offset));
            WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// Decodes one signature blob. A field convention writes one type. Other conventions write the
    /// optional generic count, the parameter count, the return type (except for LocalSig and
    /// GenericInst) and each parameter. Any exception only sets failed, so the bytes left over are
    /// still reported.
    /// </summary>
    public void WriteBlobSignature(Cursor signature, string indent)
    {
        Cursor start = signature;
        bool failed = false;
        try
        {
            var callingConvention = (IToken)(byte)AsnReader.ReadCompressed(ref signature);
            Write(indent);
            // The low four bits always index inside the 16-entry callingConventionNames table. The
            // HasThis, ExplicitThis and Generic bits are reported on their own lines.
            WriteLine(StringTable2.Get(1680896759) + callingConventionNames[(byte)callingConvention & 15]);
            if ((callingConvention & IToken.HasThis) != 0)
            {
                Write(indent);
                WriteLine(StringTable2.Get(1680896738));
            }
            if ((callingConvention & IToken.ExplicitThis) != 0)
            {
                Write(indent);
                WriteLine(StringTable2.Get(1680896529));
            }
            if ((callingConvention & IToken.Generic) != 0)
            {
                Write(indent);
                WriteLine(StringTable2.Get(1680896527));
            }
            if (CharClassifier.Classify(callingConvention, IToken.Field))
            {
                string fieldType = FormatTypeSignature(ref signature);
                Write(indent);
                WriteLine(StringTable2.Get(1680896574) + fieldType);
            }
            else
            {
                if ((callingConvention & IToken.Generic) != 0)
                {
                    int genericCount = AsnReader.ReadCompressed(ref signature);
                    Write(indent);
                    WriteLine(string.Format(StringTable2.Get(1680896553), genericCount));
                }
                int parameterCount = AsnReader.ReadCompressed(ref signature);
                // The whole byte is compared, so LocalSig or GenericInst with any extra bit set
                // still has a return type read.
                if (callingConvention != IToken.LocalSig && callingConvention != IToken.GenericInst)
                {
                    string returnType = FormatTypeSignature(ref signature);
                    Write(indent);
                    WriteLine(StringTable2.Get(1680896577) + returnType);
                }
                Write(indent);
                // When no bytes remain after the header, a fixed text replaces the count line.
                if (signature.GetRemaining() != 0)
                    WriteLine(string.Format(StringTable2.Get(1680896637), parameterCount));
                else
                    WriteLine(StringTable2.Get(1680895383));
                // The loop also stops when the blob runs out, so a declared count larger than the
                // data ends early here instead of throwing.
                for (int i = 1; i <= parameterCount && signature.GetRemaining() != 0; i++)
                {
                    string parameterType = FormatTypeSignature(ref signature);
                    Write(indent);
                    WriteLine(string.Format(StringTable2.Get(1680895361), i, parameterType));
                }
            }
        }
        catch
        {
            failed = true;
        }

        // Leftover bytes are counted. Fewer than 4 are listed inline as hex and mark the signature
        // as failed, so 2 extra bytes give an error. With 4 or more, the whole blob is hex-dumped
        // instead.
        bool dumpTail = false;
        if (signature.GetRemaining() > 0)
        {
            Write(string.Format(StringTable2.Get(1680895397), signature.GetRemaining()));
            if (signature.GetRemaining() < 4)
            {
                Write(StringTable2.Get(1680895261));
                while (signature.GetRemaining() != 0)
                {
                    Write(signature.ReadByte().ToString(StringTable2.Get(1680881899)));
                    Write(' ');
                }
                WriteLine();
                failed = true;
            }
            else
            {
                WriteLine(string.Empty);
                dumpTail = true;
            }
        }
        // The non-short-circuit | evaluates both operands; either the Hex flag or a long tail
        // triggers the dump from start.
        if ((options & DumpOptions.Hex) != 0 | dumpTail)
            WriteHexDump(indent + StringTable2.Get(1680895236), start, false, 24);
        // The BadImageFormatException is thrown after all the output above has been written. Error
        // code 0 keeps the message free of Win32 text.
        if (failed)
            ThrowBadImage(StringTable2.Get(1680895281), 0);
    }

    /// <summary>
    /// Wraps AppendTypeSignature and advances the caller's cursor by exactly the bytes of one type.
    /// </summary>
    string FormatTypeSignature(ref Cursor blob)
    {
        var sb = new StringBuilder();
        AppendTypeSignature(sb, ref blob);
        return sb.ToString();
    }

    /// <summary>
    /// Appends one type, recursing for composite types. A modifier-bit byte is accepted only as
    /// Sentinel or Pinned, as a prefix to the following type. The first real type byte must be
    /// below 34 to index elementTypeNames, and each Ptr or ByRef prefix adds its name before the
    /// inner type byte is read.
    /// </summary>
    void AppendTypeSignature(StringBuilder sb, ref Cursor blob)
    {
        var elementType = (ResolutionResult)(byte)AsnReader.ReadCompressed(ref blob);
        if ((elementType & ResolutionResult.Modifier) != 0)
        {
            if (elementType == ResolutionResult.Sentinel)
                sb.Append(StringTable2.Get(1680895321));
            else if (elementType == ResolutionResult.Pinned)
                sb.Append(StringTable2.Get(1680895355));
            else
                throw new BadImageFormatException();
            AppendTypeSignature(sb, ref blob);
            return;
        }
        if ((byte)elementType >= 34)
            throw new BadImageFormatException();

        while (elementType == ResolutionResult.Ptr || elementType == ResolutionResult.ByRef)
        {
            sb.Append(' ');
            sb.Append(elementTypeNames[(byte)elementType]);
            elementType = (ResolutionResult)(byte)AsnReader.ReadCompressed(ref blob);
        }
        sb.Append(' ');
        sb.Append(elementTypeNames[(byte)elementType]);

        // Bytes below 15 are primitives with no further data. Larger values read operands from the
        // blob according to the case below.
        if ((byte)elementType >= 15)
        {
            switch (elementType)
            {
                case ResolutionResult.TypedByRef:
                case ResolutionResult.I:
                case ResolutionResult.U:
                case ResolutionResult.Object:
                    break;
                case ResolutionResult.ValueType:
                case ResolutionResult.Class:
                case ResolutionResult.CModReqd:
                case ResolutionResult.CModOpt:
                    {
                        // TypeRef and TypeDef tokens are appended by name and TypeSpec tokens as a
                        // hex value. Any other table throws InvalidDataException with the
                        // formatted token.
                        LongToken token = AsnReader.ReadToken(ref blob);
                        AttributeTarget table = token.GetTable();
                        if (table == AttributeTarget.TypeRef || table == AttributeTarget.TypeDef)
                            sb.Append(StringTable2.Get(1680879801) + DescribeToken(token));
                        else if (token.GetTable() == AttributeTarget.TypeSpec)
                            sb.Append(StringTable2.Get(1680879801) + TypeRefHelpers.Resolve(token).ToString(StringTable2.Get(1680873387)));
                        else
                            throw new InvalidDataException(string.Format(StringTable2.Get(1680895342), ArrayRankLimits.Format(token)));
                        // A custom modifier is followed by the type it modifies, so the method
                        // recurses and returns instead of breaking.
                        if (elementType == ResolutionResult.CModReqd || elementType == ResolutionResult.CModOpt)
                        {
                            AppendTypeSignature(sb, ref blob);
                            return;
                        }
                        break;
                    }
                case ResolutionResult.SzArray:
                    AppendTypeSignature(sb, ref blob);
                    return;
                // Appends the generic type, then the arguments in angle brackets with commas
                // between them. A count of 2 makes two recursive calls and adds one comma, and
                // running out of data before the count is reached throws.
                case ResolutionResult.GenericInst:
                    {
                        AppendTypeSignature(sb, ref blob);
                        int argumentCount = AsnReader.ReadCompressed(ref blob);
                        sb.Append('<');
                        while (argumentCount > 0)
                        {
                            if (blob.GetRemaining() == 0)
                                throw new BadImageFormatException();
                            AppendTypeSignature(sb, ref blob);
                            argumentCount--;
                            if (argumentCount > 0)
                                sb.Append(',');
                        }
                        sb.Append('>');
                        return;
                    }
                // Generic parameters are written as a fixed prefix plus their compressed index,
                // with no name lookup.
                case ResolutionResult.Var:
                    {
                        int index = AsnReader.ReadCompressed(ref blob);
                        sb.Append(StringTable2.Get(1680895167) + index.ToString());
                        return;
                    }
                case ResolutionResult.MVar:
                    {
                        int index = AsnReader.ReadCompressed(ref blob);
                        sb.Append(StringTable2.Get(1680895143) + index.ToString());
                        return;
                    }
                // The function pointer's this flags and convention name come first, then the
                // return type, then each parameter separated by commas and closed by a fixed text.
                // As with GenericInst, an empty blob before the count ends throws.
                case ResolutionResult.FnPtr:
                    {
                        var callingConvention = (IToken)(byte)AsnReader.ReadCompressed(ref blob);
                        if ((callingConvention & IToken.ExplicitThis) != 0)
                            sb.Append(StringTable2.Get(1680895150));
                        if ((callingConvention & IToken.HasThis) != 0)
                            sb.Append(StringTable2.Get(1680895198));
                        sb.Append(' ');
                        sb.Append(callingConventionNames[(byte)callingConvention & 15]);
                        int parameterCount = AsnReader.ReadCompressed(ref blob);
                        AppendTypeSignature(sb, ref blob);
                        sb.Append('(');
                        while (parameterCount > 0)
                        {
                            if (blob.GetRemaining() == 0)
                                throw new BadImageFormatException();
                            AppendTypeSignature(sb, ref blob);
                            parameterCount--;
                            if (parameterCount > 0)
                                sb.Append(',');
                        }
                        sb.Append(StringTable2.Get(1680895183));
                        return;
                    }
                // Appends the element type, the rank, the size count and sizes, then the
                // lower-bound count and signed bounds. For rank 2 with sizes [3] and bounds [0,
                // -1], it appends 2, 1, 3, 2, 0, -1 in that order.
                case ResolutionResult.Array:
                    {
                        AppendTypeSignature(sb, ref blob);
                        int rank = AsnReader.ReadCompressed(ref blob);
                        sb.Append(StringTable2.Get(1680879801) + rank.ToString());
                        int count = AsnReader.ReadCompressed(ref blob);
                        sb.Append(StringTable2.Get(1680879801) + count.ToString());
                        for (int i = 0; i < count; i++)
                        {
                            int size = AsnReader.ReadCompressed(ref blob);
                            sb.Append(StringTable2.Get(1680879801) + size.ToString());
                        }
                        count = AsnReader.ReadCompressed(ref blob);
                        sb.Append(StringTable2.Get(1680879801) + count.ToString());
                        for (int i = 0; i < count; i++)
                        {
                            int lowerBound = AsnReader.ReadCompressedSigned(ref blob);
                            sb.Append(StringTable2.Get(1680879801) + lowerBound.ToString());
                        }
                        return;
                    }
                default:
                    throw new BadImageFormatException();
            }
        }
    }

    /// <summary>
    /// Writes the member row's resolved value and name, decodes its signature at the same indent
    /// (or writes the fallback line) and lists its custom attributes one step deeper.
    /// </summary>
    public void WriteFieldDetails(SignatureCommon field, string indent)
    {
        FieldRow row = TypeRefHelpers.Resolve(field, metadata);
        Write(indent);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680895222), TypeRefHelpers.Resolve(field), name));
        Cursor signature = TypeRefHelpers.ReadBlob(row.GetSignature(), metadata);
        if (signature.GetLength() > 0)
        {
            WriteBlobSignature(signature, indent);
        }
        else
        {
            Write(indent);
            WriteLine(StringTable2.Get(1680898879));
        }
        WriteCustomAttributeList((LongToken)field, StringTable2.Get(1680898824) + indent);
    }

    /// <summary>
    /// The running index fills two slots of the heading format. Body and declaration tokens are
    /// written as resolved values, without names.
    /// </summary>
    public void WriteTypeLinks(IEnumerable<TypeLink> links)
    {
        int index = 0;
        foreach (TypeLink link in links)
        {
            TypeLinkRow row = TypeRefHelpers.Resolve(link, metadata);
            index++;
            WriteLine(string.Format(StringTable2.Get(1680894999), index, index));
            WriteLine(StringTable2.Get(1680896891));
            WriteLine(string.Format(StringTable2.Get(1680895030), TypeRefHelpers.Resolve(row.GetBody())));
            WriteLine(string.Format(StringTable2.Get(1680895057), TypeRefHelpers.Resolve(row.GetDeclaration())));
            WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// An empty collection writes nothing, not even the count line.
    /// </summary>
    public void WriteCustomAttributes(SpanCollection spans)
    {
        if (spans.Count > 0)
        {
            WriteLine(string.Format(StringTable2.Get(1680895077), spans.Count));
            using (SpanCollection.SpanEnumerator enumerator = spans.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SpanItem item = enumerator.Current;
                    WriteCustomAttribute(item);
                }
            }
        }
    }

    /// <summary>
    /// Writes the sequence number, the token and the name, then the In, Out, Optional, HasDefault
    /// and HasFieldMarshal texts, falling back when none apply. The constant shares the flags line
    /// when HasDefault is set. The item's custom attributes and its marshal descriptor blob follow.
    /// </summary>
    public void WriteCustomAttribute(SpanItem item)
    {
        SpanRow row = TypeRefHelpers.Resolve(item, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        Write(string.Format(StringTable2.Get(1680895902), row.GetSequence(), TypeRefHelpers.Resolve(item), name));
        AccessFlags flags = row.GetFlags();
        int mark = writer.GetWrittenLength();
        if ((flags & AccessFlags.In) != 0)
            Write(StringTable2.Get(1680895958));
        if ((flags & AccessFlags.Out) != 0)
            Write(StringTable2.Get(1680895962));
        if ((flags & AccessFlags.Optional) != 0)
            Write(StringTable2.Get(1680895949));
        bool hasDefault = (flags & AccessFlags.HasDefault) != 0;
        if (hasDefault)
            Write(StringTable2.Get(1680896771));
        if ((flags & AccessFlags.HasFieldMarshal) != 0)
            Write(StringTable2.Get(1680895995));
        if (mark == writer.GetWrittenLength())
            Write(StringTable2.Get(1680869178));
        Write(string.Format(StringTable2.Get(1680869165), (uint)(short)flags));
        if (hasDefault)
            WriteLine(string.Concat(StringTable2.Get(1680895762), FormatConstant(row.GetConstant())));
        else
            WriteLine();
        WriteCustomAttributeList((LongToken)item, StringTable2.Get(1680895745));
        WriteManifestResource(row.GetAlgorithm());
    }

    /// <summary>
    /// Returns without a header when there are no items. Otherwise it writes the count and then
    /// each item at the same indent.
    /// </summary>
    public void WriteParameters(IReadOnlyList<IndexedItem> items, string indent)
    {
        if (items.Count == 0)
            return;
        Write(indent);
        WriteLine(string.Format(StringTable2.Get(1680895799), items.Count));
        foreach (IndexedItem item in items)
            WriteParameter(item, indent);
    }

    /// <summary>
    /// Constraints are written four per line with the shared index moving forward inside the inner
    /// loop, so six constraints give one line of four and one of two.
    /// </summary>
    public void WriteParameter(IndexedItem item, string indent)
    {
        IndexedItemRow row = TypeRefHelpers.Resolve(item, metadata);
        Write(indent);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680895786), row.GetNumber(), TypeRefHelpers.Resolve(item), name, (uint)(short)row.GetFlags(), TypeRefHelpers.Resolve(row.GetOwner())));
        UtRange constraints = row.GetConstraints();
        if (constraints.Count != 0)
        {
            Write(indent);
            WriteLine(string.Format(StringTable2.Get(1680895641), constraints.Count));
        }
        int index = 0;
        while (index < constraints.Count)
        {
            Write(indent);
            Write(StringTable2.Get(1680898824));
            for (int column = 0; column < 4 && index < constraints.Count; index++, column++)
            {
                ConstraintRow constraint = TypeRefHelpers.Resolve(constraints[index], metadata);
                Write(string.Format(StringTable2.Get(1680895679), TypeRefHelpers.Resolve(constraint.GetConstraint())));
            }
            WriteLine();
        }
        WriteCustomAttributeList((LongToken)item, string.Concat(indent, StringTable2.Get(1680881220)));
    }

    /// <summary>
    /// Flags get the mark-and-fallback handling and the signature gets a decode or the fallback
    /// line. The constant is formatted by FormatConstantValue without the kind prefix that
    /// FormatConstant adds, and stays empty when nil. Accessor lines use FormatTokenName, which is
    /// empty for a nil accessor, and the other accessors are only counted.
    /// </summary>
    public void WriteEventDefinition(EventDefinition definition)
    {
        SymbolTable row = TypeRefHelpers.Resolve(definition, metadata);
        string name = NameResolver.Lookup(row.GetName(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680895648), name, TypeRefHelpers.Resolve(definition)));
        Write(StringTable2.Get(1680897660));
        ModifierFlags flags = row.GetFlags();
        int mark = writer.GetWrittenLength();
        if ((flags & ModifierFlags.SpecialName) != 0)
            Write(StringTable2.Get(1680897477));
        if ((flags & ModifierFlags.RTSpecialName) != 0)
            Write(StringTable2.Get(1680897378));
        if ((flags & ModifierFlags.HasDefault) != 0)
            Write(StringTable2.Get(1680896771));
        if (mark == writer.GetWrittenLength())
            Write(StringTable2.Get(1680869178));
        WriteLine(string.Format(StringTable2.Get(1680869165), (uint)(short)flags));
        Cursor signature = TypeRefHelpers.ReadBlob(row.GetSignature(), metadata);
        if (signature.GetLength() > 0)
            WriteBlobSignature(signature, string.Empty);
        else
            WriteLine(StringTable2.Get(1680898879));
        string constantText = string.Empty;
        ConstantHandle constant = row.GetConstant();
        if (!constant.IsNil())
        {
            ConstantRow constantRow = TypeRefHelpers.Resolve(constant, metadata);
            constantText = FormatConstantValue((ResolutionResult)constantRow.GetKind(), TypeRefHelpers.ReadBlob(constantRow.GetValue(), metadata));
        }
        WriteLine(string.Concat(StringTable2.Get(1680895695), constantText));
        EventAccessors accessors = row.GetAccessors();
        SignatureReference getter = accessors.GetGetter();
        SignatureReference setter = accessors.GetSetter();
        WriteLine(string.Concat(string.Format(StringTable2.Get(1680895738), TypeRefHelpers.Resolve(getter)), FormatTokenName((LongToken)getter)));
        WriteLine(string.Concat(string.Format(StringTable2.Get(1680895516), TypeRefHelpers.Resolve(setter)), FormatTokenName((LongToken)setter)));
        WriteLine(string.Format(StringTable2.Get(1680895550), accessors.GetOthers().Length));
        WriteCustomAttributeList((LongToken)definition, StringTable2.Get(1680898824));
    }

    /// <summary>
    /// Numbers definitions from 1 and writes a heading, a divider, the details and a blank line for
    /// each; the property and generic-parameter lists below follow the same shape.
    /// </summary>
    public void WriteEventDefinitions(IEnumerable<EventDefinition> definitions)
    {
        int index = 1;
        foreach (EventDefinition definition in definitions)
        {
            WriteLine(string.Format(StringTable2.Get(1680895531), index++, TypeRefHelpers.Resolve(definition)));
            WriteLine(StringTable2.Get(1680896891));
            WriteEventDefinition(definition);
            WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// Same layout as WriteEventDefinition. The second token is written with its table kind, and
    /// three accessor lines plus a count of the others follow.
    /// </summary>
    public void WritePropertyDefinition(TokenHandle20 definition)
    {
        IndexedSymbols row = TypeRefHelpers.Resolve(definition, metadata);
        string name = NameResolver.Lookup(row.GetTypeInfo(), metadata) ?? string.Empty;
        WriteLine(string.Format(StringTable2.Get(1680895565), name, TypeRefHelpers.Resolve(definition)));
        PropertyFlags flags = row.GetMemberInfo();
        Write(StringTable2.Get(1680897660));
        int mark = writer.GetWrittenLength();
        if ((flags & PropertyFlags.SpecialName) != 0)
            Write(StringTable2.Get(1680897477));
        if ((flags & PropertyFlags.RTSpecialName) != 0)
            Write(StringTable2.Get(1680897378));
        if (mark == writer.GetWrittenLength())
            Write(StringTable2.Get(1680869178));
        WriteLine(string.Format(StringTable2.Get(1680869165), (uint)(short)flags));
        LongToken eventType = row.GetArchitecture();
        WriteLine(string.Format(StringTable2.Get(1680895596), TypeRefHelpers.Resolve(eventType), DescribeElementKind(eventType)));
        SlotInfo accessors = row.GetCustomAttributes();
        SignatureReference adder = accessors.GetAdder();
        SignatureReference remover = accessors.GetRemover();
        SignatureReference raiser = accessors.GetRaiser();
        WriteLine(string.Concat(string.Format(StringTable2.Get(1680894347), TypeRefHelpers.Resolve(adder)), FormatTokenName((LongToken)adder)));
        WriteLine(string.Concat(string.Format(StringTable2.Get(1680894381), TypeRefHelpers.Resolve(remover)), FormatTokenName((LongToken)remover)));
        WriteLine(string.Concat(string.Format(StringTable2.Get(1680894415), TypeRefHelpers.Resolve(raiser)), FormatTokenName((LongToken)raiser)));
        WriteLine(string.Format(StringTable2.Get(1680894433), accessors.GetOthers().Length));
        WriteCustomAttributeList((LongToken)definition, StringTable2.Get(1680898824));
    }

    public void WritePropertyDefinitions(IEnumerable<TokenHandle20> definitions)
    {
        int index = 1;
        foreach (TokenHandle20 definition in definitions)
        {
            WriteLine(string.Format(StringTable2.Get(1680894232), index++, TypeRefHelpers.Resolve(definition)));
            WriteLine(StringTable2.Get(1680896891));
            WritePropertyDefinition(definition);
            WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// Enumerates the ranged items found for the owner token, numbering from 1. The indent is
    /// written before the heading and the divider but not before the trailing blank line.
    /// </summary>
    public void WriteInterfaceImplementations(LongToken owner, string indent)
    {
        int index = 1;
        using (BagRange.BagRangeEnumerator enumerator = NameResolver.Lookup(metadata, owner).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                InterfaceImplementation item = enumerator.Current;
                Write(indent);
                WriteLine(string.Format(StringTable2.Get(1680894269), index++, TypeRefHelpers.Resolve(item)));
                Write(indent);
                WriteLine(StringTable2.Get(1680896891));
                WriteInterfaceImplDetails(item, indent);
                WriteLine(string.Empty);
            }
        }
    }

    /// <summary>
    /// The action code selects a fixed name, or an empty one for any unlisted value. The permission
    /// blob's length is written, and its hex dump appears only when the blob is non-empty.
    /// </summary>
    public void WriteInterfaceImplDetails(InterfaceImplementation item, string indent)
    {
        InterfaceImplRow row = TypeRefHelpers.Resolve(item, metadata);
        string actionName;
        switch (row.GetAction())
        {
            case Counter2.None:
                actionName = StringTable2.Get(1680894301);
                break;
            case Counter2.Request:
                actionName = StringTable2.Get(1680894285);
                break;
            case Counter2.Demand:
                actionName = StringTable2.Get(1680894335);
                break;
            case Counter2.Assert:
                actionName = StringTable2.Get(1680894306);
                break;
            case Counter2.Deny:
                actionName = StringTable2.Get(1680894101);
                break;
            case Counter2.PermitOnly:
                actionName = StringTable2.Get(1680894106);
                break;
            case Counter2.LinkDemand:
                actionName = StringTable2.Get(1680894089);
                break;
            case Counter2.InheritanceDemand:
                actionName = StringTable2.Get(1680894117);
                break;
            case Counter2.RequestMinimum:
                actionName = StringTable2.Get(1680894174);
                break;
            case Counter2.RequestOptional:
                actionName = StringTable2.Get(1680894153);
                break;
            case Counter2.RequestRefuse:
                actionName = StringTable2.Get(1680894179);
                break;
            case Counter2.PrejitGrant:
                actionName = StringTable2.Get(1680893983);
                break;
            case Counter2.PrejitDeny:
                actionName = StringTable2.Get(1680893965);
                break;
            case Counter2.NonCasDemand:
                actionName = StringTable2.Get(1680894010);
                break;
            case Counter2.NonCasLinkDemand:
                actionName = StringTable2.Get(1680894039);
                break;
            case Counter2.NonCasInheritance:
                actionName = StringTable2.Get(1680894016);
                break;
            default:
                actionName = string.Empty;
                break;
        }
        Write(indent);
        WriteLine(StringTable2.Get(1680894072) + actionName);
        Cursor permissionSet = TypeRefHelpers.ReadBlob(row.GetPermissionSet(), metadata);
        Write(indent);
        WriteLine(StringTable2.Get(1680894867) + permissionSet.GetLength().ToString());
        if (permissionSet.GetLength() > 0)
            WriteHexDump(indent + StringTable2.Get(1680894862), permissionSet, false, 24);
        WriteCustomAttributeList((LongToken)item, StringTable2.Get(1680898824) + indent);
    }

    /// <summary>
    /// A nil descriptor writes nothing. Otherwise the structured decode is tried, and a false
    /// result or any exception falls back to writing the blob as a bracketed list of hex bytes.
    /// </summary>
    public void WriteManifestResource(AlgorithmIdentifier descriptor)
    {
        if (descriptor.IsNil())
            return;
        Cursor data = TypeRefHelpers.ReadBlob(descriptor, metadata);
        bool written;
        try
        {
            written = TryWriteMarshalDescriptor(data);
        }
        catch
        {
            written = false;
        }
        if (!written)
        {
            Write(StringTable2.Get(1680894898));
            while (data.GetRemaining() != 0)
            {
                Write(' ');
                Write(data.ReadByte().ToString(StringTable2.Get(1680877117)));
            }
            WriteLine(StringTable2.Get(1680894886));
        }
    }

    /// <summary>
    /// Reads entries of one compressed kind value each, writing each entry on its own line. Some
    /// kinds read optional numeric or string parameters while bytes remain. A malformed number
    /// returns false, and missing required custom-marshaler strings or trailing safe-array data
    /// throw. After writing an entry, a value of 80 or more stops the loop.
    /// </summary>
    bool TryWriteMarshalDescriptor(Cursor data)
    {
        var sb = new StringBuilder();
        while (data.GetRemaining() != 0)
        {
            if (!AsnReader.TryReadCompressed(ref data, out int value))
                return false;
            if (value >= ilOpcodeNames.Length)
                return false;
            sb.Append(ilOpcodeNames[value] + StringTable2.Get(1680879801));
            switch ((PrimitiveKind)value)
            {
                case PrimitiveKind.FixedSysString:
                    if (data.GetRemaining() != 0)
                    {
                        if (!AsnReader.TryReadCompressed(ref data, out value))
                            return false;
                        sb.Append(string.Format(StringTable2.Get(1680894893), value));
                    }
                    break;
                case PrimitiveKind.FixedArray:
                    if (data.GetRemaining() != 0)
                    {
                        if (!AsnReader.TryReadCompressed(ref data, out value))
                            return false;
                        sb.Append(string.Format(StringTable2.Get(1680894922), value));
                        if (data.GetRemaining() != 0)
                        {
                            if (!AsnReader.TryReadCompressed(ref data, out value))
                                return false;
                            sb.Append(string.Format(StringTable2.Get(1680894955), value));
                        }
                        sb.Append('}');
                    }
                    break;
                case PrimitiveKind.LPArray:
                    if (data.GetRemaining() != 0)
                    {
                        if (!AsnReader.TryReadCompressed(ref data, out value))
                            return false;
                        bool needsSeparator;
                        // The value 80 is treated as absent: it opens the brace without a leading
                        // field, and no separator is added before the next one.
                        if (value != 80)
                        {
                            sb.Append(string.Format(StringTable2.Get(1680894729), value));
                            needsSeparator = true;
                        }
                        else
                        {
                            sb.Append('{');
                            needsSeparator = false;
                        }
                        if (data.GetRemaining() != 0)
                        {
                            if (needsSeparator)
                                sb.Append(StringTable2.Get(1680916207));
                            if (!AsnReader.TryReadCompressed(ref data, out value))
                                return false;
                            sb.Append(string.Format(StringTable2.Get(1680894807), value));
                            if (data.GetRemaining() != 0)
                            {
                                if (!AsnReader.TryReadCompressed(ref data, out value))
                                    return false;
                                sb.Append(string.Format(StringTable2.Get(1680894797), value));
                                if (data.GetRemaining() != 0)
                                {
                                    if (!AsnReader.TryReadCompressed(ref data, out value))
                                        return false;
                                    sb.Append(string.Format(StringTable2.Get(1680894828), value));
                                }
                            }
                        }
                        sb.Append('}');
                    }
                    break;
                case PrimitiveKind.SafeArray:
                    if (data.GetRemaining() != 0)
                    {
                        if (!AsnReader.TryReadCompressed(ref data, out value))
                            return false;
                        sb.Append(string.Format(StringTable2.Get(1680894597), value));
                        if (data.GetRemaining() != 0)
                        {
                            string userDefinedType = AsnReader.ReadString(ref data);
                            sb.Append(StringTable2.Get(1680894625) + userDefinedType + StringTable2.Get(1680878865));
                            if (data.GetRemaining() != 0)
                                throw new InvalidDataException(StringTable2.Get(1680894681));
                        }
                        else
                        {
                            sb.Append(StringTable2.Get(1680894712));
                        }
                    }
                    break;
                // The three strings before the last must each be followed by more data, or
                // InvalidDataException is thrown. The last string has one fixed text replaced by
                // another before it is appended.
                case PrimitiveKind.CustomMarshaler:
                    {
                        string text = AsnReader.ReadString(ref data);
                        sb.Append(StringTable2.Get(1680894495) + text + StringTable2.Get(1680916207));
                        if (data.GetRemaining() == 0)
                            throw new InvalidDataException(StringTable2.Get(1680894478));
                        text = AsnReader.ReadString(ref data);
                        sb.Append(StringTable2.Get(1680894507) + text + StringTable2.Get(1680916207));
                        if (data.GetRemaining() == 0)
                            throw new InvalidDataException(StringTable2.Get(1680894478));
                        text = AsnReader.ReadString(ref data);
                        sb.Append(StringTable2.Get(1680894556) + text + StringTable2.Get(1680916207));
                        if (data.GetRemaining() == 0)
                            throw new InvalidDataException(StringTable2.Get(1680894478));
                        text = AsnReader.ReadString(ref data)?.Replace(StringTable2.Get(1680894538), StringTable2.Get(1680894578));
                        sb.Append(StringTable2.Get(1680894585) + text);
                        sb.Append('}');
                        break;
                    }
            }
            Write(StringTable2.Get(1680894570));
            WriteLine(sb.ToString());
            sb.Clear();
            if (value >= 80)
                break;
        }
        return true;
    }

    /// <summary>
    /// Writes the import name, the import scope and the flag groups. Character set, calling
    /// convention, best-fit and throw-on-unmappable are each masked and matched to at most one
    /// text, with the usual fallback when nothing was written.
    /// </summary>
    public void WriteMethodImplFlags(MethodImplInfo info)
    {
        WriteLine(StringTable2.Get(1680893343));
        string importName = NameResolver.Lookup(info.GetImportName(), metadata) ?? string.Empty;
        WriteLine(string.Concat(StringTable2.Get(1680893365), importName));
        WriteLine(string.Format(StringTable2.Get(1680893354), TypeRefHelpers.Resolve(info.GetImportScope())));
        Write(StringTable2.Get(1680893385));
        int mark = writer.GetWrittenLength();
        var flags = (ImplMapFlags)info.GetAttributes();
        if ((flags & ImplMapFlags.NoMangle) != 0)
            Write(StringTable2.Get(1680893422));
        switch (flags & ImplMapFlags.CharSetMask)
        {
            case ImplMapFlags.CharSetNotSpec:
                Write(StringTable2.Get(1680893212));
                break;
            case ImplMapFlags.CharSetAnsi:
                Write(StringTable2.Get(1680893236));
                break;
            case ImplMapFlags.CharSetUnicode:
                Write(StringTable2.Get(1680893231));
                break;
            case ImplMapFlags.CharSetAuto:
                Write(StringTable2.Get(1680893255));
                break;
        }
        if ((flags & ImplMapFlags.SupportsLastError) != 0)
            Write(StringTable2.Get(1680893298));
        switch (flags & ImplMapFlags.CallConvMask)
        {
            case ImplMapFlags.CallConvWinapi:
                Write(StringTable2.Get(1680893079));
                break;
            case ImplMapFlags.CallConvCdecl:
                Write(StringTable2.Get(1680893071));
                break;
            case ImplMapFlags.CallConvStdcall:
                Write(StringTable2.Get(1680893112));
                break;
            case ImplMapFlags.CallConvThiscall:
                Write(StringTable2.Get(1680893151));
                break;
            case ImplMapFlags.CallConvFastcall:
                Write(StringTable2.Get(1680893173));
                break;
        }
        switch (flags & ImplMapFlags.BestFitMask)
        {
            case ImplMapFlags.BestFitEnabled:
                Write(StringTable2.Get(1680893163));
                break;
            case ImplMapFlags.BestFitDisabled:
                Write(StringTable2.Get(1680892931));
                break;
            case ImplMapFlags.BestFitUseAssem:
                Write(StringTable2.Get(1680892986));
                break;
        }
        switch (flags & ImplMapFlags.ThrowOnUnmappableCharMask)
        {
            case ImplMapFlags.ThrowOnUnmappableCharEnabled:
                Write(StringTable2.Get(1680893009));
                break;
            case ImplMapFlags.ThrowOnUnmappableCharDisabled:
                Write(StringTable2.Get(1680893051));
                break;
            case ImplMapFlags.ThrowOnUnmappableCharUseAssem:
                Write(StringTable2.Get(1680893828));
                break;
        }
        if (mark == writer.GetWrittenLength())
            Write(StringTable2.Get(1680869178));
        WriteLine(string.Format(StringTable2.Get(1680869165), (uint)(short)flags));
    }

    /// <summary>
    /// Writes the assembly-level sections in a fixed order through a new AssemblySectionWriter
    /// sharing this instance and metadata.
    /// </summary>
    public void WriteExtraSections()
    {
        var sectionWriter = new AssemblySectionWriter(this, metadata);
        sectionWriter.WriteAssemblyManifest();
        sectionWriter.WriteAssemblyReferences();
        sectionWriter.WriteModuleReferences();
        sectionWriter.WriteFiles();
        sectionWriter.WriteExportedTypes();
    }

    /// <summary>
    /// Does nothing when the heap size is 0. Handles are walked from the default handle until
    /// ItemSequences returns a nil one, and the heading is written before the first non-empty entry
    /// only. The length shown is bytes divided by two, and an odd trailing byte is never read by
    /// either loop.
    /// </summary>
    public void WriteUserStrings()
    {
        if (ItemSequences.Get(metadata, HeapKind.UserString) == 0)
            return;
        bool headerWritten = false;
        UserStringHandle handle = default(UserStringHandle);
        do
        {
            Cursor data = metadata.GetUserString(handle);
            if (data.GetLength() != 0)
            {
                if (!headerWritten)
                {
                    WriteLine(StringTable2.Get(1680893869));
                    WriteLine(StringTable2.Get(1680868438));
                    headerWritten = true;
                }
                bool hasUnprintable = false;
                Write(string.Format(StringTable2.Get(1680893914), TypeRefHelpers.Resolve(handle), data.GetLength() / 2));
                int position = 0;
                while (data.GetRemaining() >= 2)
                {
                    char ch = data.ReadChar();
                    switch (ch)
                    {
                        case '\0':
                            Write(StringTable2.Get(1680894578));
                            break;
                        case '\r':
                            Write(StringTable2.Get(1680893936));
                            break;
                        case '\n':
                            Write(StringTable2.Get(1680870669));
                            break;
                        case '\t':
                            Write(StringTable2.Get(1680870690));
                            break;
                        default:
                            if (CharClassifier.Classify(ch))
                            {
                                Write(ch);
                            }
                            else
                            {
                                hasUnprintable = true;
                                Write(StringTable2.Get(1680916281));
                            }
                            break;
                    }
                    // A line break comes after the character at position 128, then after 256, and
                    // so on, so long strings wrap every 128 characters after the first 129.
                    if (position > 0 && (position & 127) == 0)
                        WriteLine(string.Empty);
                    position++;
                }
                WriteLine(StringTable2.Get(1680893927));
                // Only when a character was not printable is the same string read again from its
                // handle and dumped as 16-bit hex values, 16 per line.
                if (hasUnprintable)
                {
                    data = metadata.GetUserString(handle);
                    WriteLine(StringTable2.Get(1680893935));
                    uint column = 0u;
                    while (data.GetRemaining() >= 2)
                    {
                        if (column == 0u)
                            Write(StringTable2.Get(1680898824));
                        ushort code = data.ReadUInt16();
                        Write(code.ToString(StringTable2.Get(1680893735)));
                        Write(' ');
                        column++;
                        if (column == 16u || data.GetRemaining() < 2)
                        {
                            WriteLine();
                            column = 0u;
                        }
                    }
                }
            }
            handle = ItemSequences.Get(metadata, handle);
        }
        while (!handle.IsNil());
    }

    /// <summary>
    /// Each token from GetUnresolvedExternals is written through the MethodDef or MemberRef writer.
    /// A token from any other table throws InvalidDataException.
    /// </summary>
    public void WriteUnresolvedExternals()
    {
        Write(StringTable2.Get(1680893742));
        Write(StringTable2.Get(1680893761));
        foreach (LongToken token in GetUnresolvedExternals())
        {
            if (token.GetTable() == AttributeTarget.MethodDef)
                WriteTypeDefFlags((SignatureReference)token);
            else if (token.GetTable() == AttributeTarget.MemberRef)
                WriteFieldDetails((SignatureCommon)token, string.Empty);
            else
                throw new InvalidDataException(string.Format(StringTable2.Get(1680893821), ArrayRankLimits.Format(token)));
        }
    }

    /// <summary>
    /// The options select which of the three summary writers run; more than one can run in the same
    /// pass.
    /// </summary>
    public void WriteTableSections()
    {
        if ((options & DumpOptions.Csv) != 0)
            WriteCsvTables();
        if ((options & (DumpOptions.Headers | DumpOptions.Raw | DumpOptions.Schema | DumpOptions.Statistics)) != 0)
            WriteRawTables();
        if ((options & DumpOptions.RawHeaps) != 0)
            WriteRawHeaps();
    }

    /// <summary>
    /// Dumps each blob by walking the blob handles from the default handle until nil. The string
    /// heap follows, as hex with the Hex flag or as offset and text without it, where empty strings
    /// are skipped. The user strings close the section.
    /// </summary>
    public void WriteRawHeaps()
    {
        int size = CharClassifier.Classify(metadata);
        WriteLine();
        WriteLine(string.Format(StringTable2.Get(1680893570), size, FormatHex(size)));
        AlgorithmIdentifier blob = default(AlgorithmIdentifier);
        do
        {
            Cursor data = TypeRefHelpers.ReadBlob(blob, metadata);
            WriteHexDump(string.Format(StringTable2.Get(1680893601), TypeRefHelpers.Resolve(blob), data.GetLength()), data, true, 16);
            blob = ItemSequences.Get(metadata, blob);
        }
        while (!blob.IsNil());

        size = ItemSequences.Get(metadata, HeapKind.String);
        WriteLine();
        WriteLine(string.Format(StringTable2.Get(1680893658), size, FormatHex(size)));
        NameValue name = default(NameValue);
        do
        {
            if ((options & DumpOptions.Hex) != 0)
            {
                Cursor data = TypeRefHelpers.Resolve(name, metadata);
                int offset = TypeRefHelpers.Resolve(name);
                WriteHexDump(offset.ToString(StringTable2.Get(1680873387)), data, true, 16);
            }
            else
            {
                string text = NameResolver.Lookup(name, metadata);
                if (!string.IsNullOrEmpty(text))
                {
                    int offset = TypeRefHelpers.Resolve(name);
                    Write(offset.ToString(StringTable2.Get(1680873387)));
                    Write(StringTable2.Get(1680895261));
                    WriteLine(text);
                }
            }
            name = ItemSequences.Get(metadata, name);
        }
        while (!name.IsNil());
        WriteLine();
        WriteUserStrings();
    }

    public void WriteRawTables()
    {
        int size;
        bool summaryOnly = (options & (DumpOptions.Headers | DumpOptions.Schema)) == 0;
        bool withSchema = summaryOnly || (options & DumpOptions.Schema) != 0;
        MetadataRoot root = metadata.GetMetadataRoot();
        ImageResolver streams = metadata.GetStreamDirectory();
        WriteLine(
            string.Format(StringTable2.Get(1680893671), root.Measure()) +
            string.Format(StringTable2.Get(1680893444), root.GetMajorVersion(), root.GetMinorVersion()) +
            string.Format(StringTable2.Get(1680893499), root.GetReserved()) +
            string.Format(StringTable2.Get(1680893480), CharClassifier.Classify(root)) +
            StringTable2.Get(1680893519) + root.GetVersionString());
        WriteLine(string.Format(StringTable2.Get(1680893567), (byte)streams.GetFlags(), streams.GetStreams().Length));
        if ((options & DumpOptions.Hex) != 0)
        {
            // The header length is the first stream's Checksum value, or is measured from the
            // version string plus 4 when there are no streams. It is clamped to the image length
            // before slicing.
            int headerLength = streams.GetStreams().Length != 0 ? (int)streams.GetStreams()[0].Checksum : MetadataRoot.Measure(root.GetVersionString().Length) + 4;
            ByteSegment data = metadata.GetImage();
            if (headerLength > data.Length)
                headerLength = data.Length;
            WriteHexDump(StringTable2.Get(1680880614), new Cursor(data.Slice(0, headerLength)), true, 16);
        }

        int? tablesOffset = null;
        for (int i = 0; i < streams.GetStreams().Length; i++)
        {
            StreamHeader stream = streams.GetStreams()[i];
            string label = stream.Label;
            // A stream whose label matches either of two fixed names sets the tables offset; when
            // several match, the last one wins.
            if (label == StringTable2.Get(1680892288) || label == StringTable2.Get(1680892343))
                tablesOffset = (int)stream.Checksum;
            WriteLine(string.Format(StringTable2.Get(1680892350), i, label, stream.Size));
        }
        if (tablesOffset.HasValue)
        {
            Record header = metadata.GetTablesHeader();
            WriteLine(
                string.Format(StringTable2.Get(1680892376), header.Kind, header.Flags) +
                string.Format(StringTable2.Get(1680892391), (byte)header.Payload, header.Rank) +
                string.Format(StringTable2.Get(1680892160), header.Id, (ulong)header.Owner));
            // The tables-header hex dump slices 24 bytes at the recorded offset.
            if ((options & DumpOptions.Hex) != 0)
                WriteHexDump(StringTable2.Get(1680880614), new Cursor(metadata.GetImage().Slice(tablesOffset.Value, 24)), true, 16);
        }

        WriteLine();
        size = ItemSequences.Get(metadata, HeapKind.String);
        Write(string.Format(StringTable2.Get(1680892246), size, FormatHex(size)));
        size = CharClassifier.Classify(metadata);
        Write(string.Format(StringTable2.Get(1680892238), size, FormatHex(size)));
        size = ItemSequences.Get(metadata, HeapKind.Guid);
        Write(string.Format(StringTable2.Get(1680892262), size, FormatHex(size)));
        size = ItemSequences.Get(metadata, HeapKind.UserString);
        WriteLine(string.Format(StringTable2.Get(1680892062), size, FormatHex(size)));

        // Walks the table kinds by incrementing the enum from Module to GenericParamConstraint
        // inclusive, writing row count, row size and total size in decimal and hex.
        for (ElementKind table = ElementKind.Module; table <= ElementKind.GenericParamConstraint; table++)
        {
            int rowCount = ItemSequences.Get(metadata, table);
            string tableName = CharClassifier.Classify(table);
            int rowSize = ItemSequences.GetRowSize(metadata, table);
            WriteLine(
                string.Format(StringTable2.Get(1680892095), (int)table, FormatHex((int)table), tableName, rowCount, FormatHex(rowCount)) +
                string.Format(StringTable2.Get(1680892098), rowSize, FormatHex(rowSize), rowSize * rowCount, FormatHex(rowSize * rowCount)));
            if (withSchema | summaryOnly)
                throw new NotSupportedException(StringTable2.Get(1680891927));
        }
    }

    /// <summary>
    /// Zero gets a fixed text; any other value gets a prefix plus the value formatted with a fixed
    /// hex format string.
    /// </summary>
    static string FormatHex(int value)
    {
        if (value != 0)
            return StringTable2.Get(1680928277) + value.ToString(StringTable2.Get(1680891937));
        return StringTable2.Get(1680913800);
    }

    /// <summary>
    /// Writes the heap sizes, then one formatted line per table with total bytes (row size times
    /// row count), row count and row size.
    /// </summary>
    public void WriteCsvTables()
    {
        WriteLine(StringTable2.Get(1680891945));
        int size = ItemSequences.Get(metadata, HeapKind.String);
        WriteLine(string.Format(StringTable2.Get(1680891981), size));
        size = CharClassifier.Classify(metadata);
        WriteLine(string.Format(StringTable2.Get(1680892027), size));
        size = ItemSequences.Get(metadata, HeapKind.Guid);
        WriteLine(string.Format(StringTable2.Get(1680892011), size));
        for (ElementKind table = ElementKind.Module; table <= ElementKind.GenericParamConstraint; table++)
        {
            int rowCount = ItemSequences.Get(metadata, table);
            string tableName = CharClassifier.Classify(table);
            int rowSize = ItemSequences.GetRowSize(metadata, table);
            WriteLine(string.Format(StringTable2.Get(1680892827), tableName, rowSize * rowCount, rowCount, rowSize));
        }
    }

    /// <summary>
    /// Always throws. A nonzero code adds a line with the code and the Win32Exception text for it,
    /// so -1 gets both, and 0 leaves the message as given.
    /// </summary>
    static void ThrowBadImage(string message, int errorCode)
    {
        if (errorCode != 0)
        {
            var sb = new StringBuilder(message);
            sb.AppendLine(string.Format(StringTable2.Get(1680892853), errorCode));
            sb.AppendLine(new Win32Exception(errorCode).Message);
            message = sb.ToString();
        }
        throw new BadImageFormatException(message);
    }

    /// <summary>
    /// Returns the number of lines written. bytesPerLine is rounded down to a multiple of 8, so 20
    /// becomes 16. The do-while writes one line even for empty data.
    /// </summary>
    int WriteHexDump(string prefix, Cursor data, bool withText, int bytesPerLine)
    {
        int indent = 0;
        int lineCount = 0;
        bytesPerLine &= ~7;
        if (prefix != null)
        {
            // Measures the prefix width with tab stops every 8 columns, so a tab followed by two
            // characters measures 10. Continuation lines use that many spaces in place of the
            // prefix.
            foreach (char ch in prefix)
            {
                if (ch == '\t')
                    indent = (indent + 8) & ~7;
                else
                    indent++;
            }
            Write(prefix);
            prefix = null;
        }
        do
        {
            if (prefix == null)
                prefix = new string(' ', indent);
            else
                Write(prefix);
            Write(':');
            lineCount++;
            int count = Math.Min(data.GetRemaining(), bytesPerLine);
            Cursor text = data;
            int padding = bytesPerLine - count;
            for (int i = 0; i < count; i++)
            {
                if ((i & 7) == 0)
                    Write(StringTable2.Get(1680879801));
                Write(data.ReadByte().ToString(StringTable2.Get(1680881899)));
                Write(' ');
            }
            if (withText)
            {
                // Pads a short last line so the text column lines up: 3 characters per missing
                // byte plus one per skipped group of 8. With 16 per line and 5 bytes, padding is
                // 11, giving 34 spaces.
                if (padding != 0)
                    Write(new string(' ', padding * 3 + padding / 8));
                Write('>');
                for (int i = 0; i < count; i++)
                {
                    char ch = (char)text.ReadByte();
                    Write(CharClassifier.Classify(ch) ? ch : ' ');
                }
                Write(new string(' ', padding));
                Write('<');
            }
            WriteLine();
        }
        while (data.GetRemaining() != 0);
        return lineCount;
    }

    /// <summary>
    /// All output from this class goes through these four helpers, which cast the writer to
    /// ITextAppender.
    /// </summary>
    void Write(string text)
    {
        ((ITextAppender)writer).Append(text);
    }

    void Write(char ch)
    {
        ((ITextAppender)writer).Append(ch);
    }

    void WriteLine()
    {
        WriterHelpers.WriteLine((ITextAppender)writer);
    }

    void WriteLine(string text)
    {
        WriterHelpers.WriteLine((ITextAppender)writer, text);
    }

    /// <summary>
    /// The constant's kind indexes elementTypeNames when it is below 34, and otherwise is written
    /// as a prefixed hex code. The formatted value follows.
    /// </summary>
    string FormatConstant(ConstantHandle constant)
    {
        ConstantRow row = TypeRefHelpers.Resolve(constant, metadata);
        ConstantKind kind = row.GetKind();
        var sb = new StringBuilder();
        sb.Append('(');
        if ((byte)kind < elementTypeNames.Length)
        {
            sb.Append(elementTypeNames[(byte)kind]);
        }
        else
        {
            sb.Append(StringTable2.Get(1680928277));
            uint code = (byte)kind;
            sb.Append(code.ToString(StringTable2.Get(1680872978)));
        }
        sb.Append(StringTable2.Get(1680880127));
        sb.Append(FormatConstantValue((ResolutionResult)kind, TypeRefHelpers.ReadBlob(row.GetValue(), metadata)));
        return sb.ToString();
    }

    /// <summary>
    /// Shared shape for the per-table sections. Each row gets a heading with a 1-based index and a
    /// row number formatted with a fixed format string, optionally prefixed when hex is true, then
    /// the callback output and a blank line.
    /// </summary>
    void WriteTableRows<TRow>(string title, IEnumerable<TRow> rows, Func<TRow, int> rowNumber, Action<TRow> writeRow, bool hex)
    {
        int index = 1;
        foreach (TRow row in rows)
        {
            Write(string.Format(StringTable2.Get(1680892676), title, index++));
            if (hex)
                Write(StringTable2.Get(1680928277));
            Write(rowNumber(row).ToString(StringTable2.Get(1680873387)));
            WriteLine(StringTable2.Get(1680915998));
            WriteLine(StringTable2.Get(1680868438));
            writeRow(row);
            WriteLine(string.Empty);
        }
    }

    public void WriteTypeDefinitionsSection()
    {
        // Skip(1) leaves out the first type definition, whose members Dump already wrote as global
        // members.
        WriteTableRows(
            StringTable2.Get(1680897684),
            metadata.GetTypeDefinitions().Skip(1),
            type => TypeRefHelpers.Resolve(type),
            WriteTypeDetails,
            false);
    }

    public void WriteEventMapSection()
    {
        // Rows 1 to the count that ItemSequences gives for ElementKind.ModuleRef are cast to
        // EventMapEntry and written through WriteEventDetails.
        WriteTableRows(
            StringTable2.Get(1680892723),
            Enumerable.Range(1, ItemSequences.Get(metadata, ElementKind.ModuleRef)).Select(row => (EventMapEntry)row),
            entry => TypeRefHelpers.Resolve(entry),
            WriteEventDetails,
            false);
    }

    public void WritePropertyMapSection()
    {
        // Row count comes from ElementKind.StandAloneSig. This section alone passes hex as true,
        // so its row numbers get the prefix.
        WriteTableRows(
            StringTable2.Get(1680892707),
            Enumerable.Range(1, ItemSequences.Get(metadata, ElementKind.StandAloneSig)).Select(row => (PropertyMapEntry)row),
            entry => TypeRefHelpers.Resolve(entry),
            WriteMethodSemantics,
            true);
    }

    public void WriteTypeSpecSection()
    {
        WriteTableRows(
            StringTable2.Get(1680897747),
            metadata.GetTypeReferences(),
            reference => TypeRefHelpers.Resolve(reference),
            WriteTypeReference,
            false);
    }

    public void WriteMethodSpecSection()
    {
        // Row count comes from ElementKind.TypeSpec, and each row is written as a member reference
        // followed by the references it owns.
        WriteTableRows(
            StringTable2.Get(1680897589),
            Enumerable.Range(1, ItemSequences.Get(metadata, ElementKind.TypeSpec)).Select(row => (TokenHandle27)row),
            typeSpec => TypeRefHelpers.Resolve(typeSpec),
            WriteMemberReference,
            false);
    }

    public void WriteStandaloneSignatures()
    {
        // Row count comes from ElementKind.MethodSpec. Unlike the sections above, there is no
        // per-table title, only a line per row.
        for (int count = ItemSequences.Get(metadata, ElementKind.MethodSpec), row = 1; row <= count; row++)
        {
            StandaloneSignature signature = ArrayRankLimits.CreateStandaloneSignature(row);
            WriteLine(string.Format(StringTable2.Get(1680892755), row, TypeRefHelpers.Resolve(signature)));
            WriteStandaloneSignature(signature, string.Empty);
            WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// Numbers each custom attribute from 1 at the given indent and writes it with
    /// WriteMethodSignatureDetails, which also adds to codeBytes.
    /// </summary>
    public void WriteCustomAttributeList(LongToken owner, string indent)
    {
        int index = 1;
        using (AgsRange.AgsRangeEnumerator enumerator = metadata.GetCustomAttributes(owner).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                SignerAttribute attribute = enumerator.Current;
                Write(indent);
                WriteLine(string.Format(StringTable2.Get(1680892788), index++, TypeRefHelpers.Resolve(attribute)));
                Write(indent);
                WriteLine(StringTable2.Get(1680868438));
                WriteMethodSignatureDetails(attribute, indent);
            }
        }
    }

    public void WriteGenericParameters(AttributeReference type, IEnumerable<ByteCounter> items)
    {
        int index = 1;
        foreach (ByteCounter item in items)
        {
            WriteLine(string.Format(StringTable2.Get(1680892560), index++, TypeRefHelpers.Resolve(item)));
            WriteLine(StringTable2.Get(1680896891));
            WriteGenericParameter(type, item);
            WriteLine(string.Empty);
        }
    }

    public void WriteFieldList(IEnumerable<SignatureCommon> fields, string indent)
    {
        int index = 1;
        foreach (SignatureCommon field in fields)
        {
            Write(indent);
            WriteLine(string.Format(StringTable2.Get(1680892605), index++, TypeRefHelpers.Resolve(field)));
            Write(indent);
            WriteLine(StringTable2.Get(1680896891));
            WriteFieldDetails(field, indent);
        }
    }

    /// <summary>
    /// A name that does not resolve becomes empty, and a null or empty namespace gives the bare
    /// name without a separator.
    /// </summary>
    string FormatQualifiedName(NameValue ns, NameValue name)
    {
        string simpleName = NameResolver.Lookup(name, metadata);
        string namespaceName = NameResolver.Lookup(ns, metadata);
        if (simpleName == null)
            simpleName = string.Empty;
        if (string.IsNullOrEmpty(namespaceName))
            return simpleName;
        return namespaceName + StringTable2.Get(1680916281) + simpleName;
    }

    /// <summary>
    /// The path is made absolute and its lower-cased extension compared with one fixed extension. A
    /// match opens it through ImageLoader with the auxiliary path and the prefixed writer, and
    /// otherwise the file is opened as a stream. A null reader means only the header lines are
    /// written. The finally block disposes the reader before the stream.
    /// </summary>
    public static void DumpFile(IndentingWriter output, string path, string auxiliaryPath, DumpOptions options, ILoggerFactory loggerFactory)
    {
        path = Path.GetFullPath(path);
        string extension = Path.GetExtension(path).ToLowerInvariant();
        WriterHelpers.WriteLine((ITextAppender)output, StringTable2.Get(1680892638));
        WriterHelpers.WriteLine((ITextAppender)output);
        WriterHelpers.WriteLine((ITextAppender)output, StringTable2.Get(1680892423) + Path.GetFileName(path) + StringTable2.Get(1680895261));
        var prefixedWriter = new PrefixedOutputWriter(output, StringTable2.Get(1680880369));
        Stream stream = null;
        SignedFileReader reader = null;
        try
        {
            if (extension == StringTable2.Get(1680873973))
            {
                reader = ImageLoader.Open(path, auxiliaryPath, (ITextAppender)prefixedWriter);
            }
            else
            {
                stream = File.OpenRead(path);
                if (!ImageLoader.Open(stream, out reader))
                    reader = null;
            }
            if (reader != null)
                DumpCore((OutputWriter)prefixedWriter, reader, options, loggerFactory);
        }
        finally
        {
            reader?.Dispose();
            stream?.Dispose();
        }
    }

    /// <summary>
    /// Brackets the dump with start and end marker lines. The reader is not disposed here, so the
    /// caller keeps ownership of it.
    /// </summary>
    public static void DumpReader(IndentingWriter output, SignedFileReader reader, DumpOptions options, ILoggerFactory loggerFactory)
    {
        WriterHelpers.WriteLine((ITextAppender)output, StringTable2.Get(1680880369) + DumpMarkers.GetStartLine());
        DumpCore((OutputWriter)new PrefixedOutputWriter(output, StringTable2.Get(1680880369)), reader, options, loggerFactory);
        WriterHelpers.WriteLine((ITextAppender)output, StringTable2.Get(1680880369) + DumpMarkers.GetEndLine());
    }

    /// <summary>
    /// The entry point is taken from the image header's token, or 0 when there is no header. It
    /// becomes currentType only when the token parses and belongs to the MethodDef table.
    /// </summary>
    static void DumpCore(OutputWriter writer, SignedFileReader reader, DumpOptions options, ILoggerFactory loggerFactory)
    {
        var image = new Project(SignatureParser.Read(reader));
        SignatureReference entryPoint = default(SignatureReference);
        if (ArrayRankLimits.TryCreateToken(reader.GetImage().GetCorHeader()?.GetEntryPointToken() ?? 0, out LongToken token) &&
            token.GetTable() == AttributeTarget.MethodDef)
        {
            entryPoint = (SignatureReference)token;
        }
        var finder = new MemberFinder(image, writer, options, entryPoint, loggerFactory);
        finder.Dump();
    }

    /// <summary>
    /// Row callback for the type-reference section: the reference's details, then the member
    /// references it owns.
    /// </summary>
    void WriteTypeReference(SubjectReference reference)
    {
        WriteTypeRefInfo(reference);
        WriteFieldList(image.GetMemberReferences((LongToken)reference), string.Empty);
    }

    void WriteMemberReference(TokenHandle27 typeSpec)
    {
        WriteMemberRefDetails(typeSpec, string.Empty);
        WriteFieldList(image.GetMemberReferences((LongToken)typeSpec), string.Empty);
    }

    sealed partial class AssemblySectionWriter
    {
        /// <summary>
        /// Holds the owning MemberFinder and the metadata context, both null-checked in the
        /// constructor, for the assembly-level sections.
        /// </summary>
        readonly MemberFinder owner;
        readonly AssemblyContext metadata;

        public AssemblySectionWriter(MemberFinder owner, AssemblyContext metadata)
        {
            this.owner = owner ?? throw new ArgumentNullException(StringTable2.Get(1680868546));
            this.metadata = metadata ?? throw new ArgumentNullException(StringTable2.Get(1680868599));
        }
    }
}
