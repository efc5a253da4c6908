/// <summary>
/// IVisitTarget node that carries one public, mutable Address field.
/// </summary>
internal sealed class AddressedNode : IVisitTarget
{
  public Address address;

  internal AddressedNode()
  {
  }
}
