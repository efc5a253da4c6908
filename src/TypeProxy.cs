/*
 * Presents a type-reference metadata row as a reflection Type. The row is read once in the
 * constructor. Names, namespace, declaring type and assembly are derived from it on demand by
 * following its resolution scope, which points at an enclosing type reference, a module or an
 * assembly reference. Resolving to a real type is handed to the module's exported-type lookup.
 */
using System;
using System.Reflection;
using System.Text;

sealed class TypeProxy : DelegatingRuntimeType, ITypeReferenceSource, IWrappedType {
    ValueKey key;
    TypeReferenceRow row;
    string name = null;

    public TypeProxy(AttributedModule module, ValueKey key) : base(module) {
        this.key = key;
        this.row = VisitorExtensions.Accept(key, module.GetMetadataStore());
    }

    protected override Type ResolveSystemType() {
        return Source.ResolveExportedType(this);
    }

    public Module GetModule() {
        return Source;
    }

    public ValueKey GetKey() {
        return key;
    }

    public Token2 GetDescriptor() {
        return row.GetResolutionScope();
    }

    public string GetQualifiedName() {
        // An empty namespace gives just the name; otherwise the namespace, a table separator and
        // the name are joined.
        if (!row.GetNamespace().IsEmpty())
            return string.Concat(VisitorExtensions.AcceptName(row.GetNamespace(), Source.GetMetadataStore()), StringTable4.Get(-662455331), VisitorExtensions.AcceptName(row.GetName(), Source.GetMetadataStore()));
        return VisitorExtensions.AcceptName(row.GetName(), Source.GetMetadataStore());
    }

    public override string Namespace {
        get {
            // When a declaring type exists, its namespace is used instead of this row's own
            // namespace.
            return DeclaringType?.Namespace ?? VisitorExtensions.AcceptName(row.GetNamespace(), Source.GetMetadataStore());
        }
    }

    public override string Name {
        get {
            // The short name is derived from FullName once and cached; the field is never reset.
            if (name == null)
                name = ArrayTypeInfo.GetShortName(FullName, IsNested);
            return name;
        }
    }

    public override string FullName {
        get {
            AssemblyReader store = Source.GetMetadataStore();
            Blob2 ns = row.GetNamespace();
            string fullName = VisitorExtensions.AcceptName(row.GetName(), store);
            Token2 scope = row.GetResolutionScope();
            // Each enclosing type reference is prepended along with a table separator, and the
            // namespace of the outermost one is used; for C nested in B nested in A, the builder
            // holds C, then B sep C, then A sep B sep C, and A's namespace goes in front.
            if (scope.GetTable() == ErrorCode.TypeRef) {
                StringBuilder builder = StringBuilderPool.RentBuilder();
                builder.Append(fullName);
                while (scope.GetTable() == ErrorCode.TypeRef) {
                    TypeReferenceRow outer = VisitorExtensions.Accept((ValueKey)scope, store);
                    ns = outer.GetNamespace();
                    scope = outer.GetResolutionScope();
                    builder.Insert(0, StringTable4.Get(-662217351));
                    builder.Insert(0, VisitorExtensions.AcceptName(outer.GetName(), store));
                }
                fullName = builder.ToString();
                StringBuilderPool.ReturnBuilder(ref builder);
            }
            string namespaceName = SessionExtensions.FormatName(ns, store);
            if (!string.IsNullOrEmpty(namespaceName))
                return namespaceName + StringTable4.Get(-662455331) + fullName;
            return fullName;
        }
    }

    AssemblyName ResolveAssemblyName() {
        Token2 scope = GetDescriptor();
        // Module and ModuleRef scopes belong to this module's assembly, a TypeRef scope defers
        // recursively to the enclosing reference, and an AssemblyRef is resolved by the module;
        // any other table throws.
        switch (scope.GetTable()) {
        case ErrorCode.Module:
        case ErrorCode.ModuleRef:
            return Source.Assembly.GetName();
        case ErrorCode.TypeRef:
            var declaringType = new TypeProxy(Source, (ValueKey)scope);
            return declaringType.ResolveAssemblyName();
        case ErrorCode.AssemblyRef:
            return Source.ResolveAssemblyReference((IMetadataHandle)scope);
        default:
            throw new InvalidOperationException(ErrorMessages.InvalidOperation());
        }
    }

    public override System.Reflection.Assembly Assembly {
        get {
            var name = ResolveAssemblyName();
            // Each access wraps the resolved name and the assembly resolver in a new
            // DeferredAssemblyReference.
            return new DeferredAssemblyReference(name, GetAssemblyResolver());
        }
    }

    public override string AssemblyQualifiedName {
        get {
            return System.Reflection.Assembly.CreateQualifiedName(ResolveAssemblyName().ToString(), FullName);
        }
    }

    protected override bool IsByRefImpl() { return false; }
    protected override bool IsArrayImpl() { return false; }

    public override bool IsGenericParameter {
        get { return false; }
    }

    protected override bool IsPointerImpl() { return false; }

    public override Type DeclaringType {
        get {
            Token2 scope = GetDescriptor();
            // Only a TypeRef scope makes this reference nested; its outer type is resolved through
            // the module's member resolver.
            if (scope.GetTable() == ErrorCode.TypeRef)
                return Source.GetMemberResolver().Resolve(Source, (ValueKey)scope);
            return null;
        }
    }
}
