/// <summary>
/// Element reporting ordinal -1 and kind Undefined, with its text taken from the string table.
/// </summary>
internal sealed class UndefinedValue : Element4
{
	public override int Ordinal
	{
		get
		{
			return -1;
		}
	}
	internal override ElementKind Kind
	{
		get
		{
			return ElementKind.Undefined;
		}
	}
	public override string ToString()
	{
		return StringTable4.Get(-661666266);
	}
}
