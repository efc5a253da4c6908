using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

internal interface IDependencyHost
{
	/// <summary>
	/// ResolveReference gives a SceneNode by name, while CreateReference gives a SymbolNode3 and
	/// also takes a scope and a dst kind.
	/// </summary>
	SceneNode ResolveReference(ServiceContext2 context, string name);

	SymbolNode3 CreateReference(ServiceContext2 context, string name, string scope, dst kind);

	ILicense GetTypeByName(string name);

	AttributeInfo GetAttributeInfo(string typeName, string memberName);

	string GetNameOf(NamedElement element);

	void SetFlag(bool value);

	AssemblyIdentity5 LookupMember(string typeName, string memberName);

	ILicense ParseTypeName(string name);

	/// <summary>
	/// Paired with MapTypeName, which goes the other way, from a Type back to an ILicense.
	/// </summary>
	Type GetRuntimeType(ILicense type);

	FieldInfo GetFieldInfo(FieldTarget field);

	MethodBase GetMethodInfo(AttributeInfo method);

	PropertyInfo GetPropertyInfo(PropertyTarget property);

	EventInfo GetEventInfo(FieldMember member);

	MemberInfo GetMemberInfo(ICommandHost member);

	bool IsEnabled();

	bool IsActive();

	bool HasChanges();

	PropertyInfo FindProperty(Type type, string name, BindingFlags bindingFlags);

	bool HasProperty(Type type, string name);

	ILicense MapTypeName(Type type);

	ILicense MapTypeRef(ScopedItem item);

	/// <summary>
	/// Each Build method turns a source element into a member object owned by the given ILicense.
	/// </summary>
	FieldTarget BuildField(Descriptor descriptor, ILicense owner);

	AttributeInfo BuildMethod(AttributeProvider provider, ILicense owner);

	AttributeInfo BuildMethodFromBase(MethodBase method, ILicense owner);

	AttributeInfo BuildMethodAlt(AttributeProvider provider, ILicense owner);

	FieldTarget BuildFieldFromSlot(MarkupElement element, ILicense owner);

	FieldMember BuildEvent(ChainedNodeSource source, ILicense owner);

	PropertyTarget BuildProperty(ChainedNode2 node, ILicense owner);

	MethodBase FindMethod(Type type, string name, agt signature, bool exact);

	ILicense ResolveTypeRef(ScopedItem item);

	SceneNode ResolveTypeDef(ServiceContext2 context, ILicense type);

	SceneNode ResolveTypeDefAlt(ServiceContext2 context, ILicense type);

	/// <summary>
	/// The method and field reference builders need an owner SceneNode, such as one returned by
	/// ResolveTypeDef.
	/// </summary>
	SymbolNode3 CreateMethodRef(ServiceContext2 context, AttributeInfo method, SceneNode owner);

	SymbolNode3 CreateMethodRefAlt(ServiceContext2 context, AttributeInfo method, SceneNode owner);

	MarkupElement CreateFieldRef(ServiceContext2 context, FieldTarget field, SceneNode owner);

	IAssemblyMetadata GetAssemblyInfo();

	IEnumerable<ILicense> GetAllTypes();

	IEnumerable<ObfuscationAttribute> GetObfuscationsFor(IAttributeSource source);

	IEnumerable<ObfuscationAttribute> GetObfuscationsList(IEnumerable<AttributeDescriptor> attributes);

	IEnumerable<ObfuscationAttribute> GetObfuscationsOf(ExportDescriptor descriptor);

	Type GetUnderlyingType(Type type);

	MethodInfo GetBaseMethod(MethodInfo method);

	void SetOptionalFlag(bool? value);

	/// <summary>
	/// Both name methods take the name by ref, so a call may replace the caller's string.
	/// </summary>
	bool TryTrimName(ref string name);

	bool TryParseName(ref string name, out ILicense type);

	void ApplyObfuscation(ObfuscationAttribute attribute);

	void ApplyObfuscationAlt(ObfuscationAttribute attribute);

	/// <summary>
	/// NotNullWhen(true) tells the compiler that item is non-null whenever this returns true.
	/// </summary>
	bool IsNullableRef([NotNullWhen(true)] ScopedItem item, bool strict);

	bool IsInitialized();

	IEnumerable<AssemblyInfo> FilterItems(AssemblyDescriptor assembly, Func<AssemblyInfo, bool> predicate, bool recursive);

	IEnumerable<MethodInfo> GetOverloads(MethodBase method, bool inherit);
}
