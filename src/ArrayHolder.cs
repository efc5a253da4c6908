/// <summary>
/// Plain holder of a BindingHolder array alongside a public count field.
/// </summary>
internal sealed class ArrayHolder
{
  public int count;
  public BindingHolder[] bindings;
}
