/*
 * Wraps a ScopedItem source with a child AttributeList created on first use and a PackedHandle.
 * Visiting passes the visitor to itself and then to its children, and cloning rebuilds the source
 * and each child through a ConverterHost.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal sealed class FieldBuilder : ExportDescriptor, IEmittable, IItemList
{
	private ScopedItem source;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AttributeList children;

	private PackedHandle extraData;

	public FieldBuilder(ScopedItem source)
	{
		SetSource(source);
	}

	public ScopedItem GetSource()
	{
		return source;
	}

	public void SetSource(ScopedItem value)
	{
		source = value;
	}

	[SpecialName]
	public bool HasChildren()
	{
		// Reads the field directly, so asking does not create an empty list.
		AttributeList list = children;
		if (list != null)
		{
			return list.Count > 0;
		}
		return false;
	}

	[SpecialName]
	public AttributeList GetChildren()
	{
		if (children == null)
		{
			children = new AttributeList(this);
		}
		return children;
	}

	[SpecialName]
	public PackedHandle GetExtraData()
	{
		return extraData;
	}

	[SpecialName]
	public void SetExtraData(PackedHandle value)
	{
		extraData = value;
	}

	public void Accept(IVisitor2 visitor)
	{
		visitor.__n33ceefa87f9c4801e18823dd(this);
		GetChildren().__n26ae384220d14923e7739831(visitor);
	}

	/// <summary>
	/// The source is resolved through the context and each child is cloned with it; the HasChildren
	/// check avoids allocating a list on the original.
	/// </summary>
	internal static FieldBuilder CloneWithContext(FieldBuilder original, ConverterHost context)
	{
		FieldBuilder clone = new FieldBuilder(null);
		clone.SetSource(context.Resolve(original.GetSource()));
		if (original.HasChildren())
		{
			foreach (ItemContainer item in original.GetChildren())
			{
				clone.GetChildren().Add(ItemContainer.CloneWith(item, context));
			}
		}
		return clone;
	}
}
