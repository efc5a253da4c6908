using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ItemNameTests
{
	static T Find<T>(Control parent) where T : Control =>
		parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<T>())).First();

	[Fact]
	public void TheItemNameJobRenamesTheItemAndKeepsOkOffForABlankName()
	{
		bool okForBlank = true;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (sender, e) =>
		{
			var dialog = Application.OpenForms.OfType<ItemNameDialog>().FirstOrDefault();
			if (dialog == null)
				return;
			timer.Stop();
			var name = Find<TextBox>(dialog);
			var ok = Find<Panel>(dialog).Controls.OfType<Button>().Single(b => b == dialog.AcceptButton);
			name.Text = "  ";
			okForBlank = ok.Enabled;
			name.Text = "quince";
			ok.PerformClick();
		};
		timer.Start();
		try
		{
			var output = new StringWriter();
			using var program = new Program();
			program.SetOutput(output);
			program.SetArguments(new[] { "itemname", "Fruits", "apple", "pear" });
			program.Run();
			Assert.False(okForBlank);
			Assert.Equal(0, program.ExitCode);
			Assert.Equal(new[] { "quince", "pear" }, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		}
		finally
		{
			timer.Dispose();
		}
	}

	[Fact]
	public void ANameTakenByAnotherItemOrBlankIsRefusedButTheItemsOwnNameIsKept()
	{
		var collection = new ItemCollection4("Fruits");
		var apple = new EditableItem("apple");
		collection.Add(apple);
		collection.Add(new EditableItem("pear"));
		collection.Current = apple;

		Assert.Null(collection.Resolve("PEAR"));
		Assert.Null(collection.Resolve(" "));
		Assert.Equal("apple", collection.Resolve("Apple ").GetText().ToLowerInvariant());

		collection.Assign();
		Assert.Equal(new[] { "pear" }, collection.Items.Select(i => i.GetText()));
		collection.Assign(collection.Resolve("plum"));
		Assert.Equal(new[] { "pear", "plum" }, collection.Items.Select(i => i.GetText()));
	}
}
