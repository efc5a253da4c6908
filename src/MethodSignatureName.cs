/*
 * Renders a signature as text: a leading part from the signature, a space, a resolved type name,
 * an opening string, then one resolved name per list item separated by commas, and a closing
 * parenthesis. Its display name is always empty.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class MethodSignatureName : ForwardingTypeWrapper, IToggleSettings
{
  private readonly Expression signature;

  public MethodSignatureName(bool byRef, bool option, cbj tokenEncoder, Holder parent)
    : base(parent.aamn())
  {
    this.signature = new Expression(StringTable2.pzc(1680910525), byRef, option, tokenEncoder);
    this.signature.__n5c2f4c08d18893de76d66978(parent);
  }

  [SpecialName]
  protected internal override string GetDisplayName()
  {
    return string.Empty;
  }

  [SpecialName]
  protected internal override void SetDisplayName(string value)
  {
    // Setting the name always throws, so the empty display name cannot change.
    throw new InvalidOperationException();
  }

  protected internal override string ResolveName(string s)
  {
    // num picks the item that gets an extra table string placed before it, e.g. with num 1 and
    // items A and B the list reads A, then the string, then B; if num is out of range nothing is
    // inserted.
    int num = this.__nef07ad25d7d6580bbbdac16b();
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.Append(this.signature.__n75008559f3bf1788ec40dce6());
    stringBuilder.Append(' ');
    stringBuilder.Append(this.signature.__n1672a13cf7ce0a7101a8ffaa().aamn().ResolveName(s));
    stringBuilder.Append(StringTable2.pzc(1681033549));
    if (this.signature.__n1672a13cf7ce0a7101a8ffaa())
    {
      for (int index = 0; index < this.signature.__n1672a13cf7ce0a7101a8ffaa().Count; ++index)
      {
        if (index > 0)
          stringBuilder.Append(',');
        if (index == num)
          stringBuilder.Append(StringTable2.pzc(1681038157));
        stringBuilder.Append(this.signature.__n1672a13cf7ce0a7101a8ffaa()[index].aaml().ResolveName(s));
      }
    }
    stringBuilder.Append(')');
    return stringBuilder.ToString();
  }
}
