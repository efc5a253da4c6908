/*
 * Named resource set with ordered (name, cik) entries, registration, adding, combining of two lazy
 * strings and string transformation.
 */
using System;
using System.Collections.Generic;

internal interface IResourceSet
{
	string GetName();

	void Register(RecordHeader4 header);

	IReadOnlyList<(string, cik)> Entries
	{
		get;
	}

	void Add(string name, cik value);

	IChangeNotifier Combine(Lazy<string> first, Lazy<string> second);

	string Transform(string value);
}
