/*
 * Walks the layout tree under TypeResolver.Root and replays it on Writer as a XAML node stream of
 * objects, members, values and namespace declarations. WriteNode dispatches each node by its
 * Source kind, and containers recurse back into WriteNode for their children. A stack of
 * WriterFrame records holds one frame per open object. Each frame tracks whether an implicit Items
 * or unknown-content member is open, so that member can be ended before the next member or at the
 * object's end. The inDirective flag is set while a directive member is written; it changes how
 * types are flagged and named and how write failures are tagged. Types and members are mapped to
 * CustomXamlType and XamlMember through SchemaContext, with XamlTypeResolver as a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xaml;

sealed partial class XamlNodeWriter
{
    /// <summary>
    /// Identity key placed in Exception.Data to mark a failure raised inside a directive;
    /// WriteContainer checks for it to decide whether to annotate its children.
    /// </summary>
    static object errorMarker = new object();

    /// <summary>
    /// True while a directive member's subtree is written; containers then get MarkupExtension set
    /// to true, and ApplyTypeInfoRecursive keeps the name suffix.
    /// </summary>
    bool inDirective;
    /// <summary>
    /// The top frame is the innermost object being written. Methods that Peek need at least one
    /// frame, since Stack.Peek throws on an empty stack.
    /// </summary>
    Stack<WriterFrame> frames = new Stack<WriterFrame>();

    public TracingXamlWriter Writer { get; set; }

    public CompileResult TypeResolver { get; set; }

    public SchemaContext SchemaContext { get; set; }

    public BuildContext XamlTypeResolver { get; set; }

    /// <summary>
    /// When true, a container with at least one attachable StateBag child reorders its children by
    /// GetMemberOrder.
    /// </summary>
    public bool SortMembers { get; set; }

    /// <summary>
    /// Root children are written with no frame pushed, so they are expected to be objects: the
    /// member writers peek at the frame stack.
    /// </summary>
    public void WriteRoot()
    {
        foreach (var node in TypeResolver.Root.Children)
            WriteNode(node);
    }

    void WriteNode(LayoutNode node)
    {
        switch (node.Source)
        {
            case EntryKind.Container:
                WriteContainer((ContainerNode)node);
                return;
            case EntryKind.StateBag:
                WriteStateBag((StateBag)node);
                return;
            case EntryKind.UnknownContent:
                WriteUnknownContent((UnknownContentNode)node);
                return;
            case EntryKind.DataBinding:
                WriteDataBinding((DataBindingHolder)node);
                return;
            case EntryKind.DirectiveMember:
                WriteDirectiveMember((DirectiveMemberNode)node);
                return;
            case EntryKind.Member:
                WriteMember((MemberNode)node);
                return;
            case EntryKind.ParentContainer:
                WritePositionalParameters((ParentContainer)node);
                return;
            // These kinds produce no XAML nodes and are skipped; any kind not listed here throws.
            case EntryKind.NamespaceDeclaration:
            case EntryKind.Comment:
            case EntryKind.Whitespace:
            case EntryKind.ProcessingInstruction:
            case EntryKind.Ignored:
                return;
            default:
                throw new InvalidOperationException();
        }
    }

    void WriteNamespaces(LayoutNode node)
    {
        // Each LabeledItem child becomes a namespace declaration; callers then skip those children
        // when writing content.
        foreach (var item in node.Children.OfType<LabeledItem>())
            Writer.WriteNamespace(new NamespaceDeclaration(item.GetTag(), item.GetLabel()));
    }

    void WritePositionalParameters(ParentContainer node)
    {
        WriteNamespaces(node);

        // The remaining children become the values of the PositionalParameters member.
        Writer.WriteStartMember(XamlLanguage.PositionalParameters);
        foreach (var child in node.Children)
        {
            if (!(child is LabeledItem))
                WriteNode(child);
        }

        // Only a failure in ending the member is tagged. Inside a directive the exception gets the
        // errorMarker key so the enclosing container annotates its children. Thread abort and
        // interrupt exceptions pass through untouched.
        try
        {
            Writer.WriteEndMember();
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (ThreadInterruptedException)
        {
            throw;
        }
        catch (Exception ex)
        {
            if (inDirective)
                ex.Data[errorMarker] = null;
            throw;
        }
    }

    void WriteMember(MemberNode node)
    {
        // Ends any implicit unknown-content or Items member open in the current frame, because a
        // new member cannot start inside it.
        CloseOpenMembers();

        // A member with no child for which HasContent holds writes nothing, though open members
        // have still been closed.
        if (!node.Children.Any(HasContent))
            return;

        WriteNamespaces(node);

        var member = GetXamlMember(node.GetDescriptor(), null);
        Writer.WriteStartMember(member);
        foreach (var child in node.Children)
        {
            if (!(child is LabeledItem))
                WriteNode(child);
        }
        Writer.WriteEndMember();
    }

    void WriteDirectiveMember(DirectiveMemberNode node)
    {
        // Saves and restores the flag, so a directive nested in another returns to the outer
        // state.
        bool previous = inDirective;
        inDirective = true;
        WriteMember(node);
        inDirective = previous;
    }

    void WriteDataBinding(DataBindingHolder node)
    {
        Writer.WriteValue(node.GetPayload());
    }

    void WriteUnknownContent(UnknownContentNode node)
    {
        XamlMember member;
        // With no target member, or a target without a title, falls back to the standard
        // UnknownContent member.
        if (node.GetTargetMember() == null || node.GetTargetMember().GetTitle() == null)
            member = XamlLanguage.UnknownContent;
        else
            member = GetXamlMember(node.GetTargetMember(), null);

        Writer.WriteStartMember(member);
        // The member is left open; the frame flag lets CloseOpenMembers end it before the next
        // member or at the object's end.
        frames.Peek().SetUnknownContentOpen(true);
    }

    XamlType GetXamlType(ElementNode element, bool? isMarkupExtension)
    {
        if (element == null)
            return null;

        // Builds two handles from the same element with the flag true and false. ResolveXamlType
        // loads the type from the first and takes the declared name and type arguments from the
        // second.
        var resolvedHandle = HandleFactory.Create(element, true);
        var declaredHandle = HandleFactory.Create(element, false);

        var type = ResolveXamlType(resolvedHandle, declaredHandle);
        // Null leaves the markup-extension state undetermined, which is what GetXamlMember passes.
        type.MarkupExtension = isMarkupExtension;
        ApplyTypeArguments(type, element);
        return type;
    }

    CustomXamlType ResolveXamlType(FileHandle resolved, FileHandle declared)
    {
        CustomXamlType type;
        // A type with no CLR name whose full name contains the marker string is not loaded from an
        // assembly; a CustomXamlType is built from the declared namespace and name instead.
        if (resolved.GetClrTypeName() == null && resolved.GetFullName().Contains(StringTable4.Get(-662220238)))
        {
            List<XamlType> typeArguments = null;
            if (declared.IsGeneric())
            {
                typeArguments = new List<XamlType>();
                // Type arguments are paired by index between the two handles, so the resolved
                // handle needs at least as many arguments as the declared one.
                for (int i = 0; i < declared.GetTypeArguments().Count; i++)
                    typeArguments.Add(ResolveXamlType(resolved.GetTypeArguments()[i], declared.GetTypeArguments()[i]));
            }
            type = new CustomXamlType(declared.GetNamespace(), declared.GetName(), typeArguments, SchemaContext);
        }
        else
        {
            Type clrType;
            try
            {
                clrType = AssemblyResolverHost.GetInstance().ResolveType(resolved.GetClrTypeName(true), true, false);
            }
            catch
            {
                clrType = XamlTypeResolver.ResolveType(resolved);
            }
            // The cast requires SchemaContext to return CustomXamlType instances.
            type = (CustomXamlType)SchemaContext.GetXamlType(clrType);
            ApplyTypeInfoRecursive(type, declared, inDirective);
        }
        return type;
    }

    XamlMember GetXamlMember(ResourceEntry2 member, MemberState state)
    {
        if (member == null)
            return null;

        XamlMember result;
        // A member with no owning element resolves to a directive rather than a typed member.
        XamlType declaringType = GetXamlType(member.GetBrush(), null);
        if (declaringType == null)
        {
            string name = member.GetLabel();
            // Two particular labels map to directives in one fixed namespace. Every other label
            // uses the schema's preferred standard namespace, or a fixed default when that is
            // null.
            if (name == StringTable4.Get(-661754243) || name == StringTable4.Get(-661754359))
            {
                result = SchemaContext.GetXamlDirective(StringTable4.Get(-661754362), member.GetLabel());
            }
            else
            {
                string xamlNamespace = SchemaContext.PreferredStandardXamlNamespace ?? StringTable4.Get(-662108764);
                result = SchemaContext.GetXamlDirective(xamlNamespace, member.GetLabel());
            }
        }
        else
        {
            result = null;
            bool? isAttachable = null;

            // The attachable marker in the attributes makes the member attached and reports this
            // through the caller's state, if one was given.
            if (member.HasAttributes && member.Attributes.Contains(StringTable4.Get(-661754317)))
            {
                isAttachable = true;
                if (state != null)
                    state.SetAttached(true);
            }

            // Applies to an attachable member whose title equals its label, with an owner that is
            // null or whose name equals its label. Such a member reuses the XamlMember stored in
            // its attributes instead of building a new one.
            if (isAttachable.GetValueOrDefault() && member.GetTitle() == member.GetLabel())
            {
                var owner = member.GetBrush();
                if (owner == null || owner.Name == owner.Label)
                    result = (XamlMember)member.Attributes[StringTable4.Get(-661754149)];
            }

            if (result == null)
            {
                ElementNode parent = null;
                if (frames.Count != 0)
                    parent = frames.Peek().GetElement();

                // If attachability is still unknown, the member is treated as attached when its
                // owner and the current frame's element both have CLR names and IsAssignable
                // reports false for the pair.
                if (!isAttachable.HasValue && parent != null)
                {
                    var memberHandle = HandleFactory.Create(member.GetBrush(), true);
                    var parentHandle = HandleFactory.Create(parent, true);
                    if (memberHandle.GetClrTypeName() != null &&
                        parentHandle.GetClrTypeName() != null &&
                        !XamlTypeResolver.IsAssignable(memberHandle, parentHandle))
                    {
                        isAttachable = true;
                    }
                }

                // Anything still undecided here becomes a plain, non-attached member.
                if (!isAttachable.HasValue)
                    isAttachable = false;

                result = new XamlMember(member.GetTitle(), declaringType, isAttachable.Value);
            }
        }
        return result;
    }

    void CloseOpenMembers()
    {
        var frame = frames.Peek();
        if (frame.IsUnknownContentOpen())
        {
            // A frame may end its unknown-content member only once; the closed flag stays set, so
            // reopening and closing it again throws.
            if (frame.IsUnknownContentClosed())
                throw new InvalidOperationException(StringTable4.Get(-661754135));
            Writer.WriteEndMember();
            frame.SetUnknownContentClosed(true);
            frame.SetUnknownContentOpen(false);
        }
        if (frame.IsItemsOpen())
        {
            // The same once-per-frame rule applies to the implicit Items member.
            if (frame.IsItemsClosed())
                throw new InvalidOperationException(StringTable4.Get(-661754239));
            Writer.WriteEndMember();
            frame.SetItemsClosed(true);
            frame.SetItemsOpen(false);
        }
    }

    void WriteContainer(ContainerNode node)
    {
        WriteNamespaces(node);

        // In a directive context the object is flagged as a markup extension.
        var type = GetXamlType(node.GetParent(), inDirective);
        Writer.WriteStartObject(type);

        // The frame is pushed after WriteStartObject and popped before WriteEndObject, bracketing
        // every child write.
        var frame = new WriterFrame();
        frame.SetElement(node.GetParent());
        frames.Push(frame);

        var children = node.Children.Where(IsIncludedChild).ToList();

        int count = children.Count;
        // Only the first UnknownContentNode is examined. It is dropped when it is the last child
        // or the next child is an AbstractBindingHost, and kept otherwise. Example: [A, U] drops
        // U, while [A, U, B] keeps U unless B is an AbstractBindingHost.
        for (int i = 0; i < count; i++)
        {
            if (children[i] is UnknownContentNode)
            {
                int next = i + 1;
                if (next < count && !(children[next] is AbstractBindingHost))
                    break;
                children.RemoveAt(i);
                break;
            }
        }

        // The tracker gets the type and the final child list before any child is written, then
        // each child as it is entered.
        var scope = new ScopeTracker(this);
        scope.Begin(type, children);

        if (SortMembers)
        {
            bool hasAttachedMembers = false;
            foreach (var property in children.OfType<StateBag>())
            {
                var descriptor = property.GetDescriptor();
                // Uses the same attachable marker that GetXamlMember checks.
                if (descriptor != null && descriptor.HasAttributes && descriptor.Attributes.Contains(StringTable4.Get(-661754317)))
                {
                    hasAttachedMembers = true;
                    break;
                }
            }
            if (hasAttachedMembers)
                children = children.OrderBy(GetMemberOrder).ToList();
        }

        foreach (var child in children)
        {
            // Before the first container child, an Items member is opened when this container sits
            // under a MemberNode or its type is a dictionary or collection. It stays open until
            // CloseOpenMembers.
            if (!frame.IsItemsOpen() && !frame.IsUnknownContentOpen())
            {
                if (child is ContainerNode && (node.Parent is MemberNode || type.IsDictionary || type.IsCollection))
                {
                    Writer.WriteStartMember(XamlLanguage.Items);
                    frame.SetItemsOpen(true);
                }
            }

            scope.Enter(child);
            try
            {
                WriteNode(child);
            }
            catch (Exception ex)
            {
                // For an error tagged inside a directive, each child up to and including the
                // failing one goes to scope.Annotate before the exception continues upward.
                if (ex.Data.Contains(errorMarker))
                {
                    foreach (var previous in children)
                    {
                        scope.Annotate(previous);
                        if (ReferenceEquals(previous, child))
                            break;
                    }
                }
                throw;
            }
        }

        // Ends any Items or unknown-content member left open by the last children before the
        // object ends.
        CloseOpenMembers();
        frames.Pop();
        Writer.WriteEndObject();
    }

    static int GetMemberOrder(LayoutNode node)
    {
        // Tested before MemberNode because a DirectiveMemberNode also passes as a MemberNode, as
        // WriteDirectiveMember's call to WriteMember shows.
        if (node is DirectiveMemberNode)
            return 0;
        if (node is StateBag)
            return 1;
        if (node is MemberNode)
            return 2;
        return 3;
    }

    void WriteStateBag(StateBag node)
    {
        CloseOpenMembers();

        var state = new MemberState();
        var member = GetXamlMember(node.GetDescriptor(), state);
        // An attached member is bracketed by ApplyMember before, and Finish after, its start,
        // value and end nodes.
        if (state.IsAttached())
            Writer.ApplyMember(member);

        Writer.WriteStartMember(member);
        Writer.WriteValue(node.GetPayload());
        Writer.WriteEndMember();

        if (state.IsAttached())
            Writer.Finish();
    }

    internal static void ApplyTypeArguments(CustomXamlType type, ElementNode element)
    {
        // Records the element on the type. For a generic type, the element's children are taken
        // one for one as the type arguments.
        type.ElementNode = element;
        if (!type.IsGeneric)
            return;

        // A count mismatch between type arguments and element children throws; arguments that are
        // not CustomXamlType are left unchanged.
        if (type.TypeArguments.Count != element.Children.Count)
            throw new Exception(StringTable4.Get(-661754181));

        for (int i = 0; i < type.TypeArguments.Count; i++)
        {
            var argument = type.TypeArguments[i] as CustomXamlType;
            if (argument != null)
                ApplyTypeArguments(argument, element.Children[i]);
        }
    }

    internal static void ApplyTypeInfoRecursive(CustomXamlType type, FileHandle handle, bool keepSuffix)
    {
        // A type that allows custom lookup keeps its existing name.
        if (type.AllowsCustomLookup)
            return;

        string name = handle.GetName();
        // Outside a directive, a name ending in the marker suffix loses its last nine characters.
        // Type arguments always go through this step, since they recurse with keepSuffix false.
        if (!keepSuffix)
        {
            if (name.EndsWith(StringTable4.Get(-662074765), StringComparison.Ordinal))
                name = name.Substring(0, name.Length - 9);
        }
        type.SetTypeName(name);

        if (type.IsGeneric)
        {
            // The declared handle must list exactly as many type arguments as the type has.
            if (type.TypeArguments.Count != handle.GetTypeArguments().Count)
                throw new Exception(StringTable4.Get(-661754181));

            for (int i = 0; i < type.TypeArguments.Count; i++)
            {
                var argument = type.TypeArguments[i] as CustomXamlType;
                if (argument != null)
                    ApplyTypeInfoRecursive(argument, handle.GetTypeArguments()[i], false);
            }
        }
    }

    sealed partial class ScopeTracker
    {
        XamlNodeWriter owner;
        /// <summary>
        /// Case-sensitive name lookup.
        /// </summary>
        Dictionary<string, AbstractBindingHost> membersByName = new Dictionary<string, AbstractBindingHost>(StringComparer.Ordinal);
        Dictionary<AbstractBindingHost, bool> visited = new Dictionary<AbstractBindingHost, bool>();

        public ScopeTracker(XamlNodeWriter owner)
        {
            this.owner = owner;
        }
    }

    sealed partial class WriterFrame
    {
        ElementNode element;
        /// <summary>
        /// Each open flag marks a member that has been started; the matching closed flag records
        /// that it was already ended once in this frame.
        /// </summary>
        bool unknownContentOpen;
        bool unknownContentClosed;
        bool itemsOpen;
        bool itemsClosed;
    }

    sealed partial class MemberState
    {
        /// <summary>
        /// Set by GetXamlMember when the member is attachable; WriteStateBag reads it to bracket
        /// the write.
        /// </summary>
        bool attached;
    }
}
