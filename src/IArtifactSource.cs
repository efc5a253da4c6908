/*
 * Supplies a sequence of IPartRule items each time it is asked.
 */
using System.Collections.Generic;

internal interface IArtifactSource
{
	IEnumerable<IPartRule> GetItems();
}
