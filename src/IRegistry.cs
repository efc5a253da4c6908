/// <summary>
/// Reports whether it is open, sets named string values and opens writers.
/// </summary>
internal interface IRegistry
{
	bool IsOpen();

	void SetValue(string name, string value);

	ILogWriter2 OpenWriter(SymbolNode3 node, fhh options);
}
