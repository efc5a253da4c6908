/// <summary>
/// A binary markup record that packs flags into one of its fields (<see cref="BitPackedRecord"/>);
/// nothing reads a record through it.
/// </summary>
internal interface IFlagRecord
{
}
