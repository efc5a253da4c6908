/*
 * Defines a three-component double vector with equality, hashing, invariant-culture parsing and
 * culture-aware formatting. It also defines an element tree node, built from a file handle by an
 * implicit conversion that converts the children recursively, which prints as a nested name list.
 * An abstract layout node owns a child list and sets each child's parent pointer when a child is
 * added through its methods. A derived layout node carries content, and a small struct records a
 * line and column position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

[Serializable]
[TypeConverter(typeof(BaqConverter))]
internal struct Vector3 : IFormattable
{
	private double x;

	private double y;

	private double z;

	public Vector3(double x, double y, double z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	/// <summary>
	/// This operator compares with double ==, so a vector with a NaN component is never equal to
	/// itself. AreEqual, Equals and IsEqualTo use double.Equals, which treats NaN as equal to NaN.
	/// </summary>
	public static bool operator ==(Vector3 a, Vector3 b)
	{
		return a.X() == b.X() && a.Y() == b.Y() && a.Z() == b.Z();
	}

	public static bool operator !=(Vector3 a, Vector3 b)
	{
		return !(a == b);
	}

	public static bool AreEqual(Vector3 a, Vector3 b)
	{
		if (a.X().Equals(b.X()) && a.Y().Equals(b.Y()))
		{
			return a.Z().Equals(b.Z());
		}
		return false;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || !(obj is Vector3))
		{
			return false;
		}
		Vector3 other = (Vector3)obj;
		return AreEqual(this, other);
	}

	public bool IsEqualTo(Vector3 other)
	{
		return AreEqual(this, other);
	}

	/// <summary>
	/// XORs the component hashes, so vectors with the same components in another order, such as
	/// (1,2,3) and (3,2,1), get the same hash.
	/// </summary>
	public override int GetHashCode()
	{
		return X().GetHashCode() ^ Y().GetHashCode() ^ Z().GetHashCode();
	}

	/// <summary>
	/// Parses with the invariant culture whatever the current culture is, and reads three numbers
	/// in x, y, z order.
	/// </summary>
	public static Vector3 Parse(string source)
	{
		IFormatProvider formatProvider = UriResolution.GetInvariantCulture();
		NumberTokenReader numberTokenReader = new NumberTokenReader(source, formatProvider);
		string first = numberTokenReader.NextNumber();
		Vector3 result = new Vector3(Convert.ToDouble(first, formatProvider), Convert.ToDouble(numberTokenReader.NextNumber(), formatProvider), Convert.ToDouble(numberTokenReader.NextNumber(), formatProvider));
		numberTokenReader.Dispose();
		return result;
	}

	public double X()
	{
		return x;
	}

	public void X(double value)
	{
		x = value;
	}

	public double Y()
	{
		return y;
	}

	public void Y(double value)
	{
		y = value;
	}

	public double Z()
	{
		return z;
	}

	public void Z(double value)
	{
		z = value;
	}

	public override string ToString()
	{
		return FormatComponents(null, null);
	}

	public string ToString2(IFormatProvider provider)
	{
		return FormatComponents(null, provider);
	}

	string IFormattable.ToString(string format, IFormatProvider provider)
	{
		return FormatComponents(format, provider);
	}

	/// <summary>
	/// The format is spliced into each of the three placeholders. Argument 0 is the provider's list
	/// separator and arguments 1 to 3 are x, y and z. A null format leaves default number
	/// formatting.
	/// </summary>
	internal string FormatComponents(string format, IFormatProvider provider)
	{
		char separator = NumberTokenReader.GetNumericListSeparator(provider);
		return string.Format(provider, StringTable4.Get(-661697596) + format + StringTable4.Get(-661697986) + format + StringTable4.Get(-661697802) + format + StringTable4.Get(-662491206), separator, x, y, z);
	}
}

internal sealed class ElementNode : AttributeStore
{
	private AssemblyIdentity2 kind;

	private string name;

	private string label;

	/// <summary>
	/// Children() returns this list itself, so callers add and remove nodes through it directly.
	/// </summary>
	private readonly List<ElementNode> children = new List<ElementNode>();

	public AssemblyIdentity2 Kind()
	{
		return kind;
	}

	public void Kind(AssemblyIdentity2 value)
	{
		kind = value;
	}

	public string Name()
	{
		return name;
	}

	public void Name(string value)
	{
		name = value;
	}

	public string Label()
	{
		return label;
	}

	public void Label(string value)
	{
		label = value;
	}

	public IList<ElementNode> Children()
	{
		return children;
	}

	public bool HasChildren()
	{
		return children.Count != 0;
	}

	/// <summary>
	/// An empty list gives false. It gives true only when the first slot holds null, which ToString
	/// prints as an empty entry.
	/// </summary>
	public bool HasNullFirstChild()
	{
		if (children.Count != 0)
		{
			return children[0] == null;
		}
		return false;
	}

	/// <summary>
	/// A null handle yields null. Otherwise the name is copied into both Name and Label, Value is
	/// cast to AssemblyIdentity2 and attributes are merged by CollectionCopier. Each child handle
	/// added to the list passes through this same operator, so the whole subtree is converted
	/// recursively.
	/// </summary>
	public static implicit operator ElementNode(FileHandle a)
	{
		if (a == null)
		{
			return null;
		}
		ElementNode elementNode = new ElementNode();
		elementNode.Name(a.Name());
		elementNode.Label(a.Name());
		elementNode.Kind((AssemblyIdentity2)a.Value());
		ElementNode elementNode2 = elementNode;
		CollectionCopier.MergeInto(a, elementNode2);
		foreach (FileHandle child in a.Children())
		{
			elementNode2.Children().Add(child);
		}
		return elementNode2;
	}

	/// <summary>
	/// A leaf prints its name. A node with children prints Name(child,child) recursively, and a
	/// null child leaves an empty slot, so children A, null and B under P print as P(A,,B).
	/// </summary>
	public override string ToString()
	{
		if (Children().Count != 0)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(Name());
			stringBuilder.Append('(');
			bool flag = true;
			IEnumerator<ElementNode> enumerator = Children().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ElementNode current = enumerator.Current;
					if (flag)
					{
						flag = false;
					}
					else
					{
						stringBuilder.Append(',');
					}
					if (current != null)
					{
						stringBuilder.Append(current.ToString());
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			stringBuilder.Append(')');
			return stringBuilder.ToString();
		}
		return Name();
	}
}

internal abstract partial class LayoutNode : AttributeStore
{
	/// <summary>
	/// Set in the constructor; its setter is private.
	/// </summary>
	private EntryKind source;

	private TextPosition span;

	private LayoutNode parent;

	/// <summary>
	/// The constructor gives each node a fresh List; its setter is private.
	/// </summary>
	private IList<LayoutNode> children;

	protected LayoutNode(EntryKind source)
	{
		Source(source);
		Children(new List<LayoutNode>());
	}

	public EntryKind Source()
	{
		return source;
	}

	private void Source(EntryKind value)
	{
		source = value;
	}

	public TextPosition Span()
	{
		return span;
	}

	public void Span(TextPosition value)
	{
		span = value;
	}

	public LayoutNode Parent()
	{
		return parent;
	}

	public void Parent(LayoutNode value)
	{
		parent = value;
	}

	public IList<LayoutNode> Children()
	{
		return children;
	}

	private void Children(IList<LayoutNode> value)
	{
		children = value;
	}

	public IEnumerable<LayoutNode> EnumerateFromSelf()
	{
		NodeEnumerator enumerator = new NodeEnumerator(-2);
		enumerator.Owner = this;
		return enumerator;
	}

	/// <summary>
	/// Inserting or adding through these methods sets the child's Parent. Changes made directly on
	/// Children() do not.
	/// </summary>
	public void InsertChild(int index, LayoutNode child)
	{
		Children().Insert(index, child);
		child.Parent(this);
	}

	public void AddChild(LayoutNode child)
	{
		Children().Add(child);
		child.Parent(this);
	}

	/// <summary>
	/// Sets Parent to the containing node for every descendant, depth first. This restores the
	/// links after children were placed through Children() directly.
	/// </summary>
	public void AttachChildren()
	{
		IEnumerator<LayoutNode> enumerator = Children().GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				LayoutNode current = enumerator.Current;
				current.Parent(this);
				current.AttachChildren();
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}
}

internal sealed class ContentNode : LayoutNode
{
	private ResourceEntry2 content;

	public ContentNode(EntryKind source)
		: base(source)
	{
	}

	public ResourceEntry2 Content()
	{
		return content;
	}

	public void Content(ResourceEntry2 value)
	{
		content = value;
	}
}

internal struct TextPosition
{
	private int line;

	private int column;

	public int Line()
	{
		return line;
	}

	public void Line(int value)
	{
		line = value;
	}

	public int Column()
	{
		return column;
	}

	public void Column(int value)
	{
		column = value;
	}

	public override string ToString()
	{
		return string.Format(StringTable4.Get(-662110958), Line(), Column());
	}

	public static TextPosition Empty()
	{
		return default(TextPosition);
	}
}
