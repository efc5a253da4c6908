using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

/// <summary>
/// Combo box whose edit text can be masked like a password field; while masked and closed, wheel
/// and arrow keys cannot change the selected item.
/// </summary>
sealed class MaskedComboBox : ComboBox
{
    /// <summary>
    /// Enables or disables password style display of the content.
    /// </summary>
    [DefaultValue(false)]
    public bool MaskInput
    {
        get => maskInput.GetValueOrDefault();
        set
        {
            // Comparing with the unset state as false means assigning false first leaves the field
            // null, so handle creation does not push a mask.
            if (value == maskInput.GetValueOrDefault())
                return;

            maskInput = value;
            UpdatePasswordChar();
            Refresh();
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool? maskInput = null;

    /// <summary>
    /// A native handle can be recreated, losing the password character, so it is reapplied whenever
    /// a mask state was set.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);

        // Reflect the state to the newly created handle.
        if (maskInput.HasValue)
            UpdatePasswordChar();
    }

    void UpdatePasswordChar()
    {
        // Without a handle there is no edit child yet; OnHandleCreated reapplies the setting
        // later.
        if (!IsHandleCreated)
            return;

        const int GW_CHILD = 5;
        // The first child window of the combo is its edit control; styles without one return zero
        // and are left alone.
        var textBoxHandle = NativeMethods.GetWindow(Handle, GW_CHILD);
        if (textBoxHandle == IntPtr.Zero)
            return;

        const int EM_SETPASSWORDCHAR = 0xCC;
        // A zero character turns masking off in the edit control.
        char passwordChar = maskInput.Value ? MaskDefaults.PasswordChar : '\0';
        NativeMethods.SendMessage(
            textBoxHandle,
            EM_SETPASSWORDCHAR,
            new IntPtr(passwordChar),
            IntPtr.Zero);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);

        if (IsUnmasked())
            return;

        // Windows Forms passes HandledMouseEventArgs for wheel messages; setting Handled stops the
        // default item change.
        var me = (HandledMouseEventArgs)e;
        if (me.Handled)
            return;

        if (!DroppedDown)
        {
            // Disable wheel scrolling when the drop down state is hidden.
            ((HandledMouseEventArgs)e).Handled = true;
        }
    }

    bool IsUnmasked() => !MaskInput;

    protected override bool ProcessCmdKey(ref Message m, Keys keyData)
    {
        if (ShouldSuppressKey(keyData))
            return true;

        return base.ProcessCmdKey(ref m, keyData);
    }

    bool ShouldSuppressKey(Keys c)
    {
        if (IsNavigationKey(c))
            return true;

        return false;
    }

    bool IsNavigationKey(Keys c)
    {
        // Alt+Down and Alt+Shift+Down still open the list; plain Up and Down are swallowed so the
        // hidden text's item cannot be changed by stepping.
        if (!IsUnmasked() && !DroppedDown)
        {
            switch (c)
            {
                case Keys.Alt | Keys.Down:
                case Keys.Alt | Keys.Shift | Keys.Down:
                    return false;
            }

            var kc = c & Keys.KeyCode;
            return kc == Keys.Up || kc == Keys.Down;
        }
        return false;
    }

    protected override void OnDropDown(EventArgs e)
    {
        // The native .NET implementation of combo box (specifically the Windows Forms layer) works 
        // in a weird way by automatically setting the 'SelectedIndex' property of text box 
        // to a state it has been before it went to display a drop down, thus discarding any current
        // user changes to the text box content.
        //
        // As a workaround, we manually store the text box content before the event it handled by the
        // native layer.

        savedSelectedIndex = SelectedIndex;
        listOpen = true;

        // Free text is kept only when no item is selected; otherwise the index alone is enough to
        // restore.
        if (savedSelectedIndex == -1)
            savedText = Text;
        else
            savedText = null;

        base.OnDropDown(e);
    }

    protected override void OnSelectionChangeCommitted(EventArgs e)
    {
        // -2 marks that the user really chose an item, so closing the list keeps the new
        // selection.
        savedSelectedIndex = -2;
        base.OnSelectionChangeCommitted(e);
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        if (!listOpen)
            savedSelectedIndex = -2;
        base.OnSelectedIndexChanged(e);
    }

    protected override void OnDropDownClosed(EventArgs e)
    {
        // Did selection change?
        if (savedSelectedIndex > -2)
        {
            // Only runs when no commit or index change happened while the list was open.
            if (SelectedIndex != savedSelectedIndex)
            {
                // Our manual state restoration
                if (savedSelectedIndex > -1)
                {
                    // Restore previous selection
                    SelectedIndex = savedSelectedIndex;
                }
                else
                {
                    // Restore previous user input
                    string text = savedText;
                    // Text is saved first because clearing the index may clear it.
                    SelectedIndex = -1;
                    Text = text;
                    SelectAll();
                }
            }
        }

        listOpen = false;
        base.OnDropDownClosed(e);
    }

    int savedSelectedIndex;
    string savedText;
    bool listOpen;

    static class MaskDefaults
    {
        /// <summary>
        /// Password character of a text box.
        /// </summary>
        public static char PasswordChar => passwordChar;

        static readonly char passwordChar;

        /// <summary>
        /// Reads the system password character from a throwaway TextBox once per process.
        /// </summary>
        static MaskDefaults()
        {
            // Try to determine the password character the standard .NET TextBox control uses since it has no public
            // API to obtain such a value.
            using (var tb = new TextBox() { UseSystemPasswordChar = true })
                passwordChar = tb.PasswordChar;
        }
    }
}
