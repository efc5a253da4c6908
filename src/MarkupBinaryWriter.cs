/*
 * Turns markup-writing calls into records passed to a RecordSink, which shares one RecordWriter
 * over the given stream with the schema resolver. A stack of ScopeFrame objects tracks open
 * constructs, so each closing call pops and checks the frame its opening call pushed, while _depth
 * stamps each record's nesting level and a prefix map keeps namespace scopes in step. While a key
 * element is open, most records go into _deferredRecords instead of the sink, and FlushDeferred
 * replays them in order once deferral has ended. WriteHeader must come first, and WriteLineRecord
 * closes the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

sealed partial class MarkupBinaryWriter : IDisposable
{
	/// <summary>
	/// Shared by the schema resolver and the sink, so everything they emit lands in the same output
	/// stream; Commit and Dispose act on it.
	/// </summary>
	readonly RecordWriter _writer;
	readonly SchemaResolver _schemaResolver;
	readonly ResourceKeyTable _resourceKeys;
	readonly RecordSink _sink;
	/// <summary>
	/// Records held back while inside a key element; FlushDeferred replays them in insertion order
	/// and then clears the list.
	/// </summary>
	readonly List<BaseDescriptor> _deferredRecords;
	/// <summary>
	/// Open constructs, innermost on top; opening calls push a frame and closing calls pop it and
	/// compare its kind.
	/// </summary>
	readonly Stack<ScopeFrame> _scopes;
	/// <summary>
	/// Nesting level stamped on each record. Element and property starts stamp their record and
	/// then increment, and their closers decrement first, so a start and its end carry the same
	/// depth.
	/// </summary>
	int _depth;
	/// <summary>
	/// Count of open key elements; any value above zero makes IsDeferring true.
	/// </summary>
	int _deferDepth;
	/// <summary>
	/// Set by WriteHeader so that a second header throws.
	/// </summary>
	bool _headerWritten;

	/// <summary>
	/// alignInstructionLengths reaches both the resolver and the sink, while omitInfrastructure
	/// only reaches the sink, which is switched on here.
	/// </summary>
	public MarkupBinaryWriter(Stream stream, BuildContext context, bool alignInstructionLengths, bool encodeStrings, bool omitInfrastructure)
	{
		_deferredRecords = new List<BaseDescriptor>();
		_prefixMap = new PrefixNamespaceMap();
		_scopes = new Stack<ScopeFrame>();

		_writer = new RecordWriter(new CompactWriter(stream));

		var resolver = new SchemaResolver(context) { Writer = _writer };
		resolver.SetAlignInstructionLengths(alignInstructionLengths);
		resolver.SetEncodeStrings(encodeStrings);
		_schemaResolver = resolver;

		_resourceKeys = new ResourceKeyTable(context);

		var sink = new RecordSink(_writer, _schemaResolver, context);
		sink.SetEnabled(true);
		sink.SetAlignInstructionLengths(alignInstructionLengths);
		sink.SetOmitInfrastructure(omitInfrastructure);
		_sink = sink;
	}

	public void WriteTypeRecord(string prefix, string xmlNamespace, string[] assemblies, int lineNumber, int linePosition)
	{
		VerifyState();

		// Peek throws on an empty stack, so a type record needs an open scope, and that scope must
		// be an element or one of the four property starts.
		var kind = _scopes.Peek().Kind();
		if (kind != ConfigHost.ElementStart &&
			kind != ConfigHost.PropertyComplexStart &&
			kind != ConfigHost.PropertyArrayStart &&
			kind != ConfigHost.PropertyIListStart &&
			kind != ConfigHost.PropertyIDictionaryStart)
			throw new InvalidOperationException(StringTable4.Get(-661735567));

		var message = new TitledListingMessage();
		message.LineNumber(lineNumber);
		message.LinePosition(linePosition);
		message.Depth(_depth);
		message.SetTitle(prefix);
		message.SetSubtitle(xmlNamespace);

		// The selector mapping each assembly string to an AssemblyIdentity is created on first use
		// and kept in a static field, so later calls reuse the same delegate.
		var selector = DelegateCache.cachedSelector;
		if (selector == null)
		{
			selector = DelegateCache.Instance.CreateIdentity;
			DelegateCache.cachedSelector = selector;
		}
		message.SetItems(assemblies.Select(selector).ToArray());

		// Written straight to the sink, even while deferring.
		_sink.Write(message);

		// Stored in the prefix map's current namespace scope, which the enclosing element or
		// property opened.
		_prefixMap[prefix] = xmlNamespace;
	}

	public void WriteMemberStart(string name, FileHandle first, FileHandle second, int lineNumber, int linePosition)
	{
		VerifyState();
		// Flushing before the record is built keeps earlier buffered records ahead of it; while
		// deferring, the flush does nothing and the record joins the buffer behind them.
		FlushDeferred();

		var record = new RangePair();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetName(name);
		record.SetFirst(first);
		record.SetSecond(second);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void WriteTypeStart(FileHandle type, FileHandle secondType, int lineNumber, int linePosition)
	{
		VerifyState();
		FlushDeferred();

		var record = new TypeStartRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetPrimaryType(type);
		// Each type is passed to its own setter.
		record.SetSecondaryType(secondType);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void WriteElementStart(FileHandle primary, FileHandle secondary, bool locked, bool enabled, FileHandle tertiary, FileHandle quaternary, int lineNumber, int linePosition)
	{
		VerifyState();
		// The order matters: the namespace scope opens, buffered records flush, and then PushScope
		// may emit a content-start record for the parent element, all before this element's own
		// record, which is stamped at the parent's inner depth.
		PushNamespaceScope();
		FlushDeferred();
		PushScope(ConfigHost.ElementStart, primary);

		var record = new FieldBinding();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.Primary(primary);
		record.Secondary(secondary);
		record.Tertiary(tertiary);
		record.Quaternary(quaternary);
		record.SetLocked(locked);
		record.SetEnabled(enabled);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);

		// Children of this element are stamped one level deeper; WriteClosingRecord undoes this.
		_depth++;
	}

	public void WriteDeferredElement(FileHandle primary, FileHandle secondary, bool locked, bool enabled, FileHandle tertiary, FileHandle quaternary, int lineNumber, int linePosition)
	{
		VerifyState();
		PushNamespaceScope();
		FlushDeferred();
		// Opens deferral: this record and everything after it stay in _deferredRecords until
		// WriteEndRecord brings _deferDepth back to zero and a later flush runs.
		PushScope(ConfigHost.KeyElementStart, primary);

		var record = new DeferredRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.Primary(primary);
		record.Secondary(secondary);
		record.Tertiary(tertiary);
		record.Quaternary(quaternary);
		record.SetLocked(locked);
		record.SetEnabled(enabled);

		_depth++;
		_deferDepth++;

		// Never written directly, even for the outermost key element, because _deferDepth is
		// already above zero here.
		_deferredRecords.Add(record);
	}

	public void WriteEndRecord(int lineNumber, int linePosition)
	{
		PopExpected(ConfigHost.KeyElementStart, ConfigHost.KeyElementEnd);

		var record = new EndRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		// Stamped before the decrement, so this end record is one level deeper than its key
		// element start.
		record.Depth(_depth);
		_deferredRecords.Add(record);

		// Leaving the outermost key element ends deferral, but nothing is flushed here; the buffer
		// waits for the next call that runs FlushDeferred, and records written directly before
		// then reach the sink ahead of it.
		_deferDepth--;
		_depth--;

		PopNamespaceScope();
	}

	public void WriteHeader(bool flag, int lineNumber, int linePosition)
	{
		// Only one header is allowed per writer.
		if (_headerWritten)
			throw new InvalidOperationException(StringTable4.Get(-661735649));

		var record = new SwitchState();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetFlag(flag);
		_sink.Write(record);

		_headerWritten = true;

		// The document scope sits at the bottom of the stack; WriteLineRecord pops it.
		PushScope(ConfigHost.DocumentStart);
	}

	public void WriteIndexRecord(int lineNumber, int linePosition)
	{
		VerifyState();
		// No namespace scope is pushed here, and WriteAttributeEnd pops none.
		PushScope(ConfigHost.ConstructorParametersStart);

		// Incremented before stamping, so with an outer depth of 1 this record carries 2, while
		// its WriteAttributeEnd record carries 1.
		_depth++;

		var record = new IndexRecord2();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void WriteValueRecord(MemberReference member, MemberReference relatedMember, int lineNumber, int linePosition, ConfigHost kind)
	{
		VerifyState();
		PushNamespaceScope();
		FlushDeferred();

		// Rejected before any scope is pushed.
		if (kind == ConfigHost.Unknown)
			throw new NotSupportedException(StringTable4.Get(-661735626));

		// Pushed before the switch so that PopScope later finds this kind on top and writes the
		// matching end record.
		PushScope(kind);

		switch (kind)
		{
			case ConfigHost.PropertyComplexStart:
				var property = new PropertyRecord2();
				property.LineNumber(lineNumber);
				property.LinePosition(linePosition);
				property.Depth(_depth);
				property.SetMember(member);
				property.SetRelatedMember(relatedMember);
				// Only complex property starts honour deferral; the other three kinds below go
				// straight to the sink.
				if (IsDeferring())
					_deferredRecords.Add(property);
				else
					_sink.Write(property);
				break;

			case ConfigHost.PropertyArrayStart:
				var value = new ValueRecord3();
				value.LineNumber(lineNumber);
				value.LinePosition(linePosition);
				value.Depth(_depth);
				value.SetMember(member);
				value.SetRelatedMember(relatedMember);
				_sink.Write(value);
				break;

			case ConfigHost.PropertyIListStart:
				var constant = new ConstantRecord2();
				constant.LineNumber(lineNumber);
				constant.LinePosition(linePosition);
				constant.Depth(_depth);
				constant.SetMember(member);
				constant.SetRelatedMember(relatedMember);
				_sink.Write(constant);
				break;

			case ConfigHost.PropertyIDictionaryStart:
				var obj = new ObjectRecord();
				obj.LineNumber(lineNumber);
				obj.LinePosition(linePosition);
				obj.Depth(_depth);
				obj.SetMember(member);
				obj.SetRelatedMember(relatedMember);
				_sink.Write(obj);
				break;

			default:
				throw new InvalidOperationException();
		}

		_depth++;
	}

	public void WriteUnsupportedRecord(FileHandle first, FileHandle second, string name, string value, int lineNumber, int linePosition)
	{
		// Always throws; the parameters are never read.
		throw new NotSupportedException(StringTable4.Get(-661735540));
	}

	public void WriteMemberRecord(MemberReference member, MemberReference relatedMember, string name, MemberReference typeRef, MemberReference declaringRef, FileHandle firstType, FileHandle secondType, MemberFlags2 owner, FileHandle fieldC, FileHandle fieldD, FileHandle ownerType, FileHandle valueType, int lineNumber, int linePosition)
	{
		VerifyState();

		// A member record must sit directly inside an element or key element; an empty stack makes
		// Peek throw.
		var kind = _scopes.Peek().Kind();
		if (kind != ConfigHost.ElementStart && kind != ConfigHost.KeyElementStart)
			throw new InvalidOperationException();

		var record = new ReferenceInfo2();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetOwner(owner);
		record.SetFieldC(fieldC);
		record.SetFieldD(fieldD);
		record.SetOwnerType(ownerType);
		record.SetValueType(valueType);
		record.SetMember(member);
		record.SetRelatedMember(relatedMember);
		record.SetName(name);
		record.SetTypeRef(typeRef);
		record.SetDeclaringRef(declaringRef);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void WriteStringRecord(string tag, string text, int lineNumber, int linePosition)
	{
		VerifyState();

		var record = new ElementTag();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.Tag(tag);
		record.Text(text);
		_sink.Write(record);
	}

	public void WriteResourceRecord(string key, string typeName, string assembly, int lineNumber, int linePosition)
	{
		VerifyState();
		FlushDeferred();

		// Each key is registered in the table once, but repeats still produce a record every time.
		if (!_resourceKeys.Contains(key))
			_resourceKeys.Add(key, typeName, assembly);

		var record = new ResourceRecord2();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetAssembly(new AssemblyIdentity(assembly));
		record.SetTypeName(typeName);
		record.SetKey(key);
		_sink.Write(record);
	}

	public void WriteKeyRecord(string key, int lineNumber, int linePosition)
	{
		VerifyState();
		FlushDeferred();

		var record = new StringKeyRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetKey(key);
		_sink.Write(record);
	}

	public void WriteUnsupportedNamedRecord(string name, string value, int lineNumber, int linePosition)
	{
		throw new NotSupportedException(StringTable4.Get(-661739447));
	}

	public void WriteClosingRecord(int lineNumber, int linePosition)
	{
		// The top frame must be an element start, and the buffer is flushed before the closing
		// record so that buffered children come first.
		PopExpected(ConfigHost.ElementStart, ConfigHost.ElementEnd);
		FlushDeferred();

		// Decremented before stamping so the closing record matches its element start; for
		// example, a root element at 0 also closes at 0.
		_depth--;

		var record = new ClosingRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);

		// Pairs with the PushNamespaceScope in WriteElementStart.
		PopNamespaceScope();
	}

	void FlushDeferred()
	{
		// Nothing is written while any key element is open; the buffer keeps growing until
		// deferral ends.
		if (IsDeferring())
			return;

		foreach (var record in _deferredRecords)
		{
			// Each kind is cast back to the record type that produced it, so a new deferrable
			// record type needs a case here; an unknown kind throws.
			switch (record.Kind())
			{
				case ListingKind.ElementStart:
					_sink.Write((FieldBinding)record);
					break;
				case ListingKind.ElementEnd:
					_sink.Write((ClosingRecord)record);
					break;
				case ListingKind.Property:
					_sink.Write((ReferenceInfo2)record);
					break;
				case ListingKind.PropertyComplexStart:
					_sink.Write((PropertyRecord2)record);
					break;
				case ListingKind.PropertyComplexEnd:
					_sink.Write((PopRecord)record);
					break;
				case ListingKind.Event:
					_sink.Write((EventRecord)record);
					break;
				case ListingKind.Collection:
					_sink.Write((SlotHolder)record);
					break;
				case ListingKind.MemberStart:
					_sink.Write((RangePair)record);
					break;
				case ListingKind.ContentStart:
					_sink.Write((BoolRecord)record);
					break;
				case ListingKind.KeyElementStart:
					_sink.Write((DeferredRecord)record);
					break;
				case ListingKind.KeyElementEnd:
					_sink.Write((EndRecord)record);
					break;
				case ListingKind.ConstructorParametersStart:
					_sink.Write((IndexRecord2)record);
					break;
				case ListingKind.ConstructorParametersEnd:
					_sink.Write((AttributeEndRecord)record);
					break;
				case ListingKind.TypeStart:
					_sink.Write((TypeStartRecord)record);
					break;
				default:
					throw new InvalidOperationException(StringTable4.Get(-661739395));
			}
		}

		// Cleared only after every buffered record has been written.
		_deferredRecords.Clear();
	}

	public void WriteLineRecord(int lineNumber, int linePosition)
	{
		// Closes the document scope opened by WriteHeader.
		PopExpected(ConfigHost.DocumentStart, ConfigHost.DocumentEnd);

		var record = new LineRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		_sink.Write(record);
	}

	public void WriteAttributeEnd(int lineNumber, int linePosition)
	{
		// Pairs with WriteIndexRecord, and the top frame must be its constructor-parameters scope.
		PopExpected(ConfigHost.ConstructorParametersStart, ConfigHost.ConstructorParametersEnd);

		_depth--;

		var record = new AttributeEndRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void PopScope(int lineNumber, int linePosition)
	{
		VerifyState();

		// Pop throws on an empty stack. Only the four property-start kinds pushed by
		// WriteValueRecord are accepted, and any other kind throws after its frame is removed.
		var kind = _scopes.Pop().Kind();

		// Decremented before stamping so each end record matches the depth of its start record.
		_depth--;

		switch (kind)
		{
			case ConfigHost.PropertyComplexStart:
				var pop = new PopRecord();
				pop.LineNumber(lineNumber);
				pop.LinePosition(linePosition);
				pop.Depth(_depth);
				// As in WriteValueRecord, only the complex property end can be deferred.
				if (IsDeferring())
					_deferredRecords.Add(pop);
				else
					_sink.Write(pop);
				break;

			case ConfigHost.PropertyArrayStart:
				var complex = new ComplexRecord();
				complex.LineNumber(lineNumber);
				complex.LinePosition(linePosition);
				complex.Depth(_depth);
				_sink.Write(complex);
				break;

			case ConfigHost.PropertyIListStart:
				var text = new TextRecord2();
				text.LineNumber(lineNumber);
				text.LinePosition(linePosition);
				text.Depth(_depth);
				_sink.Write(text);
				break;

			case ConfigHost.PropertyIDictionaryStart:
				var dictionary = new DefaultRecord2();
				dictionary.LineNumber(lineNumber);
				dictionary.LinePosition(linePosition);
				dictionary.Depth(_depth);
				_sink.Write(dictionary);
				break;

			default:
				throw new InvalidOperationException(StringTable4.Get(-661739474));
		}

		// Pairs with the PushNamespaceScope in WriteValueRecord.
		PopNamespaceScope();
	}

	public void WriteTextRecord(string label, string text, int lineNumber, int linePosition)
	{
		VerifyState();

		// Text is accepted directly inside an element, or in any scope when the label equals the
		// StringTable4 entry compared here.
		if (_scopes.Peek().Kind() != ConfigHost.ElementStart &&
			label != StringTable4.Get(-661737088))
			throw new InvalidOperationException(StringTable4.Get(-661739319));

		var record = new TextTokenInfo();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetLabel(label);
		record.Text(text);
		_sink.Write(record);
	}

	public void WriteConstructorRecord(MemberReference head, MemberReference tail, FileHandle source, FileHandle target, int lineNumber, int linePosition)
	{
		// Written straight to the sink at the current depth, with no scope check and no deferral.
		var record = new JoinDescriptor();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.Head(head);
		record.Tail(tail);
		record.Source(source);
		record.Target(target);
		_sink.Write(record);
	}

	public void WriteFlagRecord(int value, int lineNumber, int linePosition)
	{
		VerifyState();

		var record = new FlagRecord2();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetValue(value);
		_sink.Write(record);
	}

	void VerifyState()
	{
	}

	void PopExpected(ConfigHost expected, ConfigHost closing)
	{
		VerifyState();

		// The frame is popped before the comparison, so on a mismatch it throws with that frame
		// already removed.
		if (_scopes.Pop().Kind() != expected)
			throw new InvalidOperationException(StringTable4.Get(-661739474));
	}

	void PushNamespaceScope()
	{
		_prefixMap.PushScope();
	}

	void PopNamespaceScope()
	{
		_prefixMap.PopScope();
	}

	void PushScope(ConfigHost kind)
	{
		// Runs before the push so that it inspects the parent frame, not the new one.
		OpenParentContent();
		_scopes.Push(new ScopeFrame(kind));
	}

	void PushScope(ConfigHost kind, FileHandle type)
	{
		OpenParentContent();
		_scopes.Push(new ScopeFrame(kind, type));
	}

	void OpenParentContent()
	{
		if (_scopes.Count > 0)
		{
			var frame = _scopes.Peek();
			// Only the first child scope of an element emits the content-start record, stamped at
			// the current depth without line information.
			if (!frame.HasContent() && frame.Kind() == ConfigHost.ElementStart)
			{
				var record = new BoolRecord();
				record.Depth(_depth);

				if (IsDeferring())
					_deferredRecords.Add(record);
				else
					_sink.Write(record);
			}
			// Set for any parent kind, so later children of the same parent never emit another
			// content-start record.
			frame.SetHasContent(true);
		}
	}

	public void WriteRaw(HeaderRecord record)
	{
		// Goes to the RecordWriter directly, bypassing the sink, the scope checks and deferral.
		_writer.WriteRecord(record);
	}

	public void WriteCollectionRecord(MemberReference member, MemberReference relatedMember, FileHandle ownerType, FileHandle valueType, FileHandle first, FileHandle second, FileHandle third, FileHandle fourth, int lineNumber, int linePosition)
	{
		VerifyState();

		var record = new SlotHolder();
		record.Depth(_depth);
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.SetMember(member);
		record.SetRelatedMember(relatedMember);
		record.SetOwnerType(ownerType);
		record.SetValueType(valueType);
		record.SetFirst(first);
		record.SetSecond(second);
		record.SetThird(third);
		record.SetFourth(fourth);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void WriteObjectRecord(MemberReference member, MemberReference relatedMember, FileHandle keyType, FileHandle itemType, object key, object value, FileHandle keyConverter, FileHandle valueConverter, bool keyFlag, bool valueFlag, int lineNumber, int linePosition)
	{
		// No VerifyState call here, but the record follows the same deferral rule as other element
		// content.
		var record = new EventRecord();
		record.Depth(_depth);
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.SetMember(member);
		record.SetRelatedMember(relatedMember);
		record.SetKeyType(keyType);
		record.SetItemType(itemType);
		record.SetKey(key);
		record.SetValue(value);
		record.SetKeyConverter(keyConverter);
		record.SetValueConverter(valueConverter);
		record.SetKeyFlag(keyFlag);
		record.SetValueFlag(valueFlag);

		if (IsDeferring())
			_deferredRecords.Add(record);
		else
			_sink.Write(record);
	}

	public void WriteBindingRecord(FileHandle lower, FileHandle upper, int lineNumber, int linePosition)
	{
		var record = new ItemRecord();
		record.LineNumber(lineNumber);
		record.LinePosition(linePosition);
		record.Depth(_depth);
		record.SetLower(lower);
		record.SetUpper(upper);
		// Written directly, even while deferring.
		_sink.Write(record);
	}

	bool IsDeferring()
	{
		return _deferDepth > 0;
	}

	public void Commit()
	{
		// Flushes the writer only; records still held in _deferredRecords are not written by this.
		_writer.FlushWriter();
	}

	public void Dispose()
	{
		_writer.Dispose();
	}

	sealed partial class ScopeFrame
	{
		/// <summary>
		/// Set only for element and key element frames; frames made by the one-argument constructor
		/// leave it at its default.
		/// </summary>
		readonly FileHandle _type;
		/// <summary>
		/// Set by OpenParentContent once a child scope opens under this frame.
		/// </summary>
		bool _hasContent;
		readonly ConfigHost _kind;

		public ScopeFrame(ConfigHost kind)
		{
			_kind = kind;
		}

		public ScopeFrame(ConfigHost kind, FileHandle type)
		{
			_kind = kind;
			_type = type;
		}
	}

	[Serializable]
	sealed partial class DelegateCache
	{
		/// <summary>
		/// Filled by WriteTypeRecord on first use and shared by every writer instance.
		/// </summary>
		public static Func<string, AssemblyIdentity> cachedSelector;
		public static readonly DelegateCache Instance = new DelegateCache();
	}
}
