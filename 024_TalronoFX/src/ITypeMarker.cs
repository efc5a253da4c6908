/// <summary>
/// Marks a type object that stands in for a runtime type (<see cref="RuntimeTypeProxy"/>).
/// </summary>
internal interface ITypeMarker
{
}
