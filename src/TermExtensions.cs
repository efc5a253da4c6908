internal static partial class TermExtensions {
    /// <summary>
    /// Follows GetInner through nested ForwardingTypeWrapper layers until a term is not a wrapper.
    /// An unwrapped term, or null, is returned as it is.
    /// </summary>
    public static TypeSymbol StripIndirections(this TypeSymbol term) {
        while (true) {
            ForwardingTypeWrapper wrapper = term as ForwardingTypeWrapper;
            if (wrapper == null) {
                break;
            }
            term = wrapper.GetInner();
        }
        return term;
    }
    public static System.Collections.Generic.IEnumerable<TypeSymbol> ChainOf(this TypeSymbol term) {
        return new TermExtensions.ChainEnumerator(-2){Term = term};
    }
    public static System.Collections.Generic.IEnumerable<TypeSymbol> SpineOf(this TypeSymbol term) {
        return new TermExtensions.SiblingChainEnumerator(-2){Term = term};
    }
    /// <summary>
    /// Compares the resolved term's full name with the same table entry that HasTypeCode uses for
    /// TypeCode.Empty.
    /// </summary>
    public static bool IsEmptyLiteral(this TypeSymbol term) {
        return TermInspector.Resolve(term).GetFullNameValue() == StringTable2.Get(1681037953);
    }
    /// <summary>
    /// ColumnSet is the wrapper that Quote creates, so this is true for quoted terms after
    /// TermInspector.Resolve.
    /// </summary>
    public static bool IsQuotation(this TypeSymbol term) {
        return TermInspector.Resolve(term) is ColumnSet;
    }
    /// <summary>
    /// Returns false for null. The name comparison is ordinal and case-sensitive, and the term must
    /// also pass TermInspector.IsKnown under the given mode.
    /// </summary>
    public static bool HasName(this TypeSymbol term, string name, MatchMode mode) {
        return term != null && string.Equals(term.GetFullNameValue(), name, System.StringComparison.Ordinal) && TermInspector.IsKnown(term, mode);
    }
    /// <summary>
    /// Maps the type code to a name entry and defers to HasName. All eighteen named TypeCode values
    /// are listed, so the ArgumentOutOfRangeException is reached only by a value cast from outside
    /// the enum.
    /// </summary>
    public static bool HasTypeCode(this TypeSymbol term, System.TypeCode typeCode, MatchMode mode) {
        string name;
        switch (typeCode) {
        case System.TypeCode.Boolean:
            name = StringTable2.Get(1681038015);
            break;
        case System.TypeCode.Byte:
            name = StringTable2.Get(1681037994);
            break;
        case System.TypeCode.Char:
            name = StringTable2.Get(1681038040);
            break;
        case System.TypeCode.DateTime:
            name = StringTable2.Get(1680968220);
            break;
        case System.TypeCode.DBNull:
            name = StringTable2.Get(1681038070);
            break;
        case System.TypeCode.Decimal:
            name = StringTable2.Get(1681038050);
            break;
        case System.TypeCode.Double:
            name = StringTable2.Get(1681037853);
            break;
        case System.TypeCode.Empty:
            name = StringTable2.Get(1681037953);
            break;
        case System.TypeCode.Int16:
            name = StringTable2.Get(1681037833);
            break;
        case System.TypeCode.Int32:
            name = StringTable2.Get(1681037862);
            break;
        case System.TypeCode.Int64:
            name = StringTable2.Get(1681037907);
            break;
        case System.TypeCode.Object:
            name = StringTable2.Get(1680907826);
            break;
        case System.TypeCode.SByte:
            name = StringTable2.Get(1681037888);
            break;
        case System.TypeCode.Single:
            name = StringTable2.Get(1681037949);
            break;
        case System.TypeCode.String:
            name = StringTable2.Get(1680907822);
            break;
        case System.TypeCode.UInt16:
            name = StringTable2.Get(1681037929);
            break;
        case System.TypeCode.UInt32:
            name = StringTable2.Get(1681036677);
            break;
        case System.TypeCode.UInt64:
            name = StringTable2.Get(1681036721);
            break;
        default:
            throw new System.ArgumentOutOfRangeException(StringTable2.Get(1681036717));
        }
        return HasName(term, name, mode);
    }
    public static bool IsNumeric(this TypeSymbol term) {
        // Checks a single fixed name using MatchMode.Any.
        return HasName(term, StringTable2.Get(1681036754), MatchMode.Any);
    }
    public static bool IsTyped(this TypeSymbol term) {
        // True whenever ResolveTypeCode finds one of its listed names. An unknown or unnamed term
        // counts as untyped.
        return ResolveTypeCode(term) != System.TypeCode.Empty;
    }
    /// <summary>
    /// Reverses the HasTypeCode mapping with ordinal string comparisons. It has no DBNull or Empty
    /// entry, so a term that HasTypeCode accepts for DBNull still resolves here to Empty. A term
    /// named like Int32 gives Int32 only if it also passes IsKnown with MatchMode.Any.
    /// </summary>
    public static System.TypeCode ResolveTypeCode(this TypeSymbol term) {
        if (term == null) {
            return System.TypeCode.Empty;
        }
        if (!TermInspector.IsKnown(term, MatchMode.Any)) {
            return System.TypeCode.Empty;
        }
        string name = term.GetFullNameValue();
        if (name == null) {
            return System.TypeCode.Empty;
        }
        if (name == StringTable2.Get(1681037994)) {
            return System.TypeCode.Byte;
        }
        if (name == StringTable2.Get(1681037888)) {
            return System.TypeCode.SByte;
        }
        if (name == StringTable2.Get(1681037833)) {
            return System.TypeCode.Int16;
        }
        if (name == StringTable2.Get(1681037929)) {
            return System.TypeCode.UInt16;
        }
        if (name == StringTable2.Get(1681037862)) {
            return System.TypeCode.Int32;
        }
        if (name == StringTable2.Get(1681036677)) {
            return System.TypeCode.UInt32;
        }
        if (name == StringTable2.Get(1681037907)) {
            return System.TypeCode.Int64;
        }
        if (name == StringTable2.Get(1681036721)) {
            return System.TypeCode.UInt64;
        }
        if (name == StringTable2.Get(1681037949)) {
            return System.TypeCode.Single;
        }
        if (name == StringTable2.Get(1681037853)) {
            return System.TypeCode.Double;
        }
        if (name == StringTable2.Get(1681038050)) {
            return System.TypeCode.Decimal;
        }
        if (name == StringTable2.Get(1681038015)) {
            return System.TypeCode.Boolean;
        }
        if (name == StringTable2.Get(1681038040)) {
            return System.TypeCode.Char;
        }
        if (name == StringTable2.Get(1680907826)) {
            return System.TypeCode.Object;
        }
        if (name == StringTable2.Get(1680907822)) {
            return System.TypeCode.String;
        }
        if (name == StringTable2.Get(1680968220)) {
            return System.TypeCode.DateTime;
        }
        return System.TypeCode.Empty;
    }
    /// <summary>
    /// All three tests must pass in order: IsKnown under the strict mode, a fixed ordinal prefix on
    /// ToString, then the NamePattern regex.
    /// </summary>
    public static bool IsIdentifierName(TypeSymbol term) {
        if (!TermInspector.IsKnown(term, MatchMode.Strict)) {
            return false;
        }
        string text = term.ToString();
        if (!text.StartsWith(StringTable2.Get(1681036790), System.StringComparison.Ordinal)) {
            return false;
        }
        if (!TermExtensions.NamePattern.Pattern.IsMatch(text)) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Only a ColumnSet qualifies. Its inner term must be known, and its ToString must equal the
    /// same entry HasTypeCode uses for TypeCode.Byte.
    /// </summary>
    public static bool IsQuotedByteLiteral(TypeSymbol term) {
        ColumnSet quotation = term as ColumnSet;
        if (quotation == null) {
            return false;
        }
        TypeSymbol inner = quotation.GetInner();
        if (!TermInspector.IsKnown(inner, MatchMode.Any)) {
            return false;
        }
        return inner.ToString().Equals(StringTable2.Get(1681037994), System.StringComparison.Ordinal);
    }
    /// <summary>
    /// With no arguments, the expression is returned unchanged without checking its attribute
    /// count. Otherwise the counts must match exactly, and the result is a new SymbolOwner that
    /// holds the arguments in order.
    /// </summary>
    public static Expression WithArguments(this Expression expression, TypeSymbol[] arguments) {
        if (arguments.Length == 0) {
            return expression;
        }
        if (expression.Attributes().Count != arguments.Length) {
            throw new System.ArgumentException(StringTable2.Get(1681036573));
        }
        SymbolOwner instance = new SymbolOwner(expression);
        foreach (TypeSymbol argument in arguments) {
            instance.Arguments().Add(argument);
        }
        return instance;
    }
    /// <summary>
    /// Unlike WithArguments, this has no empty shortcut. Zero arguments are accepted only when the
    /// term has no attributes, and even then a new GenericInstanceName is returned.
    /// </summary>
    public static TypeSymbol ApplyArguments(this TypeSymbol term, TypeSymbol[] arguments) {
        if (term.Attributes().Count != arguments.Length) {
            throw new System.ArgumentException(StringTable2.Get(1681036627));
        }
        GenericInstanceName instance = new GenericInstanceName(term);
        foreach (TypeSymbol argument in arguments) {
            instance.Arguments().Add(argument);
        }
        return instance;
    }
    /// <summary>
    /// Wraps the term in a ColumnSet. IsQuotation and IsQuotedByteLiteral look for that same type.
    /// </summary>
    public static TypeSymbol Quote(this TypeSymbol term) {
        return new ColumnSet(term);
    }
    public static System.Collections.Generic.IEnumerable<Item> Descendants(this DesignNode node) {
        return new TermExtensions.ItemEnumerator(-2){Node = node};
    }
    public static System.Collections.Generic.IEnumerable<IActivatable> Items(this DesignNode node) {
        return new TermExtensions.ElementEnumerator(-2){Node = node};
    }
    public static System.Collections.Generic.IEnumerable<Item> Walk(this AssemblyInfo assembly) {
        return new TermExtensions.ItemCollectionEnumerator(-2){Assembly = assembly};
    }
    public static System.Collections.Generic.IEnumerable<DesignNode> Children(this AssemblyInfo assembly) {
        return new TermExtensions.RootEnumerator(-2){Assembly = assembly};
    }
    public static System.Collections.Generic.IEnumerable<DesignNode> Links(this StateContext context) {
        return new TermExtensions.NodeChildEnumerator(-2){Context = context};
    }
    public static System.Collections.Generic.IEnumerable<DesignNode> DescendantsOfAll(this System.Collections.Generic.IEnumerable<DesignNode> nodes) {
        // SelectMany flattens NestedChildren of each node lazily, in input order.
        return System.Linq.Enumerable.SelectMany<DesignNode, DesignNode>(nodes, NestedChildren);
    }
    public static System.Collections.Generic.IEnumerable<DesignNode> NestedChildren(this DesignNode node) {
        return new TermExtensions.ChildNodeEnumerator(-2){Node = node};
    }
    public static bool IsLeaf(this TypeSymbol term) {
        return term is ObjectReference;
    }
    public static bool IsSequence(this TypeSymbol term) {
        return term is GenericInstanceName;
    }
    public static bool IsScope(this TypeSymbol term) {
        return term is Sentinel;
    }
    public static bool IsMarker(this TypeSymbol term) {
        return term is ArrayTypeSymbol;
    }
    /// <summary>
    /// Peels only one wrapper layer. Unlike StripIndirections, it returns null rather than the term
    /// when there is no wrapper.
    /// </summary>
    public static TypeSymbol UnwrapOnce(this TypeSymbol term) {
        ForwardingTypeWrapper wrapper = term as ForwardingTypeWrapper;
        if (wrapper != null) {
            return wrapper.GetInner();
        }
        return null;
    }
    /// <summary>
    /// A term that is not a GenericInstanceName comes back unchanged, so callers never get null for
    /// a non-null input.
    /// </summary>
    public static TypeSymbol UnwrapSequence(this TypeSymbol term) {
        GenericInstanceName instance = term as GenericInstanceName;
        if (instance == null) {
            return term;
        }
        return instance.GetInner();
    }
    /// <summary>
    /// Two nulls are equal, and null never equals a non-null term. If either term's Kind is
    /// Unknown, the default comparer decides. Otherwise two distinct objects are equal when they
    /// share the same scope object, the same Kind and the same ToString text.
    /// </summary>
    public static bool StructurallyEquals(this TypeSymbol term, TypeSymbol other) {
        if (term == null) {
            return other == null;
        }
        if (other == null) {
            return term == null;
        }
        if (ReferenceEquals(term, other)) {
            return true;
        }
        if (term.Kind() == ItemQuery.Unknown || other.Kind() == ItemQuery.Unknown) {
            return Comparers.DefaultComparer.Equals(term, other);
        }
        return ReferenceEquals(term.GetScope(), other.GetScope()) && term.Kind() == other.Kind() && term.ToString() == other.ToString();
    }
    /// <summary>
    /// Searches this node's attributes, nested ones included, and only then walks up through
    /// GetParent. The nearest enclosing match wins. The walk stops at the first parent that is not
    /// a DesignNode.
    /// </summary>
    public static TypeSymbol FindByName(this DesignNode node, string name) {
        TypeSymbol found = FindInAttributes(node, name);
        if (found != null) {
            return found;
        }
        node = node.GetParent() as DesignNode;
        if (node != null) {
            return FindByName(node, name);
        }
        return null;
    }
    /// <summary>
    /// A depth-first search in order. An attribute's own name is tested before its nested
    /// attributes, so the first match found wins. The projection delegate is cached in
    /// SelectorCache after its first use.
    /// </summary>
    private static TypeSymbol FindInAttributes(DesignNode node, string name) {
        if (node.HasAttributes()) {
            foreach (TypeSymbol attribute in System.Linq.Enumerable.Select<TypeBinding, TypeSymbol>(node.GetAttributes(), TermExtensions.SelectorCache.CachedSelector ?? (TermExtensions.SelectorCache.CachedSelector = new System.Func<TypeBinding, TypeSymbol>(TermExtensions.SelectorCache.Instance.SelectTerm)))) {
                if (attribute.GetFullNameValue() == name) {
                    return attribute;
                }
                DesignNode child = attribute as DesignNode;
                if (child != null) {
                    TypeSymbol found = FindInAttributes(child, name);
                    if (found != null) {
                        return found;
                    }
                }
            }
        }
        return null;
    }
    public static System.Collections.Generic.IEnumerable<TypeSymbol> Expand(this TypeSymbol term, bool includeSelf) {
        return new TermExtensions.ParentEnumerator(-2){Term = term, IncludeSelf = includeSelf};
    }
    public static System.Collections.Generic.IEnumerable<TypeSymbol> ExpandWith(this TypeSymbol term, bool includeSelf, bool recursive) {
        return new TermExtensions.AncestorEnumerator(-2){Term = term, IncludeSelf = includeSelf, Recursive = recursive};
    }
    public static bool HasMarkerName(this Container container) {
        return HasNamedChild(container, StringTable2.Get(1680950864));
    }
    public static bool HasNamedChild(this Container container, string name) {
        return FindNamedChild(container, name) != null;
    }
    /// <summary>
    /// Returns the first child whose node's Target has the given full name. A null node is skipped
    /// through ?., but a node of another type makes the direct cast throw InvalidCastException.
    /// </summary>
    public static ScopeBuilder FindNamedChild(this Container container, string name) {
        if (container.AnyChildren()) {
            foreach (ScopeBuilder child in container.Children()) {
                TypeSymbol target = ((SiblingNode)child.GetNode())?.Target;
                if (target != null && target.GetFullNameValue() == name) {
                    return child;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Only a target of type GenericInstanceName is replaced, by its GetOwnerNode. A new
    /// NamedReference keeps the name and options. Any other target returns the same instance.
    /// </summary>
    public static NamedReference Normalize(this NamedReference reference) {
        if (reference == null) {
            return null;
        }
        NamedReference result = reference;
        TypeSymbol target = result.Target;
        GenericInstanceName instance = target as GenericInstanceName;
        if (instance == null) {
            return result;
        }
        target = instance.GetOwnerNode();
        return new NamedReference(result.Name(), target, result.GetOptions());
    }
    /// <summary>
    /// First swaps a SymbolOwner for its Definition. A copy is made only when the target is then a
    /// GenericInstanceName. Otherwise the possibly unwrapped expression is returned without
    /// copying.
    /// </summary>
    public static Expression Simplify(this Expression expression) {
        if (expression == null) {
            return null;
        }
        Expression result = expression;
        SymbolOwner owner = result as SymbolOwner;
        if (owner != null) {
            result = owner.Definition();
        }
        bool changed = false;
        TypeSymbol target = result.Target;
        GenericInstanceName instance = target as GenericInstanceName;
        if (instance != null) {
            target = instance.GetOwnerNode();
            changed = true;
        }
        if (!changed) {
            return result;
        }
        return WithReplacedTarget(result, target);
    }
    /// <summary>
    /// Builds a new Expression whose attributes, constraints, parameters and return type point at
    /// the copy instead of the original expression.
    /// </summary>
    public static Expression WithReplacedTarget(this Expression expression, TypeSymbol target) {
        Expression copy = new Expression(expression.Name(), target, expression.GetConvention(), expression.GetModifiers(), expression.IsEnabled(), expression.ReturnValue());
        Rule rule;
        ValueSite parameter;
        if (expression.AnyAttributes()) {
            // Constraints are cloned in a second pass, after every attribute is cloned. Rebind
            // does nothing unless both owners have the same attribute count, so rebinding during
            // the first loop would see a partial list and leave targets pointing at the original.
            System.Collections.Generic.List<System.ValueTuple<ObjectReference, ObjectReference>> constrained = new System.Collections.Generic.List<System.ValueTuple<ObjectReference, ObjectReference>>();
            foreach (ObjectReference attribute in expression.Attributes()) {
                ObjectReference clone = attribute.CloneFor(copy, false);
                copy.Attributes().Add(clone);
                if (attribute.HasConstraints()) {
                    constrained.Add(new System.ValueTuple<ObjectReference, ObjectReference>(attribute, clone));
                }
            }
            {
                ObjectReference source, destination;
                foreach (System.ValueTuple<ObjectReference, ObjectReference> pair in constrained) {
                    source = pair.Item1;
                    destination = pair.Item2;
                    foreach (Rule constraint in source.Constraints()) {
                        rule = constraint.CloneFor(copy);
                        rule.SetTarget(Rebind(rule.GetTarget(), expression, copy));
                        destination.Constraints().Add(rule);
                    }
                }
            }
        }
        if (expression.HasParameters()) {
            foreach (ValueSite original in expression.Parameters()) {
                parameter = original.Clone();
                // Each cloned parameter's type is rebound, so references to the original
                // expression's attributes now point at the copy's attributes.
                parameter.SetValueType(Rebind(parameter.GetValueType(), expression, copy));
                copy.Parameters().Add(parameter);
            }
        }
        // The return value came from the original in the constructor, so its term is rebound here
        // as the last step.
        copy.ReturnValue().SetTerm(Rebind(copy.ReturnValue().GetTerm(), expression, copy));
        return copy;
    }
    /// <summary>
    /// Returns the term unchanged when any input is null, when both owners are the same object, or
    /// when their attribute lists are empty or differ in length. Otherwise it replaces references
    /// owned by the old owner through RebindReference, which reads the new owner from the context.
    /// </summary>
    private static TypeSymbol Rebind(this TypeSymbol term, ModelObject owner, ModelObject newOwner) {
        TermExtensions.RebindContext context = new TermExtensions.RebindContext();
        context.Target = newOwner;
        if (term == null || owner == null || context.Target == null || ReferenceEquals(owner, context.Target)) {
            return term;
        }
        if (!owner.AnyAttributes() || !context.Target.AnyAttributes() || owner.Attributes().Count != context.Target.Attributes().Count) {
            return term;
        }
        TryReplaceIn(ref term, owner, new System.Func<ObjectReference, ObjectReference>(context.RebindReference));
        return term;
    }
    /// <summary>
    /// The public form takes a caller-supplied replacement delegate. It does nothing when inputs
    /// are null or the owner has no attributes.
    /// </summary>
    public static TypeSymbol ReplaceMatching(this TypeSymbol term, ModelObject owner, System.Func<ObjectReference, ObjectReference> replace) {
        if (term == null || owner == null || !owner.AnyAttributes() || replace == null) {
            return term;
        }
        TryReplaceIn(ref term, owner, replace);
        return term;
    }
    /// <summary>
    /// Rewrites a term recursively. It returns true and replaces term through ref only when
    /// something below actually changed, so unchanged subtrees keep their identity.
    /// GenericInstanceName and MethodSignatureName are handled only inside the
    /// ForwardingTypeWrapper branch. Any other wrapper is cloned with a rewritten inner term.
    /// </summary>
    private static bool TryReplaceIn(ref TypeSymbol term, ModelObject owner, System.Func<ObjectReference, ObjectReference> replace) {
        MethodSignatureName signature;
        GenericInstanceName instance;
        bool changed;
        int i, j;
        ValueSite parameter;
        GenericInstanceName rebuiltInstance;
        ForwardingTypeWrapper wrapper = term as ForwardingTypeWrapper;
        TypeSymbol[] arguments;
        ValueSite[] parameters;
        ObjectReference reference;
        MethodSignatureName rebuiltSignature;
        ForwardingTypeWrapper rebuiltWrapper;
        ObjectReference replacement;
        if (wrapper != null) {
            changed = false;
            instance = term as GenericInstanceName;
            if (instance != null) {
                // Starts empty, so an instance with no arguments can never report a change.
                arguments = System.Array.Empty<TypeSymbol>();
                if (instance.HasArguments()) {
                    arguments = new TypeSymbol[instance.ArgumentCount()];
                    for (i = 0; i < instance.ArgumentCount(); i++) {
                        TypeSymbol argument = instance.Arguments()[i];
                        if (TryReplaceIn(ref argument, owner, replace)) {
                            changed = true;
                        }
                        arguments[i] = argument;
                    }
                }
                if (changed) {
                    rebuiltInstance = new GenericInstanceName(instance.GetInner());
                    // The flag is copied only when the original has it set and the new instance
                    // does not already have it.
                    if (instance.GetFlag() && !rebuiltInstance.GetFlag()) {
                        rebuiltInstance.SetFlag(instance.GetFlag());
                    }
                    foreach (TypeSymbol item in arguments) {
                        rebuiltInstance.Arguments().Add(item);
                    }
                    term = rebuiltInstance;
                    return true;
                }
                return false;
            }
            signature = term as MethodSignatureName;
            if (signature != null) {
                TypeSymbol returnType = signature.ReturnValue().GetTerm();
                changed = TryReplaceIn(ref returnType, owner, replace);
                parameters = System.Array.Empty<ValueSite>();
                if (signature.HasParameters()) {
                    parameters = new ValueSite[signature.ParameterCount()];
                    for (j = 0; j < signature.ParameterCount(); j++) {
                        parameter = signature.Parameters()[j];
                        TypeSymbol parameterType = parameter.GetValueType();
                        if (TryReplaceIn(ref parameterType, owner, replace)) {
                            // The parameter is cloned before SetValueType so that the original
                            // signature is not modified. Unchanged parameters are reused as they
                            // are in the rebuilt signature.
                            parameter = parameter.Clone();
                            parameter.SetValueType(parameterType);
                            changed = true;
                        }
                        parameters[j] = parameter;
                    }
                }
                // A change in only the return type also rebuilds the signature. An unchanged
                // signature falls through to return false.
                if (changed) {
                    rebuiltSignature = new MethodSignatureName(signature.GetModifiers(), signature.IsEnabled(), signature.GetConvention(), new Holder(returnType));
                    foreach (ValueSite item in parameters) {
                        rebuiltSignature.Parameters().Add(item);
                    }
                    term = rebuiltSignature;
                    return true;
                }
            } else {
                TypeSymbol inner = wrapper.GetInner();
                if (TryReplaceIn(ref inner, owner, replace)) {
                    rebuiltWrapper = wrapper.Clone();
                    rebuiltWrapper.SetInner(inner);
                    term = rebuiltWrapper;
                    return true;
                }
            }
        } else {
            reference = term as ObjectReference;
            // Only a reference whose Owner is this exact owner object is replaced. A null result
            // from the delegate leaves the reference in place and counts as no change.
            if (reference != null && ReferenceEquals(reference.Owner(), owner)) {
                replacement = replace.Invoke(reference);
                if (replacement != null) {
                    term = replacement;
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Applies the SymbolOwner substitution first, then the one from a generic-instance target.
    /// Both can apply to the same term.
    /// </summary>
    public static TypeSymbol ApplyRewrite(TypeSymbol term, Expression expression) {
        SymbolOwner owner = expression as SymbolOwner;
        if (owner != null) {
            term = RewriteWith(term, owner);
        }
        GenericInstanceName instance = expression.Target as GenericInstanceName;
        if (instance != null) {
            term = RewriteWith(term, instance);
        }
        return term;
    }
    public static TypeSymbol ApplyRewriteIfBlock(TypeSymbol term, TypeSymbol other) {
        GenericInstanceName instance = other as GenericInstanceName;
        if (instance != null) {
            term = RewriteWith(term, instance);
        }
        return term;
    }
    /// <summary>
    /// Replaces an owned ObjectReference with the rewriter argument at the reference's Index. For
    /// example, index 1 with arguments [A, B] gives B. Unlike TryReplaceIn, every generic instance
    /// is rebuilt and every wrapper is cloned, even when nothing inside changes.
    /// </summary>
    public static TypeSymbol RewriteWith(TypeSymbol term, Rewriter rewriter) {
        // A term that is the rewriter itself is returned without descending into its own
        // arguments.
        if (ReferenceEquals(term, rewriter)) {
            return term;
        }
        ObjectReference reference = term as ObjectReference;
        GenericInstanceName instance, rebuilt;
        if (reference != null) {
            SymbolOwner owner = rewriter as SymbolOwner;
            // A SymbolOwner matches by reference against its Definition. A GenericInstanceName
            // matches through OptionComparer against its GetOwnerNode.
            if (owner != null && ReferenceEquals(reference.Owner(), owner.Definition())) {
                return rewriter.Arguments()[reference.Index()];
            }
            GenericInstanceName generic = rewriter as GenericInstanceName;
            if (generic != null && Comparers.OptionComparer.Equals(reference.Owner() as TypeSymbol, generic.GetOwnerNode())) {
                return rewriter.Arguments()[reference.Index()];
            }
            // A reference owned by something else is kept as it is.
            return reference;
        }
        instance = term as GenericInstanceName;
        ForwardingTypeWrapper wrapper;
        if (instance != null) {
            rebuilt = new GenericInstanceName(instance.GetInner());
            if (instance.GetFlag() && !rebuilt.GetFlag()) {
                rebuilt.SetFlag(instance.GetFlag());
            }
            foreach (TypeSymbol argument in instance.Arguments()) {
                TypeSymbol rewritten = RewriteWith(argument, rewriter);
                rebuilt.Arguments().Add(rewritten);
            }
            return rebuilt;
        }
        {
            wrapper = term as ForwardingTypeWrapper;
            if (wrapper != null) {
                ForwardingTypeWrapper copy = wrapper.Clone();
                copy.SetInner(RewriteWith(copy.GetInner(), rewriter));
                return copy;
            }
            return term;
        }
    }
    /// <summary>
    /// Any ObjectReference is not ground. A DesignNode is ground only with no attributes. A generic
    /// instance is ground when every argument is, which is true when it has none. A wrapper follows
    /// its inner term, and any other term counts as ground.
    /// </summary>
    public static bool IsGround(this TypeSymbol term) {
        if (term is ObjectReference) {
            return false;
        }
        DesignNode node = term as DesignNode;
        if (node != null) {
            return !((TypeSymbol)node).AnyAttributes();
        }
        GenericInstanceName instance = term as GenericInstanceName;
        if (instance != null) {
            foreach (TypeSymbol argument in instance.Arguments()) {
                if (!IsGround(argument)) {
                    return false;
                }
            }
            return true;
        }
        {
            ForwardingTypeWrapper wrapper = term as ForwardingTypeWrapper;
            if (wrapper != null) {
                return IsGround(wrapper.GetInner());
            }
            return true;
        }
    }
    [System.Serializable]
    private sealed partial class SelectorCache {
        /// <summary>
        /// Assigned on first use by FindInAttributes and reused after that.
        /// </summary>
        public static System.Func<TypeBinding, TypeSymbol> CachedSelector;
        public static readonly TermExtensions.SelectorCache Instance = new TermExtensions.SelectorCache();
        public SelectorCache() {
        }
    }
    private static class NamePattern {
        /// <summary>
        /// Built once with the Compiled and CultureInvariant options, and shared by every
        /// IsIdentifierName call.
        /// </summary>
        public static readonly System.Text.RegularExpressions.Regex Pattern = new System.Text.RegularExpressions.Regex(StringTable2.Get(1681038194), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    }
    private sealed partial class RebindContext {
        /// <summary>
        /// The new owner that RebindReference maps references to.
        /// </summary>
        public ModelObject Target;
        public RebindContext() {
        }
    }
}
