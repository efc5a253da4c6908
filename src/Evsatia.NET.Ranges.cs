/*
 * Lightweight read-only collection structs that each describe an inclusive, 1-based run of row
 * indices, mostly taken from a table held by an AssemblyContext, each with a nested enumerator
 * that walks the run and turns the index into a handle through FromIndex. Constructors for several
 * expression and declaration node classes and a few lazy iterator helpers sit alongside them. A
 * collection fixes its bounds when it is built: either the whole table, when the key is nil or the
 * group is zero, or a sub-range the context computes. Count comes from those bounds. Enumerators
 * start one before the first row and, after the last row, park their position past the 24-bit
 * index range. The CS1591 missing-documentation warning is turned off for the whole file and
 * turned back on at its end.
 */
#pragma warning disable CS1591

internal readonly partial struct NodeRange : global::System.Collections.Generic.IReadOnlyCollection<NodeItem>
{
/// <summary>
/// A nil span selects every row of the Labels table, 1 through RowCount; any other span gets its
/// inclusive bounds from the context. An empty table gives bounds 1 and 0, so Count is 0.
/// </summary>
internal NodeRange(AssemblyContext context, NodeSpan span)
{
owner = context;
if (span.IsNil())
{
startIndex = 1;
endIndex = context.Labels.RowCount;
}
else
{
context.GetLabelRange(span, out startIndex, out endIndex);
}
}

public int Count
{
get
{
// Both bounds are inclusive, so rows 3 through 7 give 7 - 3 + 1 = 5.
return endIndex - startIndex + 1;
}
}

public partial struct NodeRangeEnumerator : global::System.Collections.Generic.IEnumerator<NodeItem>
{
/// <summary>
/// Position starts one before start, so the first MoveNext lands on start itself; with start 4 and
/// end 6 the items are 4, 5, 6, and then MoveNext returns false.
/// </summary>
internal NodeRangeEnumerator(AssemblyContext context, int start, int end)
{
owner2 = context;
lastIndex = end;
position = start - 1;
}

public readonly NodeItem Current
{
get
{
// Only the low 24 bits of the position are used as the index. After the run ends, the position is
// 0x1000000, whose low 24 bits are 0, so Current then gives FromIndex(0).
return NodeItem.FromIndex((int)(position & 0xffffffL));
}
}

/// <summary>
/// On reaching lastIndex, the position jumps to 0x1000000 instead of stopping at the end, so later
/// calls also return false while end fits in 24 bits.
/// </summary>
public bool MoveNext()
{
if (position >= lastIndex)
{
position = (int)(0xffffffL) + 1;
return false;
}
position++;
return true;
}
}
}
internal readonly partial struct SpanCollection : global::System.Collections.Generic.IReadOnlyCollection<SpanItem>
{
/// <summary>
/// Unlike NodeRange, this constructor has no nil shortcut: the bounds for the signature always come
/// from the context.
/// </summary>
internal SpanCollection(AssemblyContext context, SignatureReference signature)
{
owner3 = context;
context.GetRowRange(signature, out startIndex2, out endIndex2);
}

public int Count
{
get
{
return endIndex2 - startIndex2 + 1;
}
}

public partial struct SpanEnumerator : global::System.Collections.Generic.IEnumerator<SpanItem>
{
internal SpanEnumerator(AssemblyContext context, int start, int end)
{
owner4 = context;
lastIndex2 = end;
position2 = start - 1;
}

public SpanItem Current
{
get
{
// While the context reports pending spans, Current comes from ResolvePending instead of the
// position. The value read therefore depends on the context's state at the time of the read, not
// only on how far the enumerator has moved.
if (owner4.HasPendingSpans())
{
return ResolvePending();
}
return SpanItem.FromIndex((int)(position2 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position2 >= lastIndex2)
{
position2 = (int)(0xffffffL) + 1;
return false;
}
position2++;
return true;
}
}
}
internal readonly partial struct CountedCollection : global::System.Collections.Generic.IReadOnlyCollection<CountedItem>
{
/// <summary>
/// Holds only a count; the items are the indices 1 through that count, produced by the nested
/// enumerator.
/// </summary>
internal CountedCollection(int itemCount)
{
count = itemCount;
}

public int Count
{
get
{
return count;
}
}

public partial struct CountedEnumerator : global::System.Collections.Generic.IEnumerator<CountedItem>
{
internal CountedEnumerator(int itemCount)
{
count2 = itemCount;
// Starting at 0 and incrementing before reporting, a count of 3 yields indices 1, 2 and 3; a count
// of 0 makes the first MoveNext return false.
position3 = 0;
}

public readonly CountedItem Current
{
get
{
return CountedItem.FromIndex((int)(position3 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position3 >= count2)
{
position3 = (int)(0xffffffL) + 1;
return false;
}
position3++;
return true;
}
}
}
internal readonly partial struct IndexedList : global::System.Collections.Generic.IReadOnlyList<IndexedItem>
{
/// <summary>
/// This list allows random access. Items are consecutive indices beginning at start, and the ushort
/// length caps the list at 65535 items.
/// </summary>
internal IndexedList(int start, ushort itemLength)
{
startValue = start;
length = itemLength;
}

public int Count
{
get
{
return length;
}
}

public IndexedItem this[int index]
{
get
{
// Negative indices and indices at or past length are rejected before the mapping. With start 10
// and length 3, index 2 maps to 12 and index 3 throws.
if (index < 0 || index >= length)
ThrowHelper.ThrowIndexOutOfRange();
return IndexedItem.FromIndex(startValue + index);
}
}

public partial struct IndexedEnumerator : global::System.Collections.Generic.IEnumerator<IndexedItem>
{
internal IndexedEnumerator(int start, int end)
{
position4 = start - 1;
lastIndex3 = end;
}

public readonly IndexedItem Current
{
get
{
return IndexedItem.FromIndex((int)(position4 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position4 >= lastIndex3)
{
position4 = (int)(0xffffffL) + 1;
return false;
}
position4++;
return true;
}
}
}
[global::System.Security.SuppressUnmanagedCodeSecurity]
internal sealed partial class MetadataWriter : ProxyRoot
{
private sealed partial class ListProxy : LabelNode
{
/// <summary>
/// The base receives the node's label and metadata. The metadata is then set again on this proxy
/// through ItemMeta, and the wrapped node is kept in owner5.
/// </summary>
internal ListProxy(Node2 node, global::System.Collections.Generic.List<ExpressionNode> children) : base(children, node.GetLabel(), ((ItemMeta)node).GetMetadata())
{
owner5 = node;
((ItemMeta)this).SetMetadata(((ItemMeta)node).GetMetadata());
}
}
}
internal sealed partial class TaggedMessage : NullaryNode
{
private TaggedMessage(string text, ExpressionNode child, ItemSequence sequence)
{
// Marks the message as synthetic and public and gives it a fixed string-table tag before the text,
// child and sequence are stored.
this.SetFlags(NodeFlags.Synthetic | NodeFlags.Public);
this.SetTag(StringTable2.Lookup(1681058180));
SetText(text);
childNode = child;
settings2 = sequence;
}
}
internal sealed partial class ListRequest : ExpressionNode, IRequestBinder
{
public ListRequest(global::System.Collections.Generic.List<ChildItem> children) : base(NodeKind2.ListRequest)
{
// Keeps the caller's list by reference, so later changes the caller makes to it show through
// items.
items = children;
}

public ListRequest(global::System.Collections.Generic.List<ChildItem> children, AttributeInfo attributes) : base(NodeKind2.ListRequest)
{
items = children;
Attributes = attributes;
}
}
internal sealed partial class NamedItemCollection : global::System.Collections.Specialized.NameObjectCollectionBase, global::System.Collections.IList, global::System.Collections.ICollection, global::System.Collections.IEnumerable, IDeclarationAcceptor, global::System.Collections.Generic.IEnumerable<TypeSymbol>
{
/// <summary>
/// Names are matched with case-sensitive ordinal comparison, which the base
/// NameObjectCollectionBase uses for its key lookups.
/// </summary>
public NamedItemCollection(AssemblyInfo info) : base(global::System.StringComparer.Ordinal)
{
settings = info;
}

public bool IsSynchronized
{
get
{
// Reports no built-in synchronization; SyncRoot hands back the collection itself for callers that
// lock around it.
return false;
}
}

public object SyncRoot
{
get
{
return this;
}
}

public void Clear()
{
// Each item is detached while the entries are still present, and only afterwards is the base
// storage emptied; in the reverse order the loop would find nothing to detach.
foreach (TypeSymbol item in this)
{
DetachItem(item);
}
BaseClear();
}

public void RemoveAt(int index)
{
// Looks the item up by position and removes it through RemoveItem, so removal by index takes the
// same path as removal by item.
TypeSymbol item = this[index];
RemoveItem(item);
}

public void CopyTo(global::System.Array array, int index)
{
// Copies only the values, in base storage order, into the target array starting at index.
BaseGetAllValues().CopyTo(array, index);
}

public global::System.Collections.IEnumerator GetEnumerator()
{
// Enumerates the array that BaseGetAllValues builds, so the walk goes over that array and not over
// the live entries.
return BaseGetAllValues().GetEnumerator();
}
}
/// <summary>
/// Both constructors set the same kind, the SpecialName, Abstract and Sealed flags, and the same
/// string-table tag. The second one also forwards the declarations and expression settings to the
/// base.
/// </summary>
internal sealed class ConfigurationRecord : DeclarationNode
{
public ConfigurationRecord()
{
this.SetKind(NodeKind2.ConfigurationRecord);
this.SetFlags(NodeFlags.SpecialName | NodeFlags.Abstract | NodeFlags.Sealed);
this.SetTag(StringTable2.Lookup(1681060992));
}

public ConfigurationRecord(global::System.Collections.Generic.List<TypeDeclarationNode> declarations, ExpressionNode.ExpressionScope scope, ExpressionNode.ExpressionArgs args, ExpressionNode.ExpressionOptions options, object state) : base(declarations, scope, args, options, state)
{
this.SetKind(NodeKind2.ConfigurationRecord);
this.SetFlags(NodeFlags.SpecialName | NodeFlags.Abstract | NodeFlags.Sealed);
this.SetTag(StringTable2.Lookup(1681060992));
}
}
internal sealed class PairRequest : PairBase
{
/// <summary>
/// Only fixes the node kind; PairBase receives the two operands.
/// </summary>
internal PairRequest(ExpressionNode left, ExpressionNode right) : base(NodeKind2.PairRequest, left, right)
{
}
}
internal abstract partial class AssemblyFormat : ResolverBase
{
private sealed partial class ModuleReader : ResolverItem, IResolverScope, global::System.IDisposable
{
private static global::System.Collections.Generic.IEnumerable<global::System.ValueTuple<int, TextStyle>> CopyRanges(global::System.Collections.Generic.IEnumerable<global::System.ValueTuple<int, TextStyle>> items)
{
// Each pair goes through ClampRange together with the index produced for the pair before it,
// starting from -1, so every result can be adjusted against its predecessor. The work happens only
// as the caller enumerates.
int previousIndex = -1;
foreach (global::System.ValueTuple<int, TextStyle> item in items)
{
global::System.ValueTuple<int, TextStyle> range = ClampRange(item.Item1, item.Item2, previousIndex);
previousIndex = range.Item1;
yield return new global::System.ValueTuple<int, TextStyle>(range.Item1, range.Item2);
}
}

private global::System.Collections.Generic.IEnumerable<ResolvedName> ParseEntries(string[] parts)
{
foreach (string part in parts)
{
ResolvedName entry;
// Parts that TryParseEntry accepts are yielded. Each rejected part is reported to the owner's
// WarningHandler, wrapped between two string-table strings; with no handler set, it is dropped
// without notice.
if (TryParseEntry(part, out entry, false))
{
yield return entry;
}
else
{
owner.WarningHandler?.Invoke(string.Concat(StringTable2.Lookup(1680995149), part, StringTable2.Lookup(1680906429)));
}
}
}
}
private sealed partial class DependencyWalker : DependencyBase, IDependencyScope, global::System.IDisposable
{
private global::System.Collections.Generic.IEnumerable<DependencyNode> EnumerateDependencyNodes()
{
// The visited set is shared across all bodies, so a dependency key reached from several bodies is
// expanded only once.
var visited = new global::System.Collections.Generic.HashSet<DependencyKey>();
foreach (var body in bodies)
{
IUpdater updater = body.Updater;
DependencyKey key;
if (updater == null)
key = null;
else
key = updater.GetDependencyKey();
// Bodies without an updater, or whose updater supplies no key, add nothing.
if (key == null)
{
continue;
}
foreach (DependencyKey dependency in global::DependencyWalker.GetClosure(key))
{
// HashSet.Add returns false for a key already seen, which skips repeats inside one closure as well
// as across bodies.
if (!visited.Add(dependency))
continue;
foreach (object item in dependency.GetNodes())
{
// Objects that are not DependencyNode instances are skipped, not yielded as null.
DependencyNode node = item as DependencyNode;
if (node == null)
continue;
yield return node;
}
}
}
}

private static global::System.Collections.Generic.IEnumerable<FlatItem> Flatten(global::System.Collections.Generic.IEnumerable<FlatItem> items)
{
// Expands composites depth first and in order, so [a, composite[b, c], d] yields a, b, c, d. A
// composite item itself is never yielded.
foreach (FlatItem item in items)
{
if (IsComposite(item))
{
foreach (FlatItem child in Flatten(item.GetChildren()))
{
yield return child;
}
}
else
{
yield return item;
}
}
}
}
}

internal readonly partial struct CellCollection : global::System.Collections.Generic.IReadOnlyCollection<CellItem>
{
internal CellCollection(AssemblyContext context)
{
owner6 = context;
}

public int Count
{
get
{
// Read from the context on every call instead of being captured at construction, so changes to the
// handler counts show up in Count.
return owner6.Handlers.PrimaryCount + owner6.Handlers.SecondaryCount;
}
}

public partial struct CellEnumerator : global::System.Collections.Generic.IEnumerator<CellItem>
{
internal CellEnumerator(AssemblyContext context)
{
// Two cursors are used: position5 counts the primary entries from 1 upward, and subPosition,
// starting at -1, counts the secondary kinds from 0 once the primary entries are exhausted.
owner7 = context;
position5 = 0;
subPosition = -1;
}

public readonly CellItem Current
{
get
{
// A non-negative subPosition means the secondary phase, where the item comes from a kind value
// instead of an index. The value 16777216 (0x1000000), which MoveNext stores after the end, gives
// default(CellItem).
if (subPosition >= 0)
{
if (subPosition == 16777216)
{
return default(CellItem);
}
return CellItem.FromIndex((CellItem.KindValue)subPosition);
}
return CellItem.FromIndex((int)(position5 & 0xffffffL));
}
}

public bool MoveNext()
{
// With 2 primary and 2 secondary handlers, successive calls give index 1, index 2, kind 0, kind 1,
// and then false, with both cursors moved past the 24-bit range.
if (position5 < owner7.Handlers.PrimaryCount)
{
position5++;
return true;
}
if (subPosition < owner7.Handlers.SecondaryCount - 1)
{
subPosition++;
return true;
}
position5 = (int)(0xffffffL) + 1;
subPosition = (int)(0xffffffL) + 1;
return false;
}
}
}
internal readonly partial struct ColumnSpan : global::System.Collections.Generic.IReadOnlyCollection<ByteCounter>
{
internal ColumnSpan(AssemblyContext context, AttributeReference reference)
{
owner8 = context;
// The row bounds for the attribute reference come from the Attributes table, with no nil shortcut.
context.Attributes.GetRange(reference, out startIndex3, out endIndex3);
}

public int Count
{
get
{
return endIndex3 - startIndex3 + 1;
}
}

public partial struct ColumnSpanEnumerator : global::System.Collections.Generic.IEnumerator<ByteCounter>
{
internal ColumnSpanEnumerator(AssemblyContext context, int start, int end)
{
owner9 = context;
position6 = start - 1;
lastIndex4 = end;
}

public readonly ByteCounter Current
{
get
{
return ByteCounter.FromIndex((int)(position6 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position6 >= lastIndex4)
{
position6 = (int)(0xffffffL) + 1;
return false;
}
position6++;
return true;
}
}
}
internal readonly partial struct RunCollection : global::System.Collections.Generic.IReadOnlyCollection<NodeSpan>
{
internal RunCollection(AssemblyContext context, int group)
{
owner10 = context;
// Group 0 selects every row of the Segments table; any other group gets its inclusive bounds from
// that table.
if (group == 0)
{
startIndex4 = 1;
endIndex4 = context.Segments.RowCount;
}
else
{
context.Segments.GetRange(group, out startIndex4, out endIndex4);
}
}

public int Count
{
get
{
return endIndex4 - startIndex4 + 1;
}
}

public partial struct RunEnumerator : global::System.Collections.Generic.IEnumerator<NodeSpan>
{
internal RunEnumerator(AssemblyContext context, int start, int end)
{
owner11 = context;
lastIndex5 = end;
position7 = start - 1;
}

public readonly NodeSpan Current
{
get
{
return NodeSpan.FromIndex((int)(position7 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position7 >= lastIndex5)
{
position7 = (int)(0xffffffL) + 1;
return false;
}
position7++;
return true;
}
}

public partial struct GroupRunEnumerator : global::System.Collections.Generic.IEnumerator<NodeSpan>
{
internal GroupRunEnumerator(AssemblyContext context, int run)
{
owner12 = context;
// Records the starting run's level as the depth limit and its group as the boundary of the walk.
// current4 = 0 marks that nothing has been yielded yet.
limit = context.Segments.GetLevel(run);
key = context.Segments.GetGroup(run);
current4 = 0;
startRun = run;
}

public readonly NodeSpan Current
{
get
{
return NodeSpan.FromIndex((int)(current4 & 0xffffffL));
}
}

/// <summary>
/// Example: a start run at level 2, followed in its group by rows at levels 0, 1, 1, 3. The first
/// call yields level 0, since the previous level starts at -1. The second yields level 1. The third
/// skips the equal-level row, reaches level 3, and ends because 3 exceeds the limit of 2.
/// </summary>
public bool MoveNext()
{
int next;
int currentRun = current4;
// After the end, this sentinel makes every later call return false at once.
if (currentRun == (int)(0xffffffL) + 1)
{
return false;
}
int previousLevel;
if (currentRun == 0)
{
previousLevel = -1;
next = startRun + 1;
}
else
{
previousLevel = owner12.Segments.GetLevel(currentRun);
next = currentRun + 1;
}
int level;
int rowCount = owner12.Segments.RowCount;
while (true)
{
// Leaving the table or entering a different group ends the walk.
if (next > rowCount || key != owner12.Segments.GetGroup(next))
{
current4 = (int)(0xffffffL) + 1;
return false;
}
level = owner12.Segments.GetLevel(next);
if (level > previousLevel)
{
break;
}
next++;
}
// A row deeper than the starting run ends the walk outright instead of being skipped.
if (level > limit)
{
current4 = (int)(0xffffffL) + 1;
return false;
}
current4 = next;
return true;
}
}
}
internal sealed partial class LinkedNode : TypeDeclarationNode, IRequestBinder
{
/// <summary>
/// Passes no declaration list to the base, then sets the kind and target.
/// </summary>
public LinkedNode(ExpressionNode2 target) : base((global::System.Collections.Generic.List<TypeDeclarationNode>)null)
{
this.SetKind(NodeKind2.LinkedNode);
SetTarget(target);
}

public LinkedNode(ExpressionNode2 target, AttributeInfo attributes) : base((global::System.Collections.Generic.List<TypeDeclarationNode>)null)
{
this.SetKind(NodeKind2.LinkedNode);
SetTarget(target);
Attributes = attributes;
}
}
internal sealed partial class ScopeNode : ExpressionNode, IRequestBinder
{
public ScopeNode(ExpressionNode node) : base(NodeKind2.ScopeNode)
{
innerNode = node;
}

public ScopeNode(ExpressionNode node, AttributeInfo attributes) : base(NodeKind2.ScopeNode)
{
innerNode = node;
Attributes = attributes;
}
}
internal sealed partial class TemplateNode : ExpressionNode
{
/// <summary>
/// Replaces the flags with Synthetic alone instead of adding to them. The scope-based overload
/// below does not set Synthetic at all.
/// </summary>
public TemplateNode() : base(NodeKind2.TemplateNode)
{
ConstantKind = ConstantType.ValueType;
this.SetFlags(NodeFlags.Synthetic);
}

public TemplateNode(ExpressionNode.ExpressionScope scope, ExpressionNode.ExpressionArgs args, ExpressionNode.ExpressionOptions options, object state) : base(NodeKind2.TemplateNode, scope, args, options, state)
{
ConstantKind = ConstantType.ValueType;
}

public TemplateNode(ModuleContext context, ExpressionNode baseNode, global::System.Collections.Generic.List<Argument> arguments, NodeFlags flags, string name, string ns, global::System.Collections.Generic.List<TypeDeclarationNode> declarations, global::System.Collections.Generic.List<ItemMeta> metadata) : base(context, baseNode, arguments, flags, name, ns, declarations, metadata, NodeKind2.TemplateNode)
{
// The declarations are handed to the base and set again through SetDeclarations. Synthetic is ORed
// onto whatever flags the base left.
SetDeclarations(declarations);
ConstantKind = ConstantType.ValueType;
this.SetFlags(GetFlags() | NodeFlags.Synthetic);
}
}
internal readonly partial struct IndexRange : global::System.Collections.Generic.IReadOnlyCollection<AttributeReference>
{
internal IndexRange(int itemCount)
{
count3 = itemCount;
}

public int Count
{
get
{
return count3;
}
}

public partial struct IndexRangeEnumerator : global::System.Collections.Generic.IEnumerator<AttributeReference>
{
internal IndexRangeEnumerator(int itemCount)
{
// Starting from 0 with increment-first, a count of n yields indices 1 through n.
count4 = itemCount;
position8 = 0;
}

public readonly AttributeReference Current
{
get
{
return AttributeReference.FromIndex((int)(position8 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position8 >= count4)
{
position8 = (int)(0xffffffL) + 1;
return false;
}
position8++;
return true;
}
}
}
internal readonly partial struct FrameRange : global::System.Collections.Generic.IReadOnlyCollection<FrameItem>
{
internal FrameRange(AssemblyContext context, AttributeReference reference)
{
// A nil reference selects every row of the Namespaces table; otherwise the table gives the bounds
// for the reference.
if (reference.IsNil())
{
startIndex5 = 1;
endIndex5 = context.Namespaces.RowCount;
}
else
{
context.Namespaces.GetRange(reference, out startIndex5, out endIndex5);
}
}

public int Count
{
get
{
return endIndex5 - startIndex5 + 1;
}
}

public partial struct FrameRangeEnumerator : global::System.Collections.Generic.IEnumerator<FrameItem>
{
internal FrameRangeEnumerator(int start, int end)
{
position9 = start - 1;
lastIndex6 = end;
}

public readonly FrameItem Current
{
get
{
return FrameItem.FromIndex((int)(position9 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position9 >= lastIndex6)
{
position9 = (int)(0xffffffL) + 1;
return false;
}
position9++;
return true;
}
}
}
internal readonly partial struct SymbolSequence : global::System.Collections.Generic.IEnumerable<SymbolItem>
{
internal SymbolSequence(ByteSegment segment, SymbolKey2 document)
{
owner13 = segment;
origin = document;
}

public partial struct SymbolSequenceEnumerator : global::System.Collections.Generic.IEnumerator<SymbolItem>
{
internal SymbolSequenceEnumerator(ByteSegment segment, SymbolKey2 document)
{
reader = new Cursor(segment);
// Offset -1 and lastValue -1 mean no record has been read yet; the first full span then reads an
// absolute line and column.
current5 = new SymbolItem(document, -1);
lastValue = -1;
lastRun = 0;
}

public bool MoveNext()
{
if (reader.RemainingBytes() == 0)
{
return false;
}
SymbolKey2 document = current5.GetDocument();
int offset;
// At the start of the blob, one leading unsigned value is read and discarded, the document is read
// only if none was supplied, and the first offset is absolute.
if (reader.Offset() == 0)
{
AsnReader.ReadUnsigned(ref reader);
if (document.IsNil())
{
document = ReadDocument();
}
offset = AsnReader.ReadUnsigned(ref reader);
}
else
{
int delta;
// Each zero delta switches to a newly read document before the real offset delta, which is added
// to the previous offset.
while ((delta = AsnReader.ReadUnsigned(ref reader)) == 0)
{
document = ReadDocument();
}
offset = AddOffset(current5.GetOffset(), delta);
}
int deltaLines;
int deltaColumns;
ReadDeltas(out deltaLines, out deltaColumns);
// Zero line and column deltas give an item with only a document and offset, and leave the stored
// start line and column unchanged.
if (deltaLines == 0 && deltaColumns == 0)
{
current5 = new SymbolItem(document, offset);
return true;
}
int startLine;
ushort startColumn;
if (lastValue < 0)
{
startLine = ReadLine();
startColumn = ReadColumn();
}
else
{
// After the first full span, the start line and column are signed differences from the previous
// full span's start.
startLine = AddLines(lastValue, AsnReader.ReadSigned(ref reader));
startColumn = AddColumns(lastRun, AsnReader.ReadSigned(ref reader));
}
lastValue = startLine;
lastRun = startColumn;
current5 = new SymbolItem(document, offset, startLine, startColumn, AddLines(startLine, deltaLines), AddColumns(startColumn, deltaColumns));
return true;
}

public readonly SymbolItem Current
{
get
{
return current5;
}
}

public void Reset()
{
// Rewinds the reader to the start of the blob and sets the current item to its default value.
reader.Reset();
current5 = default(SymbolItem);
}
}
}
internal readonly partial struct ObjectRange : global::System.Collections.Generic.IReadOnlyCollection<ObjectItem>
{
internal ObjectRange(AssemblyContext context, NodeSpan span)
{
owner14 = context;
// A nil span selects every row of the Regions table; otherwise the context gives the bounds.
if (span.IsNil())
{
startIndex6 = 1;
endIndex6 = context.Regions.RowCount;
}
else
{
context.GetRowRange(span, out startIndex6, out endIndex6);
}
}

public int Count
{
get
{
return endIndex6 - startIndex6 + 1;
}
}

public partial struct ObjectRangeEnumerator : global::System.Collections.Generic.IEnumerator<ObjectItem>
{
internal ObjectRangeEnumerator(AssemblyContext context, int start, int end)
{
owner15 = context;
lastIndex7 = end;
position10 = start - 1;
}

public readonly ObjectItem Current
{
get
{
return ObjectItem.FromIndex((int)(position10 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position10 >= lastIndex7)
{
position10 = (int)(0xffffffL) + 1;
return false;
}
position10++;
return true;
}
}
}
internal partial class RootNode : ExpressionNode
{
static RootNode()
{
// Creates the shared Unknown and Missing instances once, before the type is first used. Both come
// from the parameterless constructor, so they differ only by reference.
Unknown = new RootNode();
Missing = new RootNode();
}

public RootNode() : base(NodeKind2.RootNode)
{
}

public RootNode(ExpressionNode.ExpressionScope scope, ExpressionNode.ExpressionArgs args, ExpressionNode.ExpressionOptions options, object state) : base(NodeKind2.RootNode, scope, args, options, state)
{
}

public RootNode(ModuleContext context, ExpressionNode baseNode, global::System.Collections.Generic.List<Argument> arguments, NodeFlags flags, string name, string ns, RootNode parentNode, global::System.Collections.Generic.List<TypeDeclarationNode> declarations, global::System.Collections.Generic.List<ItemMeta> metadata) : base(context, baseNode, arguments, flags, name, ns, declarations, metadata, NodeKind2.RootNode)
{
// Keeps the parent node after the base has taken the remaining construction arguments.
parent = parentNode;
}
}
internal sealed partial class ModuleNode2 : ExpressionNode
{
static ModuleNode2()
{
// Builds the shared sentinel once, through the parameterless constructor.
Sentinel2 = new ModuleNode2();
}

/// <summary>
/// Unlike TemplateNode, each ModuleNode2 constructor adds Synthetic to the existing flags instead
/// of replacing them.
/// </summary>
public ModuleNode2() : base(NodeKind2.ModuleNode)
{
ConstantKind = ConstantType.ValueType;
this.SetFlags(GetFlags() | NodeFlags.Synthetic);
}

public ModuleNode2(ExpressionNode.ExpressionScope scope, ExpressionNode.ExpressionArgs args, ExpressionNode.ExpressionOptions options, object state) : base(NodeKind2.ModuleNode, scope, args, options, state)
{
ConstantKind = ConstantType.ValueType;
this.SetFlags(GetFlags() | NodeFlags.Synthetic);
}

public ModuleNode2(ModuleContext context, ExpressionNode baseNode, global::System.Collections.Generic.List<Argument> arguments, NodeFlags flags, string name, string ns, global::System.Collections.Generic.List<TypeDeclarationNode> declarations, global::System.Collections.Generic.List<ItemMeta> metadata) : base(context, baseNode, arguments, flags, name, ns, declarations, metadata, NodeKind2.ModuleNode)
{
ConstantKind = ConstantType.ValueType;
this.SetFlags(GetFlags() | NodeFlags.Synthetic);
}
}
internal readonly partial struct LayoutRange : global::System.Collections.Generic.IReadOnlyCollection<TokenHandle53>
{
internal LayoutRange(AssemblyContext context)
{
owner16 = context;
// Always spans the whole Groups table, from row 1 to its RowCount.
startIndex7 = 1;
endIndex7 = context.Groups.RowCount;
}

public int Count
{
get
{
return endIndex7 - startIndex7 + 1;
}
}

public partial struct LayoutRangeEnumerator : global::System.Collections.Generic.IEnumerator<TokenHandle53>
{
internal LayoutRangeEnumerator(AssemblyContext context, int start, int end)
{
owner18 = context;
lastIndex8 = end;
position11 = start - 1;
}

public readonly TokenHandle53 Current
{
get
{
return TokenHandle53.FromIndex((int)(position11 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position11 >= lastIndex8)
{
position11 = (int)(0xffffffL) + 1;
return false;
}
position11++;
return true;
}
}
}
internal sealed partial class BranchNode : ExpressionNode, IRequestBinder
{
/// <summary>
/// Each overload stores the target and then at most one or two extras: children, a depth, or
/// attributes.
/// </summary>
public BranchNode(ExpressionNode2 target) : base(NodeKind2.BranchNode)
{
owner17 = target;
}

public BranchNode(ExpressionNode2 target, global::System.Collections.Generic.List<ExpressionNode> children) : base(NodeKind2.BranchNode)
{
owner17 = target;
// Children and OriginalChildren end up referring to the same list.
Children = OriginalChildren = children;
}

public BranchNode(ExpressionNode2 target, int level) : base(NodeKind2.BranchNode)
{
owner17 = target;
depth = level;
}

public BranchNode(ExpressionNode2 target, AttributeInfo attributes) : base(NodeKind2.BranchNode)
{
owner17 = target;
Attributes = attributes;
}

public BranchNode(ExpressionNode2 target, global::System.Collections.Generic.List<ExpressionNode> children, AttributeInfo attributes) : base(NodeKind2.BranchNode)
{
owner17 = target;
Children = OriginalChildren = children;
Attributes = attributes;
}

public BranchNode(ExpressionNode2 target, int level, AttributeInfo attributes) : base(NodeKind2.BranchNode)
{
owner17 = target;
depth = level;
Attributes = attributes;
}
}
internal readonly partial struct OffsetRange : global::System.Collections.Generic.IReadOnlyCollection<TokenHandle20>
{
internal OffsetRange(AssemblyContext context)
{
// This form covers every row of the Interfaces table; the overload that takes a reference asks the
// context for that reference's bounds.
owner19 = context;
startIndex8 = 1;
endIndex8 = context.Interfaces.RowCount;
}

internal OffsetRange(AssemblyContext context, AttributeReference reference)
{
owner19 = context;
context.GetInterfaceRange(reference, out startIndex8, out endIndex8);
}

public int Count
{
get
{
return endIndex8 - startIndex8 + 1;
}
}

public partial struct OffsetRangeEnumerator : global::System.Collections.Generic.IEnumerator<TokenHandle20>
{
internal OffsetRangeEnumerator(AssemblyContext context, int start, int end)
{
owner20 = context;
position12 = start - 1;
lastIndex9 = end;
}

public TokenHandle20 Current
{
get
{
// While the context reports pending interfaces, Current comes from ResolvePending instead of the
// position, just as it does in SpanEnumerator.
if (owner20.HasPendingInterfaces())
{
return ResolvePending();
}
return TokenHandle20.FromIndex((int)(position12 & 0xffffffL));
}
}

public bool MoveNext()
{
if (position12 >= lastIndex9)
{
position12 = (int)(0xffffffL) + 1;
return false;
}
position12++;
return true;
}
}
}
internal sealed partial class PairNode : ExpressionNode, IRequestBinder
{
public PairNode(ExpressionNode leftNode, ExpressionNode rightNode) : base(NodeKind2.PairNode)
{
left = leftNode;
right = rightNode;
}

/// <summary>
/// Chains to the two-operand constructor, then sets Attributes.
/// </summary>
public PairNode(ExpressionNode leftNode, ExpressionNode rightNode, AttributeInfo attributes) : this(leftNode, rightNode)
{
Attributes = attributes;
}
}
internal sealed partial class WrapperNode : ExpressionNode, IRequestBinder
{
public WrapperNode(ExpressionNode node) : base(NodeKind2.WrapperNode)
{
inner = node;
}

public WrapperNode(ExpressionNode node, AttributeInfo attributes) : base(NodeKind2.WrapperNode)
{
inner = node;
Attributes = attributes;
}
}
/// <summary>
/// Sets its kind, takes DefaultPanelSource.Default as parent, sets the SpecialName and Sealed
/// flags, and uses the same string-table tag as ConfigurationRecord.
/// </summary>
internal sealed class EmptyLayout : ConfiguredCommand
{
public EmptyLayout()
{
this.SetKind(NodeKind2.EmptyLayout);
parent = DefaultPanelSource.Default;
this.SetFlags(NodeFlags.SpecialName | NodeFlags.Sealed);
this.SetTag(StringTable2.Lookup(1681060992));
}
}

#pragma warning restore CS1591
