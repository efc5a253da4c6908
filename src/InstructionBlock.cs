using System.Collections.Generic;

/// <summary>
/// Node of kind 329 with a source expression and item lists; ExtraItems is created only when
/// returnsAssembly is true and otherwise stays null.
/// </summary>
internal sealed class InstructionBlock : ValueNode
{
  public ExpressionNode Source;
  public List<axv> Items;
  protected internal List<axv> ExtraItems;

  public InstructionBlock(ExpressionNode context)
    : this(context, false)
  {
  }

  public InstructionBlock(ExpressionNode context, bool returnsAssembly)
    : base((NodeKind2) 329)
  {
    this.Source = context;
    if (!returnsAssembly)
      return;
    this.ExtraItems = new List<axv>();
  }
}
