/*
 * Wraps a TypeSymbol and builds a name from the base name, followed by angle brackets that list
 * each argument's resolved name, separated by commas. A nullable flag is copied from the owner at
 * construction and can be overwritten later; a null flag reads as false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class GenericInstanceName : ForwardingTypeWrapper, Rewriter, IConfigurable
{
  private ItemCollection arguments;

  public GenericInstanceName(TypeSymbol owner)
    : base(owner)
  {
    this.flagOverride = new bool?(owner.GetDisplayName());
    this.context = (ConstantType) 21;
  }

  [SpecialName]
  protected internal override bool GetDisplayName()
  {
    return this.flagOverride.GetValueOrDefault();
  }

  [SpecialName]
  protected internal override void IsVisible(bool value)
  {
    this.flagOverride = new bool?(value);
  }

  protected internal override string ResolveName(string s)
  {
    // 256 is only the starting capacity; the builder grows if the name is longer.
    StringBuilder stringBuilder = new StringBuilder(base.ResolveName(s), 256);
    stringBuilder.Append('<');
    if (__n123dab59b53f8a47b485da00())
    {
      // Example: base name N with arguments A and B gives N<A,B>; when the call above returns
      // false the result is N<>.
      for (int count = this.arguments.Count, index = 0; index < count; ++index)
      {
        if (index > 0)
          stringBuilder.Append(',');
        stringBuilder.Append(this.arguments[index].ResolveName(s));
      }
    }
    stringBuilder.Append('>');
    return stringBuilder.ToString();
  }
}
