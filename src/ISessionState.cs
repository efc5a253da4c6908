/*
 * Tracks completion and is reset or initialized against a ServiceContext2.
 */
using System.Collections.Generic;

internal interface ISessionState
{
	bool IsComplete();

	void Reset(ServiceContext2 context);

	void Initialize(ServiceContext2 context, IEnumerable<SymbolNode3> nodes, ISet<string> names);
}
