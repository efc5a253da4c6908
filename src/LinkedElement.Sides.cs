/// <summary>
/// The two sides that LinkedElement.Children yields, left before right.
/// </summary>
internal sealed partial class LinkedElement
{
	readonly ResourceNode m_Left;
	readonly ResourceNode m_Right;

	public LinkedElement(ResourceNode left, ResourceNode right)
	{
		m_Left = left;
		m_Right = right;
	}

	internal ResourceNode Left() => m_Left;

	internal ResourceNode Right() => m_Right;
}
