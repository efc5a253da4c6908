/*
 * Decides, for each member kind, whether an element and its reflection counterpart can be handled,
 * and maps a ScopedItem to a Type two ways.
 */
using System.Reflection;

internal interface IMemberFilter2
{
	bool CanHandleEvent(IEventSignature signature, EventInfo eventInfo);

	bool CanHandleField(Descriptor descriptor, FieldInfo field);

	bool CanHandleMethod(AttributeProvider provider, MethodBase method);

	bool CanHandleProperty(SymbolNode2 node, PropertyInfo property);

	bool CanHandleType(ScopedItem item, System.Type type);

	System.Type GetTypeFor(ScopedItem item);

	System.Type GetTypeForAlt(ScopedItem item);
}
