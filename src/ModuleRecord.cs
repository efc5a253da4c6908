using System;

/// <summary>
/// Plain data: a module version GUID, a generation, a query and an int array of rows.
/// </summary>
internal sealed class ModuleRecord
{
  public Guid moduleVersionId;
  public uint generation;
  public ItemQuery query;
  public int[] rows;
}
