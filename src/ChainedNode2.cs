/*
 * Models a member with optional getter and setter accessor nodes, modifier bit flags, an optional
 * constant value and an attribute list that is created on first use. The getter's parameters take
 * priority when reporting parameters, then the setter's, and the node's own binding is used only
 * when neither accessor exists. CreateGetter and CreateSetter build accessor nodes and attach
 * them. CopyWithSubstitution builds a copy whose symbol is resolved through a host. When the
 * host's scope is a scene, it rebinds the accessors by label and parameters, and it always clones
 * the attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed partial class ChainedNode2 :
    SymbolNode2,
    IBindableList,
    IBindable,
    IContainer3,
    IEmittable,
    IAnnotated,
    IItemList,
    ExportDescriptor,
    ISink2,
    MirrorProperty,
    IMemberSource,
    ExpressionNode,
    IDocumentItem,
    IAttributeSource
{
    MemberModifiers modifierFlags;
    SymbolNode3 getMethod;
    SymbolNode3 setMethod;
    /// <summary>
    /// Kept apart from constantValue so that a null constant can still be told apart from no
    /// constant at all.
    /// </summary>
    bool hasConstantValue;
    object constantValue;
    /// <summary>
    /// Stays null until Attributes is first read. HasAttributes and IAttributeSource check it
    /// without allocating a list.
    /// </summary>
    AttributeList attributes;

    public ChainedNode2(string name, ScopedItem symbol, MemberModifiers modifiers)
        : base(name, symbol)
    {
        modifierFlags = modifiers;
    }

    public MemberModifiers Modifiers
    {
        get => modifierFlags;
        set => modifierFlags = value;
    }

    public bool HasAttributes
    {
        get
        {
            var list = attributes;
            if (list == null)
                return false;
            return list.Count > 0;
        }
    }

    public AttributeList Attributes
    {
        get
        {
            if (attributes == null)
                attributes = new AttributeList(this);
            return attributes;
        }
    }

    public override bool HasParameters
    {
        get
        {
            if (getMethod != null)
                return ((AttributeProvider)getMethod).HasParameters;
            if (setMethod != null)
                return ((AttributeProvider)setMethod).HasParameters;

            // Only reached when neither accessor is set.
            var parameters = binding;
            if (parameters == null)
                return false;
            return parameters.Count > 0;
        }
    }

    public override Binding3 Parameters
    {
        get
        {
            // The getter's list is cloned, so callers can change the result without changing the
            // getter's own parameters.
            if (Getter() != null)
                return CloneParameters(((AttributeProvider)Getter()).Parameters);

            if (Setter() != null)
            {
                // Setter parameters [a, b] are cloned and the last entry is removed, which gives
                // [a].
                var parameters = CloneParameters(((AttributeProvider)Setter()).Parameters);
                // The guard keeps an empty setter list empty instead of removing at index -1.
                if (parameters.Count > 0)
                    parameters.RemoveAt(parameters.Count - 1);
                return parameters;
            }

            // Unlike the accessor cases, this binding is created once and then returned directly,
            // so changes made to it persist.
            if (binding == null)
                binding = new Binding3(this);
            return binding;
        }
    }

    public SymbolNode3 Getter() => getMethod;

    public void SetGetter(SymbolNode3 value)
    {
        getMethod = value;
    }

    public SymbolNode3 Setter() => setMethod;

    public void SetSetter(SymbolNode3 value)
    {
        setMethod = value;
    }

    /// <summary>
    /// Builds a new Binding3 with the same owner as the source and adds the source's entries in
    /// their original order.
    /// </summary>
    static Binding3 CloneParameters(Binding3 source)
    {
        var result = new Binding3(source.Owner());
        foreach (SymbolEntry item in source)
            result.Add(item);
        return result;
    }

    public bool HasConstantValue => hasConstantValue;

    public object ConstantValue => constantValue;

    public void SetValue(object value)
    {
        // The constant is marked as set even when the value is null.
        hasConstantValue = true;
        constantValue = value;
    }

    /// <summary>
    /// Each pair of flag methods sets or clears one MemberModifiers bit and leaves the other bits
    /// unchanged.
    /// </summary>
    public bool HasFlag2048() => (modifierFlags & MemberModifiers.Special) != 0;

    public void SetFlag2048(bool value)
    {
        if (value)
        {
            modifierFlags |= MemberModifiers.Special;
            return;
        }
        modifierFlags &= ~MemberModifiers.Special;
    }

    public bool HasFlag4096() => (modifierFlags & MemberModifiers.Hidden) != 0;

    public void SetFlag4096(bool value)
    {
        if (value)
        {
            modifierFlags |= MemberModifiers.Hidden;
            return;
        }
        modifierFlags &= ~MemberModifiers.Hidden;
    }

    public bool IsAutoProperty() => (modifierFlags & MemberModifiers.AutoProperty) != 0;

    public void SetAutoProperty(bool value)
    {
        if (value)
        {
            modifierFlags |= MemberModifiers.AutoProperty;
            return;
        }
        modifierFlags &= ~MemberModifiers.AutoProperty;
    }

    /// <summary>
    /// The container is stored in the inherited ExtraInfo field, and SetBaseReference writes it
    /// there.
    /// </summary>
    public SceneNode Container => (SceneNode)(object)ExtraInfo;

    public void SetBaseReference(SceneNode value)
    {
        ExtraInfo = (ScopedItem)value;
    }

    public override ChainedNode2 CreateExpression() => this;

    public static SymbolNode3 CreateGetter(ChainedNode2 property)
    {
        // The accessor name is a string-table prefix joined to this member's label. The accessor's
        // type comes from the member's symbol, and it replaces any existing getter.
        var accessor = new SymbolNode3(StringTable4.Get(-662414038) + property.LabelCore, default(Format), property.GetSymbol());
        property.SetGetter(accessor);
        return accessor;
    }

    public static SymbolNode3 CreateSetter(ChainedNode2 property)
    {
        var accessor = new SymbolNode3(StringTable4.Get(-662118905) + property.LabelCore, default(Format), property.GetSymbol());
        property.SetSetter(accessor);
        return accessor;
    }

    /// <summary>
    /// Copies this member with a no-op rewriter, using its current Container as the context.
    /// </summary>
    public ChainedNode2 Reinstantiate() =>
        CopyWithSubstitution(this, new ConverterHost((IConverter)NoOpRewriter.Instance, (IElement)Container));

    internal static ChainedNode2 CopyWithSubstitution(ChainedNode2 source, ConverterHost host)
    {
        var copy = new ChainedNode2(source.LabelCore, host.Resolve(source.GetSymbol()), source.Modifiers);

        if (source.HasConstantValue)
            copy.SetValue(source.ConstantValue);

        // Accessors are rebound only when the host's scope is a SceneNode. In any other case the
        // copy has no getter or setter.
        if ((object)host.Context.GetScope() is SceneNode scene)
        {
            if (source.Setter() != null)
                copy.SetSetter(scene.GetEvents().Find(source.Setter().LabelCore, ((AttributeProvider)source.Setter()).Parameters));

            if (source.Getter() != null)
                copy.SetGetter(scene.GetEvents().Find(source.Getter().LabelCore, ((AttributeProvider)source.Getter()).Parameters));
        }

        // Reading source.Attributes creates an empty list on the source if it had none.
        foreach (ItemContainer item in source.Attributes)
            copy.Attributes.Add(ItemContainer.CloneWith(item, host));

        return copy;
    }

    /// <summary>
    /// Produces "symbol base(p1,p2)". For example, symbol "int", base text "Item" and one parameter
    /// whose owner prints "int" give "int Item(int)".
    /// </summary>
    protected override string FormatCore(string classPrefix)
    {
        var sb = new StringBuilder();

        sb.Append(GetSymbol().ToString());
        sb.Append(' ');
        sb.Append(base.FormatCore(classPrefix));
        sb.Append('(');
        if (HasParameters)
        {
            var parameters = Parameters;
            for (int i = 0; i < parameters.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');

                sb.Append(parameters[i].GetOwner().ToString());
            }
        }
        sb.Append(')');
        return sb.ToString();
    }

    public override void Visit(IVisitor2 visitor)
    {
        visitor.Visit(this);
        // Reading Attributes here creates the list if it does not exist yet.
        Attributes.Visit(visitor);
    }

    public SymbolNode3[] Accessors
    {
        get
        {
            // Returns zero, one or two accessors, with the getter always listed before the setter.
            var accessors = new List<SymbolNode3>(2);
            if (getMethod != null)
                accessors.Add(getMethod);
            if (setMethod != null)
                accessors.Add(setMethod);
            return accessors.ToArray();
        }
    }

    public MirrorProperty AsMember() => this;

    string IDocumentItem.Text => ((NamedElement)this).ReadLabel();

    Element5 ExpressionNode.Container => Container;

    Element5 MirrorProperty.PropertyType => GetSymbol();

    Candidate MirrorProperty.GetMethod
    {
        get
        {
            var getter = Getter();
            // Gives the accessor's definition, or null when that accessor is not set.
            IVisitable definition = getter != null ? getter.GetDefinition() : null;
            return (Candidate)(object)definition;
        }
    }

    Candidate MirrorProperty.SetMethod
    {
        get
        {
            var setter = Setter();
            IVisitable definition = setter != null ? setter.GetDefinition() : null;
            return (Candidate)(object)definition;
        }
    }

    bool ExpressionNode.HasFlag16
    {
        get
        {
            var getter = Getter();
            // Uses the getter's answer when a getter exists and falls back to the setter's only if
            // it does not.
            if (getter != null)
                return getter.HasFlag16();

            var setter = Setter();
            if (setter != null)
                return setter.HasFlag16();

            return false;
        }
    }

    NodeFlags2 ExpressionNode.Flags
    {
        get
        {
            var getter = Getter();
            NodeFlags2 accessorFlags;
            // Flags come from the getter's definition, else from the setter's, and start from the
            // default value when neither accessor exists.
            if (getter == null)
            {
                var setter = Setter();
                if (setter == null)
                    accessorFlags = default(NodeFlags2);
                else
                    accessorFlags = ((ExpressionNode)setter.GetDefinition()).Flags;
            }
            else
            {
                accessorFlags = ((ExpressionNode)getter.GetDefinition()).Flags;
            }

            var flags = accessorFlags;
            // Only the accessor bits are kept. Special is then added when the member's own Special
            // modifier is set.
            flags &= NodeFlags2.AccessorMask;
            if (HasFlag2048())
                flags |= NodeFlags2.Special;
            return flags;
        }
    }

    IReadOnlyList<AttributeDescriptor> IAttributeSource.AttributeDescriptors
    {
        get
        {
            // An empty array is returned so that no attribute list is allocated just to report
            // that there are none.
            if (!HasAttributes)
                return Array.Empty<AttributeDescriptor>();
            return Attributes;
        }
    }
}
