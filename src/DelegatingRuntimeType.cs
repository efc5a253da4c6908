/*
 * An abstract reflection type that stands in for another `Type`, obtained lazily from the
 * subclass-supplied `ResolveSystemType` and cached. Nearly every property and query is forwarded
 * to that resolved type, so identity, names, flags and member lookups all mirror it. There are two
 * exceptions. `MakeGenericType` wraps this proxy itself rather than the resolved type. The
 * member-enumeration overrides require the resolved type to be a `RuntimeTypeProxy` and hand it
 * the locator. The module passed at construction is exposed as `SourceModule`, and its host as
 * `AssemblyResolver`.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

internal abstract class DelegatingRuntimeType : RuntimeTypeProxy, IWrappedType
{
	/// <summary>
	/// Carrier module given to the constructor; it is reported as `SourceModule`, and
	/// `AssemblyResolver` reads its `GetHost()` on every access.
	/// </summary>
	protected readonly AttributedModule Source;

	/// <summary>
	/// Stays null until the first `GetSystemType` call that gets a non-null result from
	/// `ResolveSystemType`.
	/// </summary>
	private Type cachedSystemType;

	/// <summary>
	/// Subclasses produce the type this proxy forwards to. It is normally called once. If it
	/// returns null, nothing is cached, so every later `GetSystemType` call runs it again, and the
	/// forwarding members then fail on the null reference.
	/// </summary>
	protected abstract Type ResolveSystemType();

	protected DelegatingRuntimeType(AttributedModule carrier)
	{
		Source = carrier;
	}

	internal override AttributedModule SourceModule
	{
		get
		{
			return Source;
		}
	}

	public IAssemblyResolver2 AssemblyResolver
	{
		get
		{
			return Source.GetHost();
		}
	}

	/// <summary>
	/// All forwarding members go through here, so the first member touched triggers resolution.
	/// Overriding subclasses bypass the cache unless they call the base.
	/// </summary>
	public virtual Type GetSystemType()
	{
		if (cachedSystemType == null)
		{
			cachedSystemType = ResolveSystemType();
		}
		return cachedSystemType;
	}

	public override string ToString()
	{
		return GetSystemType().ToString();
	}

	public override string FullName
	{
		get
		{
			return GetSystemType().FullName;
		}
	}

	public override string Namespace
	{
		get
		{
			return GetSystemType().Namespace;
		}
	}

	public override string Name
	{
		get
		{
			return GetSystemType().Name;
		}
	}

	public override string AssemblyQualifiedName
	{
		get
		{
			return GetSystemType().AssemblyQualifiedName;
		}
	}

	/// <summary>
	/// The hash comes from the resolved type so that it agrees with `Equals(Type)`, which also
	/// compares against the resolved type.
	/// </summary>
	public override int GetHashCode()
	{
		return GetSystemType().GetHashCode();
	}

	/// <summary>
	/// Anything that is not a `Type`, including null, is unequal. Every `Type` goes on to the typed
	/// overload.
	/// </summary>
	public override bool Equals(object o)
	{
		Type type = o as Type;
		if (type == null)
		{
			return false;
		}
		return Equals(type);
	}

	/// <summary>
	/// A reference match with this proxy short-circuits to true. Otherwise equality is decided by
	/// the resolved type, so a proxy compares equal to the very type it resolved to.
	/// </summary>
	public override bool Equals(Type o)
	{
		if (o == null)
		{
			return false;
		}
		if ((object)o == this)
		{
			return true;
		}
		return GetSystemType().Equals(o);
	}

	public override int GetArrayRank()
	{
		return GetSystemType().GetArrayRank();
	}

	/// <summary>
	/// Not forwarded: the result is a `ConstructedGenericType` built over this proxy. Resolution is
	/// therefore deferred, and the wrapper, not the resolved type, stays the generic definition.
	/// </summary>
	public override Type MakeGenericType(params Type[] typeArguments)
	{
		return new ConstructedGenericType(this, typeArguments);
	}

	public override Module Module
	{
		get
		{
			return GetSystemType().Module;
		}
	}

	/// <summary>
	/// If the resolved type is itself a proxy, its internal `ResolveBaseType` is used instead of
	/// the public `BaseType`, so chains of proxies resolve the base type through the same path.
	/// </summary>
	protected internal override Type ResolveBaseType()
	{
		if (GetSystemType() is RuntimeTypeProxy proxy)
		{
			return proxy.ResolveBaseType();
		}
		return GetSystemType().BaseType;
	}

	protected override bool IsArrayImpl()
	{
		return GetSystemType().IsArray;
	}

	protected override bool IsByRefImpl()
	{
		return GetSystemType().IsByRef;
	}

	protected override bool IsPointerImpl()
	{
		return GetSystemType().IsPointer;
	}

	public override bool IsEnum
	{
		get
		{
			return GetSystemType().IsEnum;
		}
	}

	protected override bool IsValueTypeImpl()
	{
		return GetSystemType().IsValueType;
	}

	protected override bool IsPrimitiveImpl()
	{
		return GetSystemType().IsPrimitive;
	}

	public override Type GetElementType()
	{
		return GetSystemType().GetElementType();
	}

	public override int MetadataToken
	{
		get
		{
			return GetSystemType().MetadataToken;
		}
	}

	public override Type[] GetGenericArguments()
	{
		return GetSystemType().GetGenericArguments();
	}

	public override Type GetGenericTypeDefinition()
	{
		return GetSystemType().GetGenericTypeDefinition();
	}

	public override bool IsConstructedGenericType
	{
		get
		{
			return GetSystemType().IsConstructedGenericType;
		}
	}

	public override bool ContainsGenericParameters
	{
		get
		{
			return GetSystemType().ContainsGenericParameters;
		}
	}

	public override bool IsAssignableFrom(Type c)
	{
		return GetSystemType().IsAssignableFrom(c);
	}

	protected override bool IsContextfulImpl()
	{
		return GetSystemType().IsContextful;
	}

	protected override bool IsMarshalByRefImpl()
	{
		return GetSystemType().IsMarshalByRef;
	}

	public override bool IsSubclassOf(Type c)
	{
		return GetSystemType().IsSubclassOf(c);
	}

	public override Type UnderlyingSystemType
	{
		get
		{
			return GetSystemType().UnderlyingSystemType;
		}
	}

	protected override TypeAttributes GetAttributeFlagsImpl()
	{
		return GetSystemType().Attributes;
	}

	/// <summary>
	/// With no signature, binder or calling-convention constraint, the name-and-flags overload is
	/// used. Any other combination goes to the full overload with all arguments passed through
	/// unchanged.
	/// </summary>
	protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
	{
		if (types == null && modifiers == null && binder == null && callConvention == CallingConventions.Any)
		{
			return GetSystemType().GetMethod(name, bindingAttr);
		}
		return GetSystemType().GetMethod(name, bindingAttr, binder, callConvention, types, modifiers);
	}

	/// <summary>
	/// Three routes are taken in order. First, a return type with no parameter types or modifiers
	/// looks up by name and return type only. Second, with neither parameter types nor modifiers,
	/// the lookup is by name and binding flags. Third, anything else uses the full overload.
	/// </summary>
	protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
	{
		if (types == null && modifiers == null && returnType != null)
		{
			return GetSystemType().GetProperty(name, returnType);
		}
		if (types == null && modifiers == null)
		{
			return GetSystemType().GetProperty(name, bindingAttr);
		}
		return GetSystemType().GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
	}

	public override MemberInfo[] GetMember(string name, MemberTypes type, BindingFlags bindingAttr)
	{
		return GetSystemType().GetMember(name, type, bindingAttr);
	}

	public override MemberInfo[] GetMembers(BindingFlags bindingAttr)
	{
		return GetSystemType().GetMembers(bindingAttr);
	}

	public override bool IsInstanceOfType(object o)
	{
		return GetSystemType().IsInstanceOfType(o);
	}

	/// <summary>
	/// Source types are collected from the resolved type, not from this wrapper.
	/// </summary>
	internal override IEnumerable<Type> EnumerateSourceTypes()
	{
		return RuntimeTypeProxy.CollectSourceTypes(GetSystemType());
	}

	public override Type GetInterface(string name, bool ignoreCase)
	{
		return GetSystemType().GetInterface(name, ignoreCase);
	}

	public override bool IsGenericParameter
	{
		get
		{
			return GetSystemType().IsGenericParameter;
		}
	}

	public override bool IsGenericType
	{
		get
		{
			return GetSystemType().IsGenericType;
		}
	}

	public override bool IsGenericTypeDefinition
	{
		get
		{
			return GetSystemType().IsGenericTypeDefinition;
		}
	}

	public override Guid GUID
	{
		get
		{
			return GetSystemType().GUID;
		}
	}

	/// <summary>
	/// Derived from the three forwarded checks rather than from the resolved type's own flag. An
	/// array type, for example, returns true without consulting `IsByRef` or `IsPointer`.
	/// </summary>
	protected override bool HasElementTypeImpl()
	{
		if (!IsArray && !IsByRef)
		{
			return IsPointer;
		}
		return true;
	}

	public override object InvokeMember(string name, BindingFlags bindingAttr, Binder binder, object target, object[] providedArgs, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParams)
	{
		return GetSystemType().InvokeMember(name, bindingAttr, binder, target, providedArgs, modifiers, culture, namedParams);
	}

	protected override bool IsCOMObjectImpl()
	{
		return GetSystemType().IsCOMObject;
	}

	public override MemberInfo[] GetDefaultMembers()
	{
		return GetSystemType().GetDefaultMembers();
	}

	public override IList<CustomAttributeData> GetCustomAttributesData()
	{
		return GetSystemType().GetCustomAttributesData();
	}

	public override StructLayoutAttribute StructLayoutAttribute
	{
		get
		{
			return GetSystemType().StructLayoutAttribute;
		}
	}

	public override GenericParameterAttributes GenericParameterAttributes
	{
		get
		{
			return GetSystemType().GenericParameterAttributes;
		}
	}

	public override MethodBase DeclaringMethod
	{
		get
		{
			return GetSystemType().DeclaringMethod;
		}
	}

	public override int GenericParameterPosition
	{
		get
		{
			return GetSystemType().GenericParameterPosition;
		}
	}

	public override Type[] GetGenericParameterConstraints()
	{
		return GetSystemType().GetGenericParameterConstraints();
	}

	public override InterfaceMapping GetInterfaceMap(Type t)
	{
		return GetSystemType().GetInterfaceMap(t);
	}

	public override Type[] FindInterfaces(TypeFilter filter, object filterCriteria)
	{
		return GetSystemType().FindInterfaces(filter, filterCriteria);
	}

	public override MemberInfo[] GetMember(string name, BindingFlags bindingAttr)
	{
		return GetSystemType().GetMember(name, bindingAttr);
	}

	public override bool IsSerializable
	{
		get
		{
			return GetSystemType().IsSerializable;
		}
	}

	public override MemberInfo[] FindMembers(MemberTypes memberType, BindingFlags bindingAttr, MemberFilter filter, object filterCriteria)
	{
		return GetSystemType().FindMembers(memberType, bindingAttr, filter, filterCriteria);
	}

	public override MemberTypes MemberType
	{
		get
		{
			return GetSystemType().MemberType;
		}
	}

	public override Type DeclaringType
	{
		get
		{
			return GetSystemType().DeclaringType;
		}
	}

	public override Assembly Assembly
	{
		get
		{
			return GetSystemType().Assembly;
		}
	}

	public override Type ReflectedType
	{
		get
		{
			return GetSystemType().ReflectedType;
		}
	}

	/// <summary>
	/// Uses the static `Type.GetTypeCode` on the resolved type, so enums report their underlying
	/// type's code as that API defines.
	/// </summary>
	protected override TypeCode GetTypeCodeImpl()
	{
		return Type.GetTypeCode(GetSystemType());
	}

	/// <summary>
	/// Member enumeration casts the resolved type to `RuntimeTypeProxy` and passes the locator on.
	/// If the resolved type is a plain runtime type, the cast throws `InvalidCastException`; the
	/// same holds for the methods below.
	/// </summary>
	internal override IEnumerable<ConstructorInfo> EnumerateConstructors(MemberLocator locator)
	{
		return ((RuntimeTypeProxy)GetSystemType()).EnumerateConstructors(locator);
	}

	/// <summary>
	/// The `reflectedType` argument is passed through unchanged, so the caller decides which type
	/// the returned members report as reflected.
	/// </summary>
	internal override IEnumerable<MethodInfo> EnumerateMethods(MemberLocator locator, Type reflectedType)
	{
		return ((RuntimeTypeProxy)GetSystemType()).EnumerateMethods(locator, reflectedType);
	}

	internal override IEnumerable<EventInfo> EnumerateEvents(MemberLocator locator, Type reflectedType)
	{
		return ((RuntimeTypeProxy)GetSystemType()).EnumerateEvents(locator, reflectedType);
	}

	internal override IEnumerable<FieldInfo> EnumerateFields(MemberLocator locator, Type reflectedType)
	{
		return ((RuntimeTypeProxy)GetSystemType()).EnumerateFields(locator, reflectedType);
	}

	internal override IEnumerable<PropertyInfo> EnumerateProperties(MemberLocator locator, Type reflectedType)
	{
		return ((RuntimeTypeProxy)GetSystemType()).EnumerateProperties(locator, reflectedType);
	}

	/// <summary>
	/// Nested types come from the resolved proxy as proxies, like the other enumeration methods.
	/// </summary>
	internal override IEnumerable<RuntimeTypeProxy> EnumerateNestedTypes(MemberLocator locator)
	{
		return ((RuntimeTypeProxy)GetSystemType()).EnumerateNestedTypes(locator);
	}
}
