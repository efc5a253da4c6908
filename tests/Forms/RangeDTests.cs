using System.Collections.Generic;
using Xunit;

public class RangeDTests
{
	sealed class Node : TreeNode6
	{
		public Node() : base(new Descriptor3())
		{
		}
	}

	[Fact]
	public void OnlyADirectChildMovesToTheLinkedNodesAndKeepsItsParent()
	{
		var root = new Node();
		var child = new Node();
		var grandchild = new Node();
		root.AddChild(child);
		child.AddChild(grandchild);

		Assert.Empty(root.GetLinked());
		Assert.False(root.MoveToLinked(grandchild));
		Assert.False(root.HasLinked());

		Assert.True(root.MoveToLinked(child));
		Assert.Empty(root.GetChildren());
		Assert.Equal(new TreeNode6[] { child }, root.GetLinked());
		Assert.Same(root, child.Parent);
	}

	[Fact]
	public void RuleSetsAreEqualOnlyOverTheSameItemList()
	{
		var target = new RuleTarget();
		var items = new List<RuleItem> { new RuleItem() };
		var set = new RuleSet(target, items);

		Assert.True(set == set.Clone());
		Assert.Equal(set.GetHashCode(), set.Clone().GetHashCode());
		Assert.False(set == new RuleSet(target, new List<RuleItem>(items)));
		Assert.False(set == new RuleSet(new RuleTarget(), items));
	}

	[Fact]
	public void PointerWidthsFollowTheMachineAndUnknownMachinesAre32Bit()
	{
		Assert.Equal(64, CodecKind.Amd64.GetPointerBits());
		Assert.Equal(64, CodecKind.Ia64.GetPointerBits());
		Assert.Equal(128, CodecKind.RiscV128.GetPointerBits());
		Assert.Equal(32, CodecKind.I386.GetPointerBits());
		Assert.Equal(32, ((CodecKind)0x1234).GetPointerBits());
	}

	sealed class CoreTypes : IAssemblyResolver2
	{
		public System.Reflection.Assembly GetPrimaryAssembly() => typeof(object).Assembly;

		public System.Type GetTypeByReference(ArgumentKind2 kind) => typeof(object).Assembly.GetType("System." + kind, true);
	}

	[Fact]
	public void AssignabilityFollowsInheritanceVarianceOverReferenceTypesAndArraysOfOneSize()
	{
		var core = new CoreTypes();

		Assert.True(TypeAssignability.IsAssignable(typeof(object), typeof(string), core));
		Assert.False(TypeAssignability.IsAssignable(typeof(string), typeof(object), core));
		Assert.False(TypeAssignability.IsAssignable(typeof(string), null, core));
		Assert.True(TypeAssignability.IsAssignable(typeof(IEnumerable<object>), typeof(List<string>), core));
		Assert.False(TypeAssignability.IsAssignable(typeof(IEnumerable<object>), typeof(List<int>), core));
		Assert.True(TypeAssignability.IsAssignable(typeof(object[]), typeof(string[]), core));
		Assert.True(TypeAssignability.IsAssignable(typeof(uint[]), typeof(int[]), core));
		Assert.False(TypeAssignability.IsAssignable(typeof(long[]), typeof(int[]), core));
		Assert.False(TypeAssignability.IsAssignable(typeof(object[]), typeof(string[,]), core));
	}
}
