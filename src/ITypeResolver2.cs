/*
 * Tries to resolve an Element5 in a context, or to list its Types.
 */
using System.Collections.Generic;

internal interface ITypeResolver2
{
	bool TryResolveEnv(Element5 element, ep context);

	bool TryGetTypes(Element5 element, out IEnumerable<System.Type> types);
}
