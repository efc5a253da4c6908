using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class MaskedComboBoxTests
{
	// No screen uses MaskedComboBox; this is its one example. Masking itself (MaskInput on a
	// control with a handle) sends user32 window messages with no platform check, so here the
	// combo is shown unmasked and the mask rules run on a control without a handle.
	[Fact]
	public void AComboOnAFormKeepsTypedTextAndTheChosenItemThroughTheDropDown()
	{
		using var form = new Form();
		var combo = new MaskedComboBox();
		combo.Items.AddRange(new object[] { "alpha", "beta" });
		form.Controls.Add(combo);
		form.Show();

		combo.Text = "gamma";
		combo.DroppedDown = true;
		Application.DoEvents();
		combo.DroppedDown = false;
		Assert.Equal((-1, "gamma"), (combo.SelectedIndex, combo.Text));

		// An index that only moves while the list is open (hovering) is no choice.
		combo.DroppedDown = true;
		combo.SelectedIndex = 1;
		combo.DroppedDown = false;
		Assert.Equal((-1, "gamma"), (combo.SelectedIndex, combo.Text));

		var commit = typeof(MaskedComboBox).GetMethod("OnSelectionChangeCommitted",
			BindingFlags.Instance | BindingFlags.NonPublic);
		combo.DroppedDown = true;
		combo.SelectedIndex = 1;
		commit.Invoke(combo, new object[] { EventArgs.Empty });
		combo.DroppedDown = false;
		Assert.Equal((1, "beta"), (combo.SelectedIndex, combo.Text));
		form.Close();
		Assert.True(combo.IsDisposed);
	}

	[Fact]
	public void WhileMaskedAndClosedUpDownAndTheWheelAreSwallowedButAltDownStillOpens()
	{
		var flags = BindingFlags.Instance | BindingFlags.NonPublic;
		var processCmdKey = typeof(MaskedComboBox).GetMethod("ProcessCmdKey", flags);
		var onMouseWheel = typeof(MaskedComboBox).GetMethod("OnMouseWheel", flags);
		bool Swallows(MaskedComboBox c, Keys k) => (bool)processCmdKey.Invoke(c, new object[] { new Message(), k });
		bool WheelHandled(MaskedComboBox c)
		{
			var e = new HandledMouseEventArgs(MouseButtons.None, 0, 0, 0, -120);
			onMouseWheel.Invoke(c, new object[] { e });
			return e.Handled;
		}

		using var masked = new MaskedComboBox { MaskInput = true };
		Assert.True(Swallows(masked, Keys.Up));
		Assert.True(Swallows(masked, Keys.Down));
		Assert.True(Swallows(masked, Keys.Shift | Keys.Down));
		Assert.False(Swallows(masked, Keys.Alt | Keys.Down));
		Assert.False(Swallows(masked, Keys.Alt | Keys.Shift | Keys.Down));
		Assert.False(Swallows(masked, Keys.A));
		Assert.True(WheelHandled(masked));

		using var plain = new MaskedComboBox();
		Assert.False(Swallows(plain, Keys.Down));
		Assert.False(WheelHandled(plain));
	}
}
