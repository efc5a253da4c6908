/*
 * Renders metadata signature blobs, tokens, marshaling descriptors and UTF-16 string data as text
 * on an IndentingWriter, quoting and escaping identifiers as it goes. Entry points such as
 * WriteMemberDefinition, WriteTypeDefinition, RenderToString and WriteParameterList read a Cursor
 * over a blob and pass it down through WriteBoundedType and WriteSignatureElement. Those two call
 * WriteTypeReference for tokens, which can in turn parse TypeSpec blobs and resolution scopes, so
 * an immutable visited set is carried along and throws when a token repeats. The instance state
 * shared by all calls is the FormatContext override table, optional ExpandingTypes and
 * NameOverrides, and lazily cached escaped entity strings. Low-level helpers split long string
 * literals across lines, write hex dumps, and decide identifier quoting from AllowAnyName and a
 * known-names set.
 */
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

sealed partial class CharSource(
    bool emitComments,
    bool allowAnyName,
    IndentingWriter localizer,
    ILoggerFactory loggerFactory)
{
    /// <summary>
    /// When true, references to metadata rows are followed by a comment carrying the formatted
    /// token.
    /// </summary>
    readonly bool EmitComments = emitComments;
    /// <summary>
    /// When true, NeedsQuotingDotted reports every non-empty name as needing quotes, except the two
    /// special names it exempts first.
    /// </summary>
    readonly bool AllowAnyName = allowAnyName;
    /// <summary>
    /// Creates the string writer in RenderToString and supplies the escaped text cached by the
    /// entity methods below.
    /// </summary>
    readonly IndentingWriter Localizer = localizer;
    readonly ILoggerFactory loggerFactory = loggerFactory;
    /// <summary>
    /// Stays null until the first logged error; GetLogger creates it.
    /// </summary>
    ILogger? logger;

    /// <summary>
    /// Creates the logger on the first call and reuses it afterwards, so a CharSource that never
    /// fails never touches the factory.
    /// </summary>
    ILogger GetLogger() => logger ??= loggerFactory.CreateLogger(StringTable2.Get(1680884666));

    #region Data

    /// <summary>
    /// Tokens listed here have their names replaced by a placeholder in ResolveName, even when the
    /// metadata name is non-empty.
    /// </summary>
    ImmutableHashSet<LongToken>? expandingTypes;
    /// <summary>
    /// Override table consulted by WriteBoundedType, WriteTypeReference and WriteMemberDefinition
    /// before they write anything themselves.
    /// </summary>
    FormatContext context = FormatContext.CreateDefault();

    /// <summary>
    /// Cached escaped forms of brace, angle bracket and ampersand characters; each stays null until
    /// its entity method first runs.
    /// </summary>
    string? openBraceEntity;
    string? closeBraceEntity;
    string? lessThanEntity;
    string? greaterThanEntity;
    string? ampersandEntity;

    /// <summary>
    /// Indexed by the table number of a token in ResolveName. Empty entries and any index past the
    /// end yield an empty table name in the placeholder.
    /// </summary>
    static readonly string[] typeKeywords =
    [
        StringTable2.Get(1680884067),
        StringTable2.Get(1680884074),
        StringTable2.Get(1680883857),
        string.Empty,
        StringTable2.Get(1680883864),
        string.Empty,
        StringTable2.Get(1680883855),
        string.Empty,
        StringTable2.Get(1680883894),
        StringTable2.Get(1680883901),
        StringTable2.Get(1680883876),
        string.Empty,
        StringTable2.Get(1680883883),
        string.Empty,
        StringTable2.Get(1680883922),
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883929),
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883904),
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883959),
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883966),
        StringTable2.Get(1680883940),
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883947),
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883730),
        string.Empty,
        string.Empty,
        StringTable2.Get(1680883737),
        StringTable2.Get(1680883712),
        StringTable2.Get(1680883767)
    ];

    /// <summary>
    /// Indexed by the low four bits of the calling-convention byte in WriteMethodSignature. Indexes
    /// 10 to 15 fall past the end, so WriteMethodSignature builds a text containing the number
    /// instead; empty entries write an empty keyword.
    /// </summary>
    static readonly string[] callingConventionNames =
    [
        string.Empty,
        StringTable2.Get(1680883773),
        StringTable2.Get(1680883798),
        StringTable2.Get(1680883789),
        StringTable2.Get(1680883811),
        StringTable2.Get(1680884633),
        string.Empty,
        string.Empty,
        string.Empty,
        StringTable2.Get(1680884619)
    ];

    /// <summary>
    /// Consulted only for AssemblyRef tokens in WriteTypeReference; a hit replaces the name read
    /// from metadata.
    /// </summary>
    public IReadOnlyDictionary<CellItem, string>? NameOverrides { get; set; }

    /// <summary>
    /// Plain wrapper over the field, so setting it affects later ResolveName calls immediately.
    /// </summary>
    public ImmutableHashSet<LongToken>? ExpandingTypes
    {
        get => expandingTypes;
        set => expandingTypes = value;
    }

    /// <summary>
    /// Returns the live context instance; callers that change it change the overrides used by every
    /// later write.
    /// </summary>
    public FormatContext GetContext() => context;

    /// <summary>
    /// Replaces the override table for all later writes; nothing already written is affected.
    /// </summary>
    public void SetContext(FormatContext context) => this.context = context;

    #endregion

    #region High-Level

    /// <summary>
    /// Returns the name unchanged unless it is null, empty, or the token is in ExpandingTypes. In
    /// those cases it builds a placeholder from the table keyword and the row number in hex; for
    /// example row 26 formats as 0x1A.
    /// </summary>
    public string ResolveName(string? name, LongToken token)
    {
        if (name is null || name.Length == 0 || (ExpandingTypes?.Contains(token) ?? false))
        {
            // The table number is narrowed to a byte before it indexes typeKeywords.
            int table = (byte)token.GetTable();
            string tableName = table < typeKeywords.Length ? typeKeywords[table] : string.Empty;
            name = string.Format("<decompilation {0} error from 0x{1:X}>", tableName, ArrayRankLimits.GetRowNumber(token));
        }
        return name;
    }

    /// <summary>
    /// Writes the name of generic parameter number for a TypeDef or MethodDef owner and returns
    /// true. It returns false, writing nothing, for a nil owner, any other table, a number at or
    /// past the parameter count, a number no row carries, or a name another parameter shares;
    /// callers then write the number itself.
    /// </summary>
    bool TryWriteUniqueOverloadName(LongToken owner, ITextAppender output, int number, AssemblyContext context)
    {
        if (owner.IsNil())
            return false;

        IndexedList genericParams;
        switch (owner.GetTable())
        {
            case AttributeTarget.TypeDef:
                genericParams = context.GetTypeDef((AttributeReference)owner).GetGenericParameters();
                break;
            case AttributeTarget.MethodDef:
                genericParams = context.GetMethodDefinition((SignatureReference)owner).GetGenericParameters();
                break;
            default:
                return false;
        }
        // A number not below the count is rejected before any rows are read; with two parameters,
        // number 2 returns false.
        if (genericParams.Count <= number)
            return false;

        var rows = genericParams.Select<IndexedItem, GenericParamRow>(context.GetGenericParam).ToList();
        int index = -1;
        string? name = null;
        // The loop does not stop at the first match, so if several rows carry the same number the
        // last one supplies index and name.
        for (int i = 0; i < rows.Count; ++i)
        {
            var row = rows[i];
            if (row.GetNumber() == number)
            {
                index = i;
                name = NameResolver.GetName(row.GetName(), context) ?? string.Empty;
            }
        }
        if (index == -1)
            return false;

        // Ensure the name is unique.
        for (int i = 0; i < rows.Count; i++)
        {
            if (i == index)
                continue;
            if (NameResolver.NameEquals(rows[i].GetName(), name!, context))
                return false;
        }

        // Uses the dotted quoting rule, so a name is quoted only when NeedsQuotingDotted asks for
        // it.
        output.Write(FormatIdentifierAlways(name!, Kind.Default));
        return true;
    }

    /// <summary>
    /// Renders the method signature to a string.
    /// </summary>
    /// <param name="input">The signature blob.</param>
    /// <param name="name">The name to place after the return type.</param>
    /// <param name="context">The metadata context.</param>
    /// <param name="parameters">
    /// The parameter descriptions, followed by the description of the return value.
    /// Can be <see langword="null"/>.
    /// </param>
    /// <param name="options">The write options.</param>
    /// <param name="writeGenericArity"><see langword="true"/> to write the generic parameter count; otherwise, <see langword="false"/>.</param>
    public string RenderToString(Cursor input, string name, AssemblyContext context, ParamMarshal[]? parameters, WriteOptions options, bool writeGenericArity)
    {
        // Renders into a private StringWriter so that on failure no partial text escapes; any
        // exception is logged and a fixed error string is returned instead.
        using var os = new StringWriter();
        using var writer = Localizer.Create(os, false);
        try
        {
            WriteMethodSignature(input, name, writer, context, parameters, options, writeGenericArity, null);
        }
        catch (Exception exc)
        {
            var error = "<decompilation error>";
            GetLogger().LogError(exc, "Decompilation failed. Dumping the error payload to the output.", error);
            return error;
        }
        return os.ToString();
    }

    /// <summary>
    /// Reads a calling-convention value, then either a field type or a method header and parameter
    /// list, and returns the cursor past the bytes consumed. When parameters is non-null it is
    /// indexed by position for each parameter and by the argument count for the return value, so it
    /// needs at least argc plus one entries.
    /// </summary>
    Cursor WriteMethodSignature(
        Cursor input,
        string name,
        IndentingWriter output,
        AssemblyContext context,
        ParamMarshal[]? parameters,
        WriteOptions options,
        bool writeGenericArity,
        ImmutableHashSet<LongToken>? visited)
    {
        if (name is null)
            throw new ArgumentNullException(nameof(name));
        // The first compressed value is the calling convention; it is narrowed to a byte before
        // the flag tests.
        var mode = (IToken)(byte)AsnReader.ReadCompressedUInt32(ref input);
        // Local-variable signatures are rejected with ArgumentException rather than rendered.
        if (CharClassifier.Matches(mode, IToken.LocalSig))
            throw new ArgumentException("Two-pass decompilation does not support method header.", nameof(input));
        // A field signature is a single type followed by the name; no brackets or parameters are
        // written.
        if (CharClassifier.Matches(mode, IToken.Field))
        {
            input = WriteBoundedType(input, output, context, options, visited);
            if (name.Length > 0)
            {
                output.Write(' ');
                output.Write(name);
            }
            return input;
        }

        // HasThis and ExplicitThis are independent flag bits, so either, both or neither keyword
        // may appear.
        if ((mode & IToken.HasThis) != 0)
            WriterHelpers.WriteKeyword(output, "instance");
        if ((mode & IToken.ExplicitThis) != 0)
            WriterHelpers.WriteKeyword(output, "explicit");

        // Default bracket strings for the parameter list; a GenericInst signature switches them to
        // the escaped angle brackets and skips the calling-convention keyword.
        string methodHeaderOpenBrace = StringTable2.Get(1680915990);
        string methodHeaderCloseBrace = StringTable2.Get(1680915998);
        if (CharClassifier.Matches(mode, IToken.GenericInst))
        {
            methodHeaderOpenBrace = LessThanEntity();
            methodHeaderCloseBrace = GreaterThanEntity();
        }
        else
        {
            // Only the low nibble selects the convention name; for example a byte of 0x25 gives
            // index 5.
            uint modeIndex = (byte)mode & 0x0Fu;
            string modeText = modeIndex < callingConventionNames.Length
                ? callingConventionNames[modeIndex]
                : StringTable2.Get(1680884490) + modeIndex.ToString() + StringTable2.Get(1680915998);
            WriterHelpers.WriteKeyword(output, modeText);
        }

        // The generic arity is present only when the Generic flag is set; the count that follows
        // is always read and, for GenericInst, counts type arguments.
        int genericArity = 0;
        if ((mode & IToken.Generic) != 0)
            genericArity = AsnReader.ReadCompressedUInt32(ref input);
        int argc = AsnReader.ReadCompressedUInt32(ref input);
        // Return type, its marshaling text and the name are written only for ordinary method
        // signatures, not for a generic instantiation.
        if (!CharClassifier.Matches(mode, IToken.GenericInst))
        {
            // The return value's description sits at parameters[argc], after all parameter
            // entries.
            if (parameters is not null)
                WriteAccessFlags(output, parameters[argc].Flags);
            input = WriteBoundedType(input, output, context, options, visited);
            if (parameters is not null)
            {
                output.Write(' ');
                WriteCustomAttribute(output, context, (LongToken)parameters[argc].Token);
            }
            if (!string.IsNullOrEmpty(name))
            {
                output.Write(' ');
                output.Write(name);
            }
            // The arity suffix appears only when requested and non-zero; arity 2 is written as the
            // escaped less-than, [2], then the escaped greater-than.
            if (genericArity != 0 & writeGenericArity)
            {
                output.Write(LessThanEntity());
                output.Write('[');
                output.Write(genericArity.ToString());
                output.Write(']');
                output.Write(GreaterThanEntity());
            }
        }

        output.Write(methodHeaderOpenBrace);

        bool paramsPresent = false;
        int paramIndex = 0;
        // Runs while bytes remain. A Sentinel byte writes the table text and is consumed without
        // using up an argument; any other byte stops the loop once argc reaches zero, leaving
        // trailing bytes to the caller.
        while (input.GetRemaining() > 0)
        {
            if (input.PeekByte() == (byte)ResolutionResult.Sentinel)
            {
                // The comma goes before every item after the first, sentinel marks included.
                if (paramsPresent)
                    output.Write(',');
                output.Write(StringTable2.Get(1680884538));
                input++;
            }
            else
            {
                if (argc <= 0)
                    break;
                if (paramsPresent)
                    output.Write(',');
                // When descriptions are given, paramIndex selects the entry, so it must track
                // written parameters and ignore sentinels.
                if (parameters is not null)
                    WriteAccessFlags(output, parameters[paramIndex].Flags);
                input = WriteBoundedType(input, output, context, options, visited);
                if (parameters is not null)
                {
                    var param = parameters[paramIndex];
                    output.Write(' ');
                    WriteCustomAttribute(output, context, (LongToken)param.Token);
                    output.Write(FormatIdentifierAlways(param.Name, Kind.Default));
                }
                // Decremented only for real parameters, so a leftover positive value after the
                // loop means the blob ended early.
                argc--;
                paramIndex++;
            }
            // Set after both branches, so a leading sentinel also causes the next item to get a
            // comma.
            paramsPresent = true;
        }

        // Validate argument count
        if (argc > 0)
            WriterHelpers.WriteError(output, "too few arguments");

        // The closing bracket is written even when the too-few-arguments error was reported.
        output.Write(methodHeaderCloseBrace);
        return input;
    }

    /// <summary>
    /// Writes a parenthesized parameter list from a signature whose first compressed value is
    /// skipped and whose second is the parameter count. Indexed lists give each parameter a number
    /// and name, and entries whose Flags equal -1 are consumed silently; other lists name
    /// parameters as the base name, an underscore and a running index, such as b_1, b_2 when the
    /// first index is 1.
    /// </summary>
    public Cursor WriteParameterList(Cursor input, IndentingWriter output, AssemblyContext context, ParamMarshalList? list, WriteOptions options)
    {
        bool indexed = false;
        string? baseName = null;
        int index = 0;
        if (list != null)
        {
            indexed = list.IsIndexed();
            if (!indexed)
            {
                // The base name comes from the first entry, or from the string table when that
                // entry has no name.
                baseName = list[0].Name ?? StringTable2.Get(1680884555);
                index = list.GetFirstIndex();
            }
        }

        // The leading calling-convention value is read only to advance the cursor.
        AsnReader.ReadCompressedUInt32(ref input);
        int count = AsnReader.ReadCompressedUInt32(ref input);
        output.Write('(');
        bool needComma = false;
        while (input.GetRemaining() > 0)
        {
            if (count <= 0)
                break;
            // The index counts every parameter, skipped ones included, so list entries must line
            // up with blob positions.
            if (indexed && list![index].Flags == (AccessFlags)(-1))
            {
                // Writing to a null writer still advances the cursor past the skipped type,
                // keeping later parameters aligned.
                input = WriteBoundedType(input, IndentingWriter.CreateNull(), context, options, null);
            }
            else
            {
                if (needComma)
                    output.Write(',');
                if (indexed)
                {
                    output.Write('[');
                    // The flags are narrowed to 16 bits, sign-extended, then shown unsigned; flags
                    // 0xFFFE become short -2 and print as 4294967294.
                    output.Write(((uint)(short)list![index].Flags).ToString());
                    output.Write(StringTable2.Get(1680927217));
                }
                input = WriteBoundedType(input, output, context, options, null);
                if (list != null)
                {
                    if (indexed)
                    {
                        output.Write(' ');
                        output.Write(FormatIdentifier(list[index].Name, Kind.Default));
                    }
                    else
                    {
                        output.Write(' ');
                        output.Write(baseName);
                        output.Write('_');
                        output.Write(index.ToString());
                    }
                }
                needComma = true;
            }
            count--;
            index++;
        }
        // Reports a blob that ran out before the declared count; the closing parenthesis is still
        // written.
        if (count > 0)
            WriterHelpers.WriteError(output, "too few arguments");
        output.Write(')');
        return input;
    }

    /// <summary>
    /// Renders one element into a buffer first; if the exact bytes it consumed match an override in
    /// the context, the override reference is written and the buffered text dropped. Either way the
    /// returned cursor is the same, so callers advance identically.
    /// </summary>
    Cursor WriteBoundedType(Cursor input, IndentingWriter output, AssemblyContext context, WriteOptions options, ImmutableHashSet<LongToken>? visited)
    {
        using var buffer = new StringWriter();
        using var writer = output.Create(buffer, false);
        var start = input;
        var end = WriteSignatureElement(input, writer, context, options, visited);
        // Only a non-empty slice is looked up, so an element that consumed nothing never matches
        // an override.
        if (end > start)
        {
            var segment = start.Slice(0, end - start);
            if (GetContext().TryGetOverride(segment, out var nameOverride))
            {
                WriterHelpers.WriteReference(output, (LongToken)nameOverride.GetToken(), FormatIdentifierAlways(nameOverride.GetName(), Kind.Default));
                return end;
            }
        }
        output.Write(buffer.ToString());
        return end;
    }

    /// <summary>
    /// Reads one type from the cursor. Modifier element types (SzArray, CModOpt, CModReqd, Pinned,
    /// Ptr, ByRef) add text to a suffix and loop to read the next byte; the first other element
    /// type is written directly and ends the loop. Each modifier is inserted at the front, so for
    /// Ptr, SzArray, I4 the output is the int32 keyword, then the array text, then the pointer
    /// text.
    /// </summary>
    public Cursor WriteSignatureElement(Cursor input, IndentingWriter output, AssemblyContext context, WriteOptions options, ImmutableHashSet<LongToken>? visited)
    {
        StringBuilder? suffix = null;
        bool more;
        do
        {
            more = false;
            // Exactly one byte is the element type; any further data for it is read inside its
            // case.
            var elementType = (ResolutionResult)input.ReadByte();
            string? prefix = null;
            switch (elementType)
            {
                case ResolutionResult.Void:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680911401));
                    break;
                case ResolutionResult.Boolean:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680911454));
                    break;
                case ResolutionResult.Char:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680911427));
                    break;
                case ResolutionResult.I1:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680911458));
                    break;
                case ResolutionResult.U1:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912312));
                    break;
                case ResolutionResult.I2:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912279));
                    break;
                case ResolutionResult.U2:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912300));
                    break;
                case ResolutionResult.I4:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912283));
                    break;
                case ResolutionResult.U4:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912351));
                    break;
                case ResolutionResult.I8:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912271));
                    break;
                case ResolutionResult.U8:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912322));
                    break;
                case ResolutionResult.R4:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912377));
                    break;
                case ResolutionResult.R8:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912363));
                    break;
                case ResolutionResult.U:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680884595));
                    break;
                case ResolutionResult.I:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680884577));
                    break;
                case ResolutionResult.Object:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912177));
                    break;
                case ResolutionResult.String:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912164));
                    break;
                case ResolutionResult.TypedByRef:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680912128));
                    break;

                // The keyword depends on value type versus class; a nil type token writes table
                // text instead of a reference.
                case ResolutionResult.ValueType:
                case ResolutionResult.Class:
                    {
                        WriterHelpers.WriteKeyword(
                            output,
                            elementType == ResolutionResult.ValueType ? StringTable2.Get(1680877037) : StringTable2.Get(1680879861));
                        var typeToken = AsnReader.ReadTypeToken(ref input);
                        if (typeToken.IsNil())
                            output.Write(StringTable2.Get(1680884368));
                        else
                            WriteTypeReference(output, typeToken, context, options, visited);
                        break;
                    }

                // Array text goes in front of any suffix already gathered, then the loop reads the
                // element type.
                case ResolutionResult.SzArray:
                    suffix ??= new StringBuilder();
                    suffix.Insert(0, StringTable2.Get(1680913661));
                    more = true;
                    break;

                // General arrays write the element type through WriteBoundedType first, then rank,
                // sizes and lower bounds, so their bracket text follows the element type directly
                // rather than through the suffix.
                case ResolutionResult.Array:
                    {
                        input = WriteBoundedType(input, output, context, options, visited);
                        int rank = AsnReader.ReadCompressedUInt32(ref input);
                        // A zero rank is reported as an error and the case stops, leaving any size
                        // and bound values unread.
                        if (rank == 0)
                        {
                            WriterHelpers.WriteError(output, StringTable2.Get(1680884407));
                            break;
                        }
                        int numSizes = AsnReader.ReadCompressedUInt32(ref input);
                        // Counts larger than the rank would index past the dimensions, so the blob
                        // is rejected with InvalidDataException.
                        if (numSizes > rank)
                            throw new InvalidDataException(StringTable2.Get(1680884399));
                        var sizes = new int[numSizes];
                        for (int i = 0; i < numSizes; i++)
                            sizes[i] = AsnReader.ReadCompressedUInt32(ref input);
                        int numLowBounds = AsnReader.ReadCompressedUInt32(ref input);
                        if (numLowBounds > rank)
                            throw new InvalidDataException(StringTable2.Get(1680884399));
                        var lowBounds = new int[numLowBounds];
                        for (int i = 0; i < numLowBounds; i++)
                            lowBounds[i] = AsnReader.ReadCompressedInt32(ref input);

                        output.Write('[');
                        // A rank-1 array with no sizes or bounds writes a single table string
                        // inside the brackets.
                        if (rank == 1 && numSizes == 0 && numLowBounds == 0)
                        {
                            output.Write(StringTable2.Get(1680884538));
                        }
                        else
                        {
                            // Per dimension: a size with no or zero lower bound prints the size; a
                            // non-zero lower bound prints lower bound, table text and, if a size
                            // exists, the upper bound lower plus size minus one. Lower bound 2
                            // with size 5 gives 2 and 6; rank 3 with only size 4 gives 4,,.
                            for (int i = 0; i < rank; i++)
                            {
                                if ((i >= numLowBounds || lowBounds[i] == 0) && i < numSizes)
                                {
                                    output.Write(sizes[i].ToString());
                                }
                                else if (i < numLowBounds)
                                {
                                    output.Write(lowBounds[i].ToString());
                                    output.Write(StringTable2.Get(1680884538));
                                    if (i < numSizes)
                                        output.Write((lowBounds[i] + sizes[i] - 1).ToString());
                                }
                                if (i < rank - 1)
                                    output.Write(',');
                            }
                        }
                        output.Write(']');
                        break;
                    }

                // Class type parameters print as ! followed by the name when
                // TryWriteUniqueOverloadName finds a unique one, otherwise the number.
                case ResolutionResult.Var:
                    {
                        output.Write('!');
                        int number = AsnReader.ReadCompressedUInt32(ref input);
                        if (!TryWriteUniqueOverloadName(options.TypeContext, (ITextAppender)output, number, context))
                            output.Write(number.ToString());
                        break;
                    }

                // Method type parameters use the method context and a table-string prefix, with
                // the same name-or-number rule.
                case ResolutionResult.MVar:
                    {
                        output.Write(StringTable2.Get(1680895143));
                        int number = AsnReader.ReadCompressedUInt32(ref input);
                        if (!TryWriteUniqueOverloadName(options.MethodContext, (ITextAppender)output, number, context))
                            output.Write(number.ToString());
                        break;
                    }

                // A function pointer writes its keyword and then a nested method signature with a
                // fixed table name, no parameter descriptions and no arity suffix.
                case ResolutionResult.FnPtr:
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680922413));
                    input = WriteMethodSignature(input, StringTable2.Get(1680913653), output, context, null, options, false, visited);
                    break;

                // The generic type comes first, then the argument count and each argument in
                // escaped angle brackets, separated by commas.
                case ResolutionResult.GenericInst:
                    {
                        input = WriteBoundedType(input, output, context, options, visited);
                        output.Write(LessThanEntity());
                        int argCount = AsnReader.ReadCompressedUInt32(ref input);
                        bool needComma = false;
                        for (int i = 0; i < argCount; i++)
                        {
                            if (needComma)
                                output.Write(',');
                            input = WriteBoundedType(input, output, context, options, visited);
                            needComma = true;
                        }
                        output.Write(GreaterThanEntity());
                        break;
                    }

                // The modifier keyword, type and closing parenthesis are built in a separate
                // buffer and become a prefix, so they print after the type they modify.
                case ResolutionResult.CModOpt:
                case ResolutionResult.CModReqd:
                    {
                        string keyword = elementType == ResolutionResult.CModOpt ? StringTable2.Get(1680884416) : StringTable2.Get(1680884465);
                        var modifierToken = AsnReader.ReadTypeToken(ref input);
                        var buffer = new StringWriter();
                        var writer = output.Create(buffer, false);
                        WriterHelpers.WriteKeyword(writer, keyword);
                        WriteTypeReference(writer, modifierToken, context, options, visited);
                        writer.Write(')');
                        prefix = buffer.ToString();
                        break;
                    }

                // Pinned, pointer and by-ref markers are pure prefixes; the loop continues to read
                // the type they apply to.
                case ResolutionResult.Pinned:
                    prefix = StringTable2.Get(1680884450);
                    break;
                case ResolutionResult.Ptr:
                    prefix = StringTable2.Get(1680913653);
                    break;
                case ResolutionResult.ByRef:
                    prefix = AmpersandEntity();
                    break;

                // An unknown non-zero byte is reported with its value; a zero byte writes nothing.
                // Both end the element after one byte.
                default:
                    if ((byte)elementType != 0)
                        WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680884244), (int)(byte)elementType));
                    break;
            }

            // Any prefix set by this pass keeps the loop going for another byte.
            if (prefix != null)
            {
                suffix ??= new StringBuilder();
                suffix.Insert(0, prefix);
                more = true;
            }
        } while (more);

        // The gathered modifiers are written once, after the final type.
        if (suffix != null)
            output.Write(suffix.ToString());
        return input;
    }

    /// <summary>
    /// Writes a token as type, assembly or module text, dispatching on its table. A default token
    /// writes table text, and a token that fails validation writes an error. TypeRef, TypeDef and
    /// TypeSpec tokens extend the visited set before recursing, so a scope or blob that leads back
    /// to the same token throws instead of looping.
    /// </summary>
    public void WriteTypeReference(IndentingWriter output, LongToken token, AssemblyContext context, WriteOptions options, ImmutableHashSet<LongToken>? visited)
    {
        if (token == default)
        {
            output.Write(StringTable2.Get(1680884274));
            return;
        }
        if (!NameResolver.IsValid(context, (CompactToken)token))
        {
            WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680870816), TypeRefHelpers.FormatToken(token)));
            return;
        }

        switch (token.GetTable())
        {
            case AttributeTarget.TypeRef:
            case AttributeTarget.TypeDef:
                {
                    // An override replaces both the scope and the name for this token.
                    if (GetContext().TryGetOverride(token, out var nameOverride))
                    {
                        WriterHelpers.WriteReference(output, (LongToken)nameOverride.GetToken(), FormatIdentifierAlways(nameOverride.GetName(), Kind.Default));
                        return;
                    }

                    LongToken scope;
                    string? name;
                    string? ns;
                    if (token.GetTable() == AttributeTarget.TypeRef)
                    {
                        var typeRef = context.GetTypeRef((SubjectReference)token);
                        scope = typeRef.GetResolutionScope();
                        name = NameResolver.ReadString(typeRef.GetName(), context);
                        ns = NameResolver.ReadString(typeRef.GetNamespace(), context);
                    }
                    else
                    {
                        var typeDef = context.GetTypeDef((AttributeReference)token);
                        scope = (LongToken)(typeDef.IsNested() ? typeDef.GetEnclosingType() : default(AttributeReference));
                        name = NameResolver.ReadString(typeDef.GetName(), context);
                        ns = NameResolver.ReadString(typeDef.GetNamespace(), context);
                    }
                    // Empty names, and tokens listed in ExpandingTypes, become a placeholder here.
                    name = ResolveName(name, token);

                    // Scope text precedes the name; the slash is added only when the scope is
                    // itself a type, since assembly and module scopes write their own brackets.
                    if (scope == default || !scope.IsNil())
                    {
                        WriteTypeReference(output, scope, context, options, WithVisitedType(visited, token));
                        if (scope.GetTable() == AttributeTarget.TypeRef || scope.GetTable() == AttributeTarget.TypeDef)
                            output.Write('/');
                    }

                    // TypeDef names are written as references to the row, TypeRef names as plain
                    // text with the namespace joined by a dot.
                    if (token.GetTable() == AttributeTarget.TypeDef)
                    {
                        WriterHelpers.WriteReference(output, token, JoinQualifiedName(ns, name));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(ns))
                        {
                            output.Write(FormatIdentifierAlways(ns, Kind.Default));
                            output.Write('.');
                        }
                        output.Write(FormatIdentifierAlways(name, Kind.Default));
                    }

                    if (!EmitComments)
                        break;
                    WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680884280), TypeRefHelpers.FormatToken(token)));
                    return;
                }

            case AttributeTarget.AssemblyRef:
                {
                    string? assemblyName;
                    // A name from NameOverrides takes precedence over the AssemblyRef row's name.
                    if (NameOverrides == null || !NameOverrides.TryGetValue((CellItem)token, out assemblyName))
                        assemblyName = NameResolver.ReadString(context.GetAssemblyRef((CellItem)token).GetName(), context);
                    // An empty assembly name writes nothing at all, not even brackets.
                    if (string.IsNullOrEmpty(assemblyName))
                        break;
                    output.Write('[');
                    WriterHelpers.WriteReference(output, token, FormatIdentifierAlways(assemblyName, Kind.Default));
                    if (EmitComments)
                        WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680884280), TypeRefHelpers.FormatToken(token)));
                    output.Write(']');
                    return;
                }

            case AttributeTarget.Assembly:
                {
                    string? assemblyName = null;
                    // Only row 1 of the Assembly table is read; any other row has no name and
                    // writes nothing.
                    if (ArrayRankLimits.GetRowNumber(token) == 1)
                        assemblyName = NameResolver.ReadString(context.GetAssembly().GetName(), context);
                    if (string.IsNullOrEmpty(assemblyName))
                        break;
                    output.Write('[');
                    WriterHelpers.WriteReference(output, token, FormatIdentifierAlways(assemblyName, Kind.Default));
                    if (EmitComments)
                        WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680884311), TypeRefHelpers.FormatToken(token)));
                    output.Write(']');
                    return;
                }

            case AttributeTarget.ModuleRef:
                {
                    // Module references write brackets containing a table keyword and the module
                    // name; an empty name writes nothing.
                    string? moduleName = NameResolver.ReadString(context.GetModuleRef((ModuleRefToken)token).GetName(), context);
                    if (string.IsNullOrEmpty(moduleName))
                        break;
                    output.Write('[');
                    WriterHelpers.WriteKeyword(output, StringTable2.Get(1680884292));
                    WriterHelpers.WriteReference(output, token, FormatIdentifierAlways(moduleName, Kind.Default));
                    if (EmitComments)
                        WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680884280), TypeRefHelpers.FormatToken(token)));
                    output.Write(']');
                    return;
                }

            case AttributeTarget.TypeSpec:
                {
                    // A TypeSpec is written either as its override or by parsing its signature
                    // blob; an empty blob produces only a comment.
                    if (GetContext().TryGetOverride(token, out var specOverride))
                    {
                        WriterHelpers.WriteReference(output, (LongToken)specOverride.GetToken(), FormatIdentifierAlways(specOverride.GetName(), Kind.Default));
                    }
                    else
                    {
                        var signature = TypeRefHelpers.OpenBlob(context.GetTypeSpec((TokenHandle27)token).GetSignature(), context);
                        if (signature.GetLength() == 0)
                            WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680884341), TypeRefHelpers.FormatToken(token)));
                        else
                            WriteSignatureElement(signature, output, context, options, WithVisitedType(visited, token));
                    }
                    if (!EmitComments)
                        break;
                    WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680884280), TypeRefHelpers.FormatToken(token)));
                    return;
                }

            // Module tokens write nothing.
            case AttributeTarget.Module:
                break;

            default:
                WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680981397), TypeRefHelpers.FormatToken(token)));
                break;
        }
    }

    /// <summary>
    /// Returns a new set containing the token and throws BadImageFormatException if it is already
    /// present. The sets are immutable, so sibling recursions each see only their own path; for A
    /// nested in B nested in A, the second A throws.
    /// </summary>
    static ImmutableHashSet<LongToken> WithVisitedType(ImmutableHashSet<LongToken>? visited, LongToken token)
    {
        if (visited is null)
            return ImmutableHashSet<LongToken>.Empty.Add(token);
        if (visited.Contains(token))
            throw new BadImageFormatException(StringTable2.Get(1680981432));
        return visited.Add(token);
    }

    /// <summary>
    /// Maps a marshaling kind to one of three results: a keyword for kinds written directly, an
    /// empty string for kinds TryWriteMarshalSpec handles itself, and null for unknown codes, which
    /// makes TryWriteMarshalSpec fail.
    /// </summary>
    static string? GetPrimitiveKeyword(PrimitiveKind kind)
    {
        string? name;
        switch (kind)
        {
            case PrimitiveKind.Void:
                name = StringTable2.Get(1680981447);
                break;
            case PrimitiveKind.Boolean:
                name = StringTable2.Get(1680981451);
                break;
            case PrimitiveKind.I1:
                name = StringTable2.Get(1680981503);
                break;
            case PrimitiveKind.U1:
                name = StringTable2.Get(1680981475);
                break;
            case PrimitiveKind.I2:
                name = StringTable2.Get(1680981278);
                break;
            case PrimitiveKind.U2:
                name = StringTable2.Get(1680981249);
                break;
            case PrimitiveKind.I4:
                name = StringTable2.Get(1680981307);
                break;
            case PrimitiveKind.U4:
                name = StringTable2.Get(1680981294);
                break;
            case PrimitiveKind.I8:
                name = StringTable2.Get(1680981336);
                break;
            case PrimitiveKind.U8:
                name = StringTable2.Get(1680981323);
                break;
            case PrimitiveKind.R4:
                name = StringTable2.Get(1680981349);
                break;
            case PrimitiveKind.R8:
                name = StringTable2.Get(1680981142);
                break;
            case PrimitiveKind.SysChar:
                name = StringTable2.Get(1680981127);
                break;
            case PrimitiveKind.Variant:
                name = StringTable2.Get(1680981128);
                break;
            case PrimitiveKind.Currency:
                name = StringTable2.Get(1680981177);
                break;
            case PrimitiveKind.Decimal:
                name = StringTable2.Get(1680981161);
                break;
            case PrimitiveKind.Date:
                name = StringTable2.Get(1680981210);
                break;
            case PrimitiveKind.BStr:
                name = StringTable2.Get(1680981198);
                break;
            case PrimitiveKind.LPStr:
                name = StringTable2.Get(1680981234);
                break;
            case PrimitiveKind.LPWStr:
                name = StringTable2.Get(1680981221);
                break;
            case PrimitiveKind.LPTStr:
                name = StringTable2.Get(1680981015);
                break;
            case PrimitiveKind.ObjectRef:
                name = StringTable2.Get(1680981017);
                break;
            case PrimitiveKind.Struct:
                name = StringTable2.Get(1680981000);
                break;
            case PrimitiveKind.Error:
                name = StringTable2.Get(1680981050);
                break;
            case PrimitiveKind.Int:
                name = StringTable2.Get(1680981037);
                break;
            case PrimitiveKind.UInt:
                name = StringTable2.Get(1680981074);
                break;
            case PrimitiveKind.NestedStruct:
                name = StringTable2.Get(1680981062);
                break;
            case PrimitiveKind.ByValStr:
                name = StringTable2.Get(1680981105);
                break;
            case PrimitiveKind.AnsiBStr:
                name = StringTable2.Get(1680981089);
                break;
            case PrimitiveKind.TBStr:
                name = StringTable2.Get(1680981904);
                break;
            case PrimitiveKind.VariantBool:
                name = StringTable2.Get(1680981891);
                break;
            case PrimitiveKind.Func:
                name = StringTable2.Get(1680981951);
                break;
            case PrimitiveKind.AsAny:
                name = StringTable2.Get(1680981921);
                break;
            case PrimitiveKind.LPStruct:
                name = StringTable2.Get(1680981971);
                break;
            case PrimitiveKind.None:
            case PrimitiveKind.Ptr:
            case PrimitiveKind.FixedSysString:
            case PrimitiveKind.IUnknown:
            case PrimitiveKind.IDispatch:
            case PrimitiveKind.Interface:
            case PrimitiveKind.SafeArray:
            case PrimitiveKind.FixedArray:
            case PrimitiveKind.Array:
            case PrimitiveKind.CustomMarshaler:
            case PrimitiveKind.Max:
                name = string.Empty;
                break;
            default:
                name = null;
                break;
        }
        return name;
    }

    /// <summary>
    /// Writes the marshaling descriptor of a Field or Param token; nil tokens, other tables and
    /// rows without a descriptor write nothing. The structured form is rendered into a buffer
    /// first; if parsing fails, the buffer is dropped and the raw descriptor bytes are written in
    /// hex between table strings.
    /// </summary>
    public void WriteCustomAttribute(IndentingWriter output, AssemblyContext context, LongToken token)
    {
        if (token.IsNil())
            return;

        AlgorithmIdentifier marshal;
        switch (token.GetTable())
        {
            case AttributeTarget.Field:
                marshal = TypeRefHelpers.GetField((FieldToken)token, context).GetMarshal();
                break;
            case AttributeTarget.Param:
                marshal = TypeRefHelpers.GetParam((SpanItem)token, context).GetMarshal();
                break;
            default:
                marshal = default;
                break;
        }
        if (marshal.IsNil())
            return;

        var blob = TypeRefHelpers.OpenBlob(marshal, context);
        using var buffer = new StringWriter();
        using var writer = output.Create(buffer, false);
        // Buffering keeps a half-parsed descriptor from reaching the output.
        if (TryWriteMarshalSpec(writer, blob))
        {
            output.Write(buffer.ToString());
            return;
        }
        output.Write(' ');
        WriterHelpers.WriteKeyword(output, StringTable2.Get(1680909889));
        output.Write(StringTable2.Get(1680981955));
        // Each remaining byte is written separately, using the table format string.
        while (blob.GetRemaining() != 0)
        {
            output.Write(' ');
            output.Write(blob.ReadByte().ToString(StringTable2.Get(1680877117)));
        }
        output.Write(StringTable2.Get(1680981962));
    }

    /// <summary>
    /// Reads marshaling codes until the blob ends or a code at or above Max appears, returning
    /// false on an unreadable value or unknown kind. Ptr and Array set flags that apply after the
    /// next keyword: Ptr then I4 gives the keyword and an asterisk, and Array then an element kind
    /// gives the keyword and a bracket with count and size parameter.
    /// </summary>
    bool TryWriteMarshalSpec(IndentingWriter output, Cursor blob)
    {
        string? keyword;
        PrimitiveKind kind;
        int code;
        bool isPointer = false;
        bool isArray = false;
        output.Write(' ');
        WriterHelpers.WriteKeyword(output, StringTable2.Get(1680909889));
        output.Write('(');
        while (blob.GetRemaining() > 0)
        {
            if (!AsnReader.TryRead(ref blob, out code))
                return false;
            kind = (PrimitiveKind)code;
            keyword = GetPrimitiveKeyword(kind);
            if (keyword == null)
                return false;

            // An empty keyword marks a kind needing extra reading; None and Max fall through with
            // nothing written.
            if (keyword.Length == 0)
            {
                switch (kind)
                {
                    case PrimitiveKind.Ptr:
                        isPointer = true;
                        break;

                    // A SafeArray takes an optional variant type. Its low 12 bits choose the
                    // element keyword, where VT_EMPTY gives none and unknown values fail; the high
                    // bits choose VT_ARRAY, VT_VECTOR, VT_BYREF or a combination of them. For
                    // 0x2003 the low bits give VT_I4 and the high bits VT_ARRAY.
                    case PrimitiveKind.SafeArray:
                        {
                            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680982015));
                            var variantType = VarEnum.VT_EMPTY;
                            if (blob.GetRemaining() > 0)
                            {
                                if (!AsnReader.TryRead(ref blob, out int vt))
                                    return false;
                                variantType = (VarEnum)vt;
                            }
                            keyword = (variantType & (VarEnum)0xFFF) switch
                            {
                                VarEnum.VT_EMPTY => string.Empty,
                                VarEnum.VT_NULL => StringTable2.Get(1680981998),
                                VarEnum.VT_VARIANT => StringTable2.Get(1680981128),
                                VarEnum.VT_CY => StringTable2.Get(1680981177),
                                VarEnum.VT_VOID => StringTable2.Get(1680981447),
                                VarEnum.VT_BOOL => StringTable2.Get(1680981451),
                                VarEnum.VT_I1 => StringTable2.Get(1680981503),
                                VarEnum.VT_I2 => StringTable2.Get(1680981278),
                                VarEnum.VT_I4 => StringTable2.Get(1680981307),
                                VarEnum.VT_I8 => StringTable2.Get(1680981336),
                                VarEnum.VT_R4 => StringTable2.Get(1680981349),
                                VarEnum.VT_R8 => StringTable2.Get(1680981142),
                                VarEnum.VT_UI1 => StringTable2.Get(1680981475),
                                VarEnum.VT_UI2 => StringTable2.Get(1680981249),
                                VarEnum.VT_UI4 => StringTable2.Get(1680981294),
                                VarEnum.VT_UI8 => StringTable2.Get(1680981323),
                                VarEnum.VT_PTR => StringTable2.Get(1680981778),
                                VarEnum.VT_DECIMAL => StringTable2.Get(1680981161),
                                VarEnum.VT_DATE => StringTable2.Get(1680981210),
                                VarEnum.VT_BSTR => StringTable2.Get(1680981198),
                                VarEnum.VT_LPSTR => StringTable2.Get(1680981234),
                                VarEnum.VT_LPWSTR => StringTable2.Get(1680981221),
                                VarEnum.VT_UNKNOWN => StringTable2.Get(1680981785),
                                VarEnum.VT_DISPATCH => StringTable2.Get(1680981769),
                                VarEnum.VT_SAFEARRAY => StringTable2.Get(1680982015),
                                VarEnum.VT_INT => StringTable2.Get(1680981037),
                                VarEnum.VT_UINT => StringTable2.Get(1680981816),
                                VarEnum.VT_ERROR => StringTable2.Get(1680981050),
                                VarEnum.VT_HRESULT => StringTable2.Get(1680981844),
                                VarEnum.VT_CARRAY => StringTable2.Get(1680981829),
                                VarEnum.VT_USERDEFINED => StringTable2.Get(1680981879),
                                VarEnum.VT_RECORD => StringTable2.Get(1680981860),
                                VarEnum.VT_FILETIME => StringTable2.Get(1680981654),
                                VarEnum.VT_BLOB => StringTable2.Get(1680981638),
                                VarEnum.VT_STREAM => StringTable2.Get(1680981642),
                                VarEnum.VT_STORAGE => StringTable2.Get(1680981692),
                                VarEnum.VT_STREAMED_OBJECT => StringTable2.Get(1680981677),
                                VarEnum.VT_STORED_OBJECT => StringTable2.Get(1680981702),
                                VarEnum.VT_BLOB_OBJECT => StringTable2.Get(1680981745),
                                VarEnum.VT_CF => StringTable2.Get(1680981742),
                                VarEnum.VT_CLSID => StringTable2.Get(1680981524),
                                _ => null,
                            };
                            if (keyword == null)
                                return false;
                            WriterHelpers.WriteKeyword(output, keyword);

                            // The mask -4096 keeps bits 12 and up; the unnamed values are
                            // combinations of VT_VECTOR, VT_ARRAY and VT_BYREF.
                            keyword = (variantType & (VarEnum)(-4096)) switch
                            {
                                VarEnum.VT_ARRAY => StringTable2.Get(1680913661),
                                VarEnum.VT_VECTOR => StringTable2.Get(1680981511),
                                VarEnum.VT_BYREF => "&",
                                (VarEnum)0x6000 => StringTable2.Get(1680981513),
                                (VarEnum)0x5000 => StringTable2.Get(1680981567),
                                (VarEnum)0x3000 => StringTable2.Get(1680981536),
                                (VarEnum)0x7000 => StringTable2.Get(1680981584),
                                _ => string.Empty,
                            };
                            WriterHelpers.WriteKeyword(output, keyword);
                            // Cleared so the shared tail below writes no further keyword for a
                            // SafeArray.
                            keyword = string.Empty;

                            if (blob.GetRemaining() > 0)
                            {
                                // The optional user-defined subtype must decode to a non-null
                                // string; an empty one is skipped, others are written raw inside
                                // quotes.
                                if (!AsnReader.TryRead(ref blob, out string? subType) || subType == null)
                                    return false;
                                if (!string.IsNullOrEmpty(subType))
                                {
                                    output.Write(StringTable2.Get(1680981583));
                                    output.Write(FormatIdentifierAlways(subType, Kind.RawText));
                                    output.Write('"');
                                }
                            }
                            break;
                        }

                    // Only the flag is set here; the element kind read on the next pass triggers
                    // the bracket text in the shared tail.
                    case PrimitiveKind.Array:
                        isArray = true;
                        break;

                    // The optional size value is written between table strings after the keyword.
                    case PrimitiveKind.FixedSysString:
                        {
                            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680981621));
                            output.Write(StringTable2.Get(1680981614));
                            if (blob.GetRemaining() > 0)
                            {
                                if (!AsnReader.TryRead(ref blob, out int size))
                                    return false;
                                output.Write(size.ToString());
                            }
                            output.Write(StringTable2.Get(1680980373));
                            break;
                        }

                    // The optional size goes in brackets, then the optional element kind is read
                    // at once so its keyword is written by the shared tail on this same pass.
                    case PrimitiveKind.FixedArray:
                        {
                            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680980381));
                            output.Write(StringTable2.Get(1680981614));
                            if (blob.GetRemaining() > 0)
                            {
                                if (!AsnReader.TryRead(ref blob, out int size))
                                    return false;
                                output.Write(size.ToString());
                            }
                            output.Write(']');
                            if (blob.GetRemaining() > 0)
                            {
                                if (!AsnReader.TryRead(ref blob, out code))
                                    return false;
                                kind = (PrimitiveKind)code;
                                keyword = GetPrimitiveKeyword(kind);
                                if (keyword == null)
                                    return false;
                            }
                            break;
                        }

                    // The interface keyword is written now, and the table keyword set below is
                    // written by the shared tail after the optional parenthesized parameter index.
                    case PrimitiveKind.Interface:
                    case PrimitiveKind.IUnknown:
                    case PrimitiveKind.IDispatch:
                        {
                            WriterHelpers.WriteKeyword(
                                output,
                                kind switch
                                {
                                    PrimitiveKind.Interface => StringTable2.Get(1680980362),
                                    PrimitiveKind.IUnknown => StringTable2.Get(1680981785),
                                    _ => StringTable2.Get(1680981769)
                                });
                            keyword = StringTable2.Get(1680879801);
                            if (blob.GetRemaining() <= 0)
                                break;
                            if (!AsnReader.TryRead(ref blob, out int iidParamIndex))
                                return false;
                            output.Write('(');
                            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680908586));
                            output.Write(StringTable2.Get(1680880540));
                            output.Write(iidParamIndex.ToString());
                            output.Write(')');
                            break;
                        }

                    // Reads four strings in order: GUID, unmanaged type, managed type, cookie. A
                    // missing or null one fails the whole descriptor. The unmanaged type is
                    // written only when the GUID is non-empty; empty managed type and cookie
                    // values write table placeholders.
                    case PrimitiveKind.CustomMarshaler:
                        {
                            bool hasGuid = false;
                            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680980409));
                            output.Write(StringTable2.Get(1680878888));
                            if (!AsnReader.TryRead(ref blob, out string? guid) || guid == null)
                                return false;
                            if (!string.IsNullOrEmpty(guid))
                            {
                                hasGuid = true;
                                output.Write('"');
                                output.Write(FormatIdentifierAlways(guid, Kind.RawText));
                                output.Write(StringTable2.Get(1680980395));
                            }
                            if (blob.GetRemaining() == 0)
                                return false;
                            if (!AsnReader.TryRead(ref blob, out string? unmanagedType) || unmanagedType == null)
                                return false;
                            if (hasGuid)
                            {
                                if (!string.IsNullOrEmpty(unmanagedType))
                                {
                                    output.Write('"');
                                    output.Write(FormatIdentifierAlways(unmanagedType, Kind.RawText));
                                    output.Write(StringTable2.Get(1680980395));
                                }
                                else
                                {
                                    output.Write(StringTable2.Get(1680980434));
                                }
                            }
                            if (blob.GetRemaining() == 0)
                                return false;
                            if (!AsnReader.TryRead(ref blob, out string? managedType) || managedType == null)
                                return false;
                            if (!string.IsNullOrEmpty(managedType))
                            {
                                output.Write('"');
                                output.Write(FormatIdentifierAlways(managedType, Kind.RawText));
                                output.Write(StringTable2.Get(1680980395));
                            }
                            else
                            {
                                output.Write(StringTable2.Get(1680980434));
                            }
                            if (blob.GetRemaining() == 0)
                                return false;
                            if (!AsnReader.TryRead(ref blob, out string? cookie) || cookie == null)
                                return false;
                            if (!string.IsNullOrEmpty(cookie))
                            {
                                // The cookie gets a table-driven substitution before it is written
                                // raw inside quotes.
                                cookie = cookie.Replace(StringTable2.Get(1680894538), StringTable2.Get(1680894578));
                                output.Write('"');
                                output.Write(cookie);
                                output.Write('"');
                            }
                            else
                            {
                                output.Write(StringTable2.Get(1680980440));
                            }
                            output.Write(')');
                            break;
                        }
                }
            }

            // The shared tail writes the keyword, then any pending pointer and array marks. Array
            // data holds up to three values: size parameter index, element count and flags; flags
            // with bit 0 clear drop the index. Values 2, 10, 0 give [10], and 2, 10, 1 give the
            // count, table text and 2 in brackets.
            if (!string.IsNullOrEmpty(keyword))
            {
                WriterHelpers.WriteKeyword(output, keyword);
                if (isPointer)
                {
                    output.Write('*');
                    isPointer = false;
                }
                if (isArray)
                {
                    int sizeParamIndex = -1;
                    int numElements = -1;
                    output.Write('[');
                    isArray = false;
                    if (blob.GetRemaining() > 0)
                    {
                        if (!AsnReader.TryRead(ref blob, out sizeParamIndex))
                            return false;
                        if (blob.GetRemaining() > 0)
                        {
                            if (!AsnReader.TryRead(ref blob, out numElements))
                                return false;
                            if (blob.GetRemaining() > 0)
                            {
                                if (!AsnReader.TryRead(ref blob, out int arrayFlags))
                                    return false;
                                if ((arrayFlags & 1) == 0)
                                    sizeParamIndex = -1;
                            }
                        }
                    }
                    if (numElements != -1)
                        output.Write(numElements.ToString());
                    if (sizeParamIndex != -1)
                    {
                        output.Write(StringTable2.Get(1680980431));
                        output.Write(sizeParamIndex.ToString());
                    }
                    output.Write(']');
                }
            }
            // Max and higher codes end reading; any bytes after them are ignored.
            if (kind >= PrimitiveKind.Max)
                break;
        }

        // Flags still pending when the blob ends are applied without a keyword; here the array
        // data has no flags value, only index and count.
        if (isPointer)
        {
            output.Write('*');
            isPointer = false;
        }
        if (isArray)
        {
            int sizeParamIndex = -1;
            int numElements = -1;
            output.Write('[');
            isArray = false;
            if (blob.GetRemaining() > 0)
            {
                if (!AsnReader.TryRead(ref blob, out sizeParamIndex))
                    return false;
                if (blob.GetRemaining() > 0 && !AsnReader.TryRead(ref blob, out numElements))
                    return false;
            }
            if (numElements != -1)
                output.Write(numElements.ToString());
            if (sizeParamIndex != -1)
            {
                output.Write(StringTable2.Get(1680980431));
                output.Write(sizeParamIndex.ToString());
            }
            output.Write(']');
        }
        // The closing text is written only on success; every false return leaves the caller to
        // discard the buffer.
        output.Write(StringTable2.Get(1680880127));
        return true;
    }

    /// <summary>
    /// Writes the In, Out and Optional keywords present in the flags; comparing columns adds a
    /// trailing space only when at least one was written.
    /// </summary>
    static void WriteAccessFlags(IndentingWriter output, AccessFlags flags)
    {
        int column = output.GetColumn();
        if ((flags & AccessFlags.In) != 0)
            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680980469));
        if ((flags & AccessFlags.Out) != 0)
            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680980474));
        if ((flags & AccessFlags.Optional) != 0)
            WriterHelpers.WriteKeyword(output, StringTable2.Get(1680980462));

        if (output.GetColumn() != column)
            output.Write(' ');
    }

    /// <summary>
    /// Writes each byte in hex, 16 per line. After a full line, if any of its bytes was classified
    /// as text, its characters (others shown as dots) follow as a comment. The line break comes
    /// when the 17th byte is read, so a 16-byte dump stays on one line.
    /// </summary>
    public void WriteHexDump(IndentingWriter output, Cursor data, HexDumpOptions options)
    {
        int count = 0;
        var ascii = new StringBuilder();
        int startColumn = output.GetColumn();
        string? padding = null;
        bool hasText = false;
        bool leadingSpace = (options & HexDumpOptions.LeadingSpace) != 0;
        while (data.GetRemaining() != 0)
        {
            byte b = data.ReadByte();
            if (count == 16)
            {
                if (hasText)
                {
                    string text = output.UnsafeGetEscapedText(ascii.ToString());
                    WriterHelpers.WriteComment(output, string.Concat(StringTable2.Get(1680980273), text));
                    hasText = false;
                }
                ascii.Clear();
                WriterHelpers.WriteLine((ITextAppender)output);
                output.GetColumn();
                if ((options & HexDumpOptions.Align) != 0)
                {
                    // Padding is computed once from the column after the first break; with start
                    // column 10 and a new-line column of 4 it is 6 spaces.
                    padding ??= new string(' ', startColumn - output.GetColumn());
                    output.Write(padding);
                }
                count = 0;
            }
            if (leadingSpace)
                output.Write(' ');
            output.Write(b.ToString(StringTable2.Get(1680877117)));
            if (!leadingSpace)
                output.Write(' ');

            // Each byte is treated as a char in the 0 to 255 range for the text column.
            char c = (char)b;
            if (CharClassifier.Matches(c))
                hasText = true;
            else
                c = '.';
            ascii.Append(c);
            count++;
        }
        // The closing text follows the last byte, before any final comment.
        output.Write(StringTable2.Get(1680880127));
        if (hasText)
        {
            // Missing byte positions on a short last line are filled with a table string each, so
            // the comment lines up with full lines.
            for (int i = count; i < 16; i++)
                output.Write(StringTable2.Get(1680980261));
            string text = output.UnsafeGetEscapedText(ascii.ToString());
            WriterHelpers.WriteComment(output, string.Concat(StringTable2.Get(1680880369), text));
        }
    }

    /// <summary>
    /// Non-compact tokens are handed to WriteMemberDefinition. Compact tokens must be valid
    /// UserString tokens, whose data goes through WriteBytesLiteral, and a missing string writes an
    /// error.
    /// </summary>
    public void WriteTypeDefinition(IndentingWriter output, CompactToken token, AssemblyContext context, WriteOptions options)
    {
        if (!ArrayRankLimits.IsCompact(token))
        {
            WriteMemberDefinition(output, (LongToken)token, context, options);
            return;
        }
        if (token.GetTable() != AttributeTarget.UserString || !NameResolver.IsValid(context, token))
        {
            WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680980267), TypeRefHelpers.FormatToken(token)));
            return;
        }
        if (context.TryGetUserString((UserStringToken)token, out var blob))
            WriteBytesLiteral(output, blob);
        else
            WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680876167), TypeRefHelpers.FormatToken(token)));
        if (EmitComments)
            WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680980300), TypeRefHelpers.FormatToken(token)));
    }

    /// <summary>
    /// Validates the token, applies any override, then dispatches on the table: type-like tokens go
    /// to WriteTypeReference, method tokens are rendered and wrapped at parameter commas, fields
    /// get owner, name and type, and any other table writes an error.
    /// </summary>
    public void WriteMemberDefinition(IndentingWriter output, LongToken token, AssemblyContext context, WriteOptions options)
    {
        if (!NameResolver.IsValid(context, (CompactToken)token))
        {
            WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680980267), TypeRefHelpers.FormatToken(token)));
            return;
        }
        if (GetContext().TryGetOverride(token, out var nameOverride))
        {
            WriterHelpers.WriteReference(output, (LongToken)nameOverride.GetToken(), FormatIdentifierAlways(nameOverride.GetName(), Kind.Default));
            return;
        }

        switch (token.GetTable())
        {
            case AttributeTarget.Module:
            case AttributeTarget.TypeRef:
            case AttributeTarget.TypeDef:
            case AttributeTarget.ModuleRef:
            case AttributeTarget.TypeSpec:
            case AttributeTarget.Assembly:
            case AttributeTarget.AssemblyRef:
                WriteTypeReference(output, token, context, options, null);
                return;

            case AttributeTarget.MethodDef:
            case AttributeTarget.MemberRef:
            case AttributeTarget.MethodSpec:
                {
                    // The returned column marks where parameters start; WriteWrappedLine aligns
                    // continuation lines under it.
                    var (text, column) = ResolveSignatureTuple(token, context, options, output);
                    WriteWrappedLine(output, text, column);
                    if (EmitComments)
                        WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680980300), TypeRefHelpers.FormatToken(token)));
                    return;
                }

            case AttributeTarget.Field:
                {
                    var field = TypeRefHelpers.GetField((FieldToken)token, context);
                    string? name = NameResolver.ReadString(field.GetName(), context);
                    // A field without a readable name writes table text and stops.
                    if (name == null)
                    {
                        output.Write(StringTable2.Get(1680980100));
                        return;
                    }
                    name = ResolveName(name, token);
                    var flags = field.GetFlags();
                    var signature = TypeRefHelpers.OpenBlob(field.GetSignature(), context);
                    var owner = field.GetDeclaringType();
                    if (owner.IsNil())
                    {
                        output.Write(string.Format(StringTable2.Get(1680980107), TypeRefHelpers.FormatToken(token)));
                        return;
                    }

                    using var buffer = new StringWriter();
                    using var writer = output.Create(buffer, false);
                    // The owner prefix is skipped for the first TypeDef row, so such fields print
                    // by name alone.
                    if (owner != ArrayRankLimits.CreateTypeDef(1) && !owner.IsNil())
                    {
                        WriteTypeReference(writer, (LongToken)owner, context, options, null);
                        writer.Write(StringTable2.Get(1680905223));
                    }
                    // Fields whose access bits are zero get the formatted token appended to their
                    // name.
                    if (FieldAttributeHelpers.GetAccess(flags) == default)
                        name += string.Format(StringTable2.Get(1680877332), TypeRefHelpers.FormatToken(token));
                    WriterHelpers.WriteReference(writer, token, FormatIdentifierAlways(name, Kind.Default));
                    // The owner-and-name text is passed as the name, so RenderToString writes the
                    // field type before it.
                    string text = RenderToString(signature, buffer.ToString(), context, null, options, false);
                    output.Write(text);
                    if (EmitComments)
                        WriterHelpers.WriteComment(output, string.Format(StringTable2.Get(1680980300), TypeRefHelpers.FormatToken(token)));
                    return;
                }

            default:
                WriterHelpers.WriteError(output, string.Format(StringTable2.Get(1680980344), (int)(byte)token.GetTable()));
                return;
        }
    }

    /// <summary>
    /// Renders a MemberRef as signature text and reports the column just past its name. When the
    /// parent is a MethodDef, the owner and access flags come from that method. An instantiation
    /// blob, when given, renders type arguments after the name, and the generic arity is written
    /// only without one.
    /// </summary>
    string WriteMethodPointerSignature(SignatureCommon memberRef, Cursor instantiation, AssemblyContext context, WriteOptions options, IndentingWriter output, out int column)
    {
        AccessorKind flags = (AccessorKind)(-1);
        SignatureReference method = default;
        var row = TypeRefHelpers.GetMemberRef(memberRef, context);
        var signature = TypeRefHelpers.OpenBlob(row.GetSignature(), context);
        LongToken parent = row.GetParent();
        string name = NameResolver.ReadString(row.GetName(), context) ?? StringTable2.Get(1680980182);
        name = ResolveName(name, (LongToken)memberRef);
        if (parent.GetTable() == AttributeTarget.MethodDef)
        {
            method = (SignatureReference)parent;
            var methodRow = TypeRefHelpers.GetMethodDef(method, context);
            flags = methodRow.GetFlags();
            parent = (LongToken)methodRow.GetDeclaringType();
        }

        using var buffer = new StringWriter();
        using var writer = output.Create(buffer, false);
        if (!parent.IsNil() && parent != (LongToken)ArrayRankLimits.CreateTypeDef(1))
        {
            WriteTypeReference(writer, parent, context, options, null);
            writer.Write(StringTable2.Get(1680905223));
            // When this check is true, the type context is cleared, so class type parameters print
            // by number because the nil owner makes TryWriteUniqueOverloadName fail.
            if (IsVarargCallSite(parent, context))
                options.TypeContext = default;
        }
        if (MethodAttributeHelpers.GetAccess(flags) == default)
            name += string.Format(StringTable2.Get(1680877332), TypeRefHelpers.FormatToken(method));
        name = FormatIdentifierAlways(name, Kind.Default);
        if (method != default)
            WriterHelpers.WriteReference(writer, (LongToken)method, name);
        else
            writer.Write(name);
        // The instantiation blob has the GenericInst form, so RenderToString writes only its
        // bracketed arguments and ignores the name passed in.
        if (instantiation.GetLength() != 0)
            writer.Write(RenderToString(instantiation, buffer.ToString(), context, null, options, false));

        string prefix = buffer.ToString();
        string text = RenderToString(signature, prefix, context, null, options, instantiation.GetLength() == 0);
        // If the prefix starts at index 6 and is 4 characters long, column is 11: one past the end
        // of the prefix.
        int index = text.IndexOf(prefix, StringComparison.Ordinal);
        column = index + prefix.Length + 1;
        return text;
    }

    /// <summary>
    /// Same shape as WriteMethodPointerSignature for a MethodDef token; a nil declaring type
    /// returns table text with column 0.
    /// </summary>
    string WriteMethodRefSignature(SignatureReference method, Cursor instantiation, AssemblyContext context, WriteOptions options, IndentingWriter output, out int column)
    {
        column = 0;
        var row = TypeRefHelpers.GetMethodDef(method, context);
        string name = NameResolver.ReadString(row.GetName(), context) ?? StringTable2.Get(1680980215);
        name = ResolveName(name, (LongToken)method);
        var flags = row.GetFlags();
        var signature = NameResolver.GetBlob(row.GetSignature(), context);
        var owner = row.GetDeclaringType();
        if (owner.IsNil())
            return StringTable2.Get(1680980100);

        var buffer = new StringWriter();
        var writer = output.Create(buffer, false);
        if (!owner.IsNil() && owner != ArrayRankLimits.CreateTypeDef(1))
        {
            WriteTypeReference(writer, (LongToken)owner, context, options, null);
            writer.Write(StringTable2.Get(1680905223));
            // Clearing the type context here has the same numbering effect as in
            // WriteMethodPointerSignature.
            if (IsVarargCallSite((LongToken)owner, context))
                options.TypeContext = default;
        }
        if (MethodAttributeHelpers.GetAccess(flags) == default)
            name += string.Format(StringTable2.Get(1680877332), TypeRefHelpers.FormatToken(method));
        WriterHelpers.WriteReference(writer, (LongToken)method, FormatIdentifierAlways(name, Kind.Default));
        if (instantiation.GetLength() != 0)
            writer.Write(RenderToString(instantiation, buffer.ToString(), context, null, options, false));

        string prefix = buffer.ToString();
        string text = RenderToString(signature, prefix, context, null, options, instantiation.GetLength() == 0);
        int index = text.IndexOf(prefix, StringComparison.Ordinal);
        column = index + prefix.Length + 1;
        return text;
    }

    (string, int) ResolveSignatureTuple(LongToken token, AssemblyContext context, WriteOptions options, IndentingWriter output)
    {
        // Dispatches a method token to the MethodDef or MemberRef renderer; for MethodSpec it
        // reads the instantiation and underlying method first. Other tables throw
        // ArgumentOutOfRangeException.
        string text;
        int column;
        switch (token.GetTable())
        {
            case AttributeTarget.MethodDef:
                text = WriteMethodRefSignature((SignatureReference)token, default, context, options, output, out column);
                break;
            case AttributeTarget.MemberRef:
                text = WriteMethodPointerSignature((SignatureCommon)token, default, context, options, output, out column);
                break;
            case AttributeTarget.MethodSpec:
                {
                    var spec = TypeRefHelpers.GetMethodSpec((MethodSpecToken)token, context);
                    var instantiation = TypeRefHelpers.OpenBlob(spec.GetInstantiation(), context);
                    var method = spec.GetMethod();
                    // The method context is cleared before rendering, so method type parameters
                    // print by number.
                    options.MethodContext = default;
                    text = method.GetTable() == AttributeTarget.MethodDef
                        ? WriteMethodRefSignature((SignatureReference)method, instantiation, context, options, output, out column)
                        : WriteMethodPointerSignature((SignatureCommon)method, instantiation, context, options, output, out column);
                    break;
                }
            default:
                throw new ArgumentOutOfRangeException(StringTable2.Get(1680980200));
        }
        return (text, column);
    }

    /// <summary>
    /// Splits text after commas that lie past column and at top level, writing each piece on its
    /// own line padded to the column. Each comma rescans the text before it, counting brackets,
    /// parentheses, escaped angle brackets and apostrophe quoting.
    /// </summary>
    void WriteWrappedLine(IndentingWriter output, string text, int column)
    {
        string lessThan = LessThanEntity();
        string greaterThan = GreaterThanEntity();
        char lessThanFirst = lessThan[0];
        char greaterThanFirst = greaterThan[0];
        int startColumn = output.GetColumn();
        string? padding = null;
        if (column < text.Length)
        {
            int pos = column;
            while ((pos = text.IndexOf(',', pos)) != -1)
            {
                bool inQuotes = false;
                int brackets = 0;
                int parens = 0;
                int angles = 0;
                for (int i = 0; i < pos; i++)
                {
                    char c = text[i];
                    if (c == '\'')
                    {
                        inQuotes = !inQuotes;
                    }
                    else if (!inQuotes)
                    {
                        switch (c)
                        {
                            case '[':
                                brackets++;
                                continue;
                            case ']':
                                brackets--;
                                continue;
                            case '(':
                                parens++;
                                continue;
                            case ')':
                                parens--;
                                continue;
                        }
                        if (c == lessThanFirst && string.Compare(text, i, lessThan, 0, lessThan.Length, StringComparison.Ordinal) == 0)
                            angles++;
                        if (c == greaterThanFirst && string.Compare(text, i, greaterThan, 0, greaterThan.Length, StringComparison.Ordinal) == 0)
                            angles--;
                    }
                }
                pos++;
                // One open parenthesis is allowed because the first piece contains the parameter
                // list's opening one, while later pieces start after it and count zero.
                bool split = brackets == 0 && !inQuotes && (parens == 0 || parens == 1);
                if (split && angles == 0)
                {
                    WriterHelpers.WriteLine((ITextAppender)output, text.Substring(0, pos));
                    output.GetColumn();
                    // Padding is computed once: with start column 8, new-line column 4 and column
                    // 20 it is 24 spaces.
                    padding ??= new string(' ', startColumn - output.GetColumn() + column);
                    output.Write(padding);
                    // The rest restarts at index 0, so its counts begin from zero.
                    text = text.Substring(pos);
                    pos = 0;
                }
            }
        }
        output.Write(text);
    }

    /// <summary>
    /// Looks through a valid TypeSpec's blob, skipping Ptr, ByRef, Array and SzArray bytes. It
    /// returns true on reaching GenericInst and false on any other byte, on an empty blob, and for
    /// any other token.
    /// </summary>
    bool IsVarargCallSite(LongToken token, AssemblyContext context)
    {
        if (token.GetTable() == AttributeTarget.TypeSpec && NameResolver.IsValid(context, (CompactToken)token))
        {
            var spec = TypeRefHelpers.GetTypeSpec((TokenHandle27)token, context);
            var signature = TypeRefHelpers.OpenBlob(spec.GetSignature(), context);
            while (signature.GetRemaining() != 0)
            {
                switch ((ResolutionResult)signature.ReadByte())
                {
                    case ResolutionResult.GenericInst:
                        return true;
                    case ResolutionResult.Ptr:
                    case ResolutionResult.ByRef:
                    case ResolutionResult.Array:
                    case ResolutionResult.SzArray:
                        break;
                    default:
                        return false;
                }
            }
        }
        return false;
    }

    #endregion

    #region Low-Level

    /// <summary>
    /// Reads the data as UTF-16 units. A NUL or any unit the classifier rejects switches to a
    /// keyword plus an aligned hex dump of the whole data; tabs and line breaks are allowed.
    /// Otherwise it writes an escaped literal of width 50, and an odd trailing byte is ignored.
    /// </summary>
    public void WriteBytesLiteral(IndentingWriter output, Cursor data)
    {
        var start = data;
        while (data.GetRemaining() >= 2)
        {
            char c = (char)data.ReadUInt16();
            bool binary;
            switch (c)
            {
                case '\0':
                    binary = true;
                    break;
                case '\t':
                case '\n':
                case '\r':
                    continue;
                default:
                    binary = !CharClassifier.Matches(c);
                    break;
            }
            if (binary)
            {
                WriterHelpers.WriteKeyword(output, StringTable2.Get(1680910533));
                output.Write(StringTable2.Get(1680878888));
                WriteHexDump(output, start, HexDumpOptions.Align);
                return;
            }
        }
        // The length is half the byte count, matching what CreateCharSequence yields.
        WriteEscapedString(output, CreateCharSequence(start), start.GetRemaining() / 2, 50);
    }

    public void WriteStringLiteral(IndentingWriter output, string text, int width)
    {
        WriteEscapedString(output, text, text.Length, width);
    }

    /// <summary>
    /// Writes text as quoted chunks. The first holds up to width characters, later ones width plus
    /// the starting indent. A chunk longer than width plus 2 is cut at width and shortened past
    /// trailing backslashes; the rest is written whole. For 120 characters at width 50 and no
    /// indent, chunks are 50, 50 and 20. An empty text writes one empty quoted pair.
    /// </summary>
    void WriteEscapedString(IndentingWriter output, IEnumerable<char> text, int length, int width)
    {
        // Indent is the current column beyond the writer's indent string, never negative.
        int indent = Math.Max(0, output.GetColumn() - output.GetIndent().Length);
        bool firstLine = true;
        output.Write('"');
        // Sized for the widened width plus one look-ahead character and one spare.
        var buffer = new char[width + 2 + indent];
        using var enumerator = text.GetEnumerator();
        int carried = 0;
        do
        {
            if (!firstLine)
            {
                WriterHelpers.WriteLine((ITextAppender)output);
                output.GetColumn();
                // Each later chunk starts on a new line after table text.
                output.Write(StringTable2.Get(1680979997));
            }
            int count = length;
            int filled;
            if (count > width + 2)
            {
                count = width;
                filled = count + 1;
                // One extra character is read so the cut point can be adjusted; characters carried
                // over from the last chunk are kept in place.
                FillCharBuffer(enumerator, buffer, carried, filled - carried);
                // Trailing backslashes move to the next chunk.
                for (; count != 0 && buffer[count - 1] == '\\'; count--)
                {
                }
                if (count == 0)
                    count = (width + 1) & -2;
            }
            else
            {
                FillCharBuffer(enumerator, buffer, carried, count - carried);
                filled = count;
            }
            WriteEscapedChars(buffer, 0, count);
            carried = filled - count;
            // Unwritten characters move to the buffer start for the next chunk.
            Array.Copy(buffer, count, buffer, 0, carried);
            if (firstLine)
            {
                width += indent;
                firstLine = false;
            }
            output.Write('"');
            length -= count;
        } while (length != 0);

        // Replaces control characters, question mark, backslash, double quote, braces and angle
        // brackets with table strings or entity text; all other characters are written as is.
        void WriteEscapedChars(char[] chars, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                char c = chars[i + offset];
                string? escaped = c switch
                {
                    '\n' => StringTable2.Get(1680870669),
                    '\r' => StringTable2.Get(1680893936),
                    '\t' => StringTable2.Get(1680870690),
                    '\b' => StringTable2.Get(1680979971),
                    '\f' => StringTable2.Get(1680979978),
                    '\v' => StringTable2.Get(1680980017),
                    '\a' => StringTable2.Get(1680980024),
                    '?' => StringTable2.Get(1680980042),
                    '\\' => StringTable2.Get(1680870715),
                    '"' => StringTable2.Get(1680870708),
                    '{' => OpenBraceEntity(),
                    '}' => CloseBraceEntity(),
                    '<' => LessThanEntity(),
                    '>' => GreaterThanEntity(),
                    _ => null,
                };
                if (escaped != null)
                    output.Write(escaped);
                else
                    output.Write(c);
            }
        }
    }

    /// <summary>
    /// Lazily yields one char per two bytes; an odd final byte is never returned.
    /// </summary>
    internal static IEnumerable<char> CreateCharSequence(Cursor data)
    {
        while (data.GetRemaining() >= 2)
            yield return (char)data.ReadUInt16();
    }

    /// <summary>
    /// Throws if the buffer cannot hold count items at offset, or if the enumerator ends early, so
    /// callers must never ask for more characters than remain.
    /// </summary>
    internal static void FillCharBuffer(IEnumerator<char> enumerator, char[] buffer, int offset, int count)
    {
        if (buffer.Length < offset + count)
            throw new ArgumentOutOfRangeException(StringTable2.Get(1680980054));
        for (int i = 0; i < count; i++)
        {
            if (!enumerator.MoveNext())
                throw new ArgumentOutOfRangeException(StringTable2.Get(1680980059));
            buffer[i + offset] = enumerator.Current;
        }
    }

    /// <summary>
    /// Returns the same string when nothing needs escaping. The builder is created at the first
    /// escaped character, copying the preceding prefix. Unlike WriteEscapedChars it also escapes
    /// the apostrophe and ampersand, and leaves the question mark unchanged.
    /// </summary>
    string EscapeString(string name)
    {
        StringBuilder? sb = null;
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            string? escaped = c switch
            {
                '\t' => StringTable2.Get(1680870690),
                '\n' => StringTable2.Get(1680870669),
                '\b' => StringTable2.Get(1680979971),
                '\r' => StringTable2.Get(1680893936),
                '\f' => StringTable2.Get(1680979978),
                '\v' => StringTable2.Get(1680980017),
                '\a' => StringTable2.Get(1680980024),
                '\\' => StringTable2.Get(1680870715),
                '\'' => StringTable2.Get(1680980015),
                '"' => StringTable2.Get(1680870708),
                '{' => OpenBraceEntity(),
                '}' => CloseBraceEntity(),
                '<' => LessThanEntity(),
                '>' => GreaterThanEntity(),
                '&' => AmpersandEntity(),
                _ => null,
            };
            if (escaped != null)
            {
                sb ??= new StringBuilder(name, 0, i, name.Length + 2);
                sb.Append(escaped);
            }
            else if (sb != null)
            {
                sb.Append(c);
            }
        }
        return sb?.ToString() ?? name;
    }

    /// <summary>
    /// Each entity is escaped once through Localizer and cached for the instance's lifetime.
    /// </summary>
    public string OpenBraceEntity() => openBraceEntity ??= Localizer.UnsafeGetEscapedText("{");

    public string CloseBraceEntity() => closeBraceEntity ??= Localizer.UnsafeGetEscapedText(StringTable2.Get(1680878865));

    public string LessThanEntity() => lessThanEntity ??= Localizer.UnsafeGetEscapedText("<");

    public string GreaterThanEntity() => greaterThanEntity ??= Localizer.UnsafeGetEscapedText(">");

    public string AmpersandEntity() => ampersandEntity ??= Localizer.UnsafeGetEscapedText("&");

    /// <summary>
    /// A null name counts as empty. Namespace and name are formatted separately, so only the part
    /// needing quotes is quoted, and they are joined with a table separator.
    /// </summary>
    public string JoinQualifiedName(string? ns, string? name)
    {
        if (name == null)
            name = string.Empty;
        if (string.IsNullOrEmpty(ns))
            return FormatIdentifierAlways(name, Kind.Default);
        return FormatIdentifierAlways(ns, Kind.Default) + StringTable2.Get(1680916281) + FormatIdentifierAlways(name, Kind.Default);
    }

    /// <summary>
    /// Strict form: any dot after the first character also forces quoting.
    /// </summary>
    [return: NotNullIfNotNull("name")]
    public string? FormatIdentifier(string? name, Kind kind) => FormatIdentifierCore(name, true, kind);

    /// <summary>
    /// Dotted form: names like A.B stay unquoted if each segment is a valid identifier.
    /// </summary>
    [return: NotNullIfNotNull("name")]
    public string? FormatIdentifierAlways(string? name, Kind kind) => FormatIdentifierCore(name, false, kind);

    [return: NotNullIfNotNull("name")]
    string? FormatIdentifierCore(string? name, bool quoteDots, Kind kind)
    {
        if (string.IsNullOrEmpty(name))
        {
            if (kind != Kind.ForceEscape)
                return name;
            return StringTable2.Get(1680980234);
        }
        bool needsQuoting = quoteDots ? NeedsQuoting(name) : NeedsQuotingDotted(name);
        if (needsQuoting)
            name = EscapeString(name!);
        bool quote = kind switch
        {
            Kind.Default => needsQuoting,
            Kind.RawText => false,
            Kind.ForceEscape => true,
            _ => throw new InvalidOperationException(),
        };
        if (quote)
            name = "'" + name + "'";
        return name;
    }

    /// <summary>
    /// Adds the dot rule to NeedsQuotingDotted. The search starts at index 1, so .ctor is unquoted
    /// while A.B is quoted.
    /// </summary>
    bool NeedsQuoting(string? name)
    {
        if (string.IsNullOrEmpty(name))
            return true;
        if (NeedsQuotingDotted(name))
            return true;
        return name!.IndexOf('.', 1) != -1;
    }

    /// <summary>
    /// A segment may start with an ASCII letter, underscore, hash, at sign or dollar sign, but not
    /// with a digit.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static bool IsIdentifierStart(char input)
    {
        return input switch
        {
            >= 'a' and <= 'z' or >= 'A' and <= 'Z' or '_' or '#' or '@' or '$' => true,
            _ => false
        };
    }

    /// <summary>
    /// Later characters may also be digits, a question mark or a backtick, but not a hash.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static bool IsIdentifierPart(char input)
    {
        return input switch
        {
            >= 'a' and <= 'z' or >= 'A' and <= 'Z' or '_' or '@' or '$' or '?' or >= '0' and <= '9' or '`' => true,
            _ => false
        };
    }

    /// <summary>
    /// Empty names always need quotes, and the two special dotted names never do, even with
    /// AllowAnyName. Otherwise every dot-separated segment must begin with a start character and
    /// continue with part characters. An empty segment, a trailing dot or a name in
    /// KnownNames.NameSet needs quotes; List`1 passes, while 1abc and A..B do not.
    /// </summary>
    bool NeedsQuotingDotted(string? input)
    {
        if (string.IsNullOrEmpty(input))
            return true;

        if (input![0] == '.' && (string.Equals(input, "..", StringComparison.Ordinal) || string.Equals(input, ".ctor", StringComparison.Ordinal)))
            return false;

        if (AllowAnyName)
            return true;

        bool firstCharacter = true;
        foreach (var c in input)
        {
            if (c == '.')
            {
                if (firstCharacter)
                    return true;
                // A dot resets the state so the next character is checked as a segment start.
                firstCharacter = true;
            }
            else if (firstCharacter)
            {
                firstCharacter = false;
                if (!IsIdentifierStart(c))
                    return true;
            }
            else if (!IsIdentifierPart(c))
            {
                return true;
            }
        }
        if (input[input.Length - 1] == '.')
            return true;
        if (KnownNames.NameSet.Contains(input))
            return true;
        return false;
    }

    #endregion
}
