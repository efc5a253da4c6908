/*
 * Modal dialog that asks for an item name, resolves that name against an ItemCollection4 and
 * assigns the result back to the collection. EditItem or EditItemNamed stores the collection and
 * the current item before ShowDialog. OnLoad then fills in the title, the prompt and the text box.
 * The OK and Delete handlers update both the collection and the current item, and EditItem returns
 * that item.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

sealed class ItemNameDialog : Form
{
    protected Label PromptLabel;
    protected Label HintLabel;
    protected TextBox NameTextBox;
    protected Panel ButtonPanel;
    protected Button CancelBtn;
    protected Button OkBtn;
    protected Button DeleteBtn;

    Container? components;

    /// <summary>
    /// Name placed into the title and the prompt; when it is not set, GetCurrentName fills it once
    /// from the collection's descriptor and keeps it.
    /// </summary>
    string? m_Name;
    EditableItem? m_CurrentItem;
    ItemCollection4? m_Source;

    public ItemNameDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Texts and layout come from the form's resources, applied to each control under its
    /// string-table name. Only the text box, OK and Delete get handlers; Cancel closes through its
    /// DialogResult and CancelButton.
    /// </summary>
    void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ItemNameDialog));
        PromptLabel = new Label();
        NameTextBox = new TextBox();
        HintLabel = new Label();
        ButtonPanel = new Panel();
        CancelBtn = new Button();
        OkBtn = new Button();
        DeleteBtn = new Button();
        ButtonPanel.SuspendLayout();
        SuspendLayout();
        //
        // PromptLabel
        //
        resources.ApplyResources(PromptLabel, StringTable4.GetString(-662493099));
        PromptLabel.Name = StringTable4.GetString(-662493099);
        //
        // NameTextBox
        //
        resources.ApplyResources(NameTextBox, StringTable4.GetString(-662493062));
        NameTextBox.Name = StringTable4.GetString(-662493062);
        NameTextBox.TextChanged += NameTextBox_TextChanged;
        //
        // HintLabel
        //
        resources.ApplyResources(HintLabel, StringTable4.GetString(-662493068));
        HintLabel.Name = StringTable4.GetString(-662493068);
        //
        // ButtonPanel
        //
        ButtonPanel.Controls.Add(CancelBtn);
        ButtonPanel.Controls.Add(OkBtn);
        ButtonPanel.Controls.Add(DeleteBtn);
        resources.ApplyResources(ButtonPanel, StringTable4.GetString(-661710191));
        ButtonPanel.Name = StringTable4.GetString(-661710191);
        //
        // CancelBtn
        //
        CancelBtn.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(CancelBtn, StringTable4.GetString(-662493144));
        CancelBtn.Name = StringTable4.GetString(-662493144);
        //
        // OkBtn
        //
        resources.ApplyResources(OkBtn, StringTable4.GetString(-662493129));
        OkBtn.Name = StringTable4.GetString(-662493129);
        OkBtn.Click += OkBtn_Click;
        //
        // DeleteBtn
        //
        resources.ApplyResources(DeleteBtn, StringTable4.GetString(-662492992));
        DeleteBtn.Name = StringTable4.GetString(-662492992);
        DeleteBtn.Click += DeleteBtn_Click;
        //
        // ItemNameDialog
        //
        AcceptButton = OkBtn;
        resources.ApplyResources(this, StringTable4.GetString(-662492950));
        CancelButton = CancelBtn;
        Controls.Add(ButtonPanel);
        Controls.Add(NameTextBox);
        Controls.Add(HintLabel);
        Controls.Add(PromptLabel);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable4.GetString(-661712405);
        ButtonPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    public ItemCollection4 GetItemSource()
    {
        if (m_Source == null)
            throw new InvalidOperationException(StringTable4.GetString(-662493049));
        return m_Source;
    }

    public string? GetCurrentName()
    {
        if (m_Name == null && m_Source != null)
            m_Name = m_Source.GetDescriptor().GetName();
        return m_Name;
    }

    public void SetCurrentName(string? name)
    {
        m_Name = name;
    }

    public EditableItem? GetCurrentItem() => m_CurrentItem;

    public void SetCurrentItem(EditableItem? item)
    {
        m_CurrentItem = item;
    }

    public bool GetMultiline() => NameTextBox.Multiline;

    public void SetMultiline(bool multiline)
    {
        NameTextBox.Multiline = multiline;
    }

    public EditableItem? EditItem(ItemCollection4 source, EditableItem? item)
    {
        if (source == null)
            throw new ArgumentNullException(StringTable4.GetString(-661712503));

        // OnLoad reads these fields while the dialog is shown, so they must be set before
        // ShowDialog.
        m_Source = source;
        SetCurrentItem(item);
        ShowDialog();
        // Returns the resolved item after OK, null after Delete, or the item passed in if the
        // dialog was cancelled.
        return m_CurrentItem;
    }

    public EditableItem? EditItemNamed(ItemCollection4 source, EditableItem? item, string? name)
    {
        SetCurrentName(name);
        return EditItem(source, item);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        if (m_Source != null)
        {
            // The resource texts act as format strings, and the current name fills placeholder
            // {0}.
            Text = string.Format(Text, GetCurrentName());
            PromptLabel.Text = string.Format(PromptLabel.Text, GetCurrentName());
            DeleteBtn.Enabled = m_CurrentItem != null;
            if (m_CurrentItem != null)
                NameTextBox.Text = m_CurrentItem.GetText();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    bool TryApplyName(string name)
    {
        // A null result from Resolve means the name is unknown: an error box is shown and the
        // dialog stays open.
        var item = GetItemSource().Resolve(name);
        if (item == null)
        {
            MessageBox.Show(
                string.Format(Resources2.GetResourceString19(), name),
                Resources2.GetResourceString20(),
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
        }
        else
        {
            GetItemSource().Assign(item);
            m_CurrentItem = item;
        }
        return item != null;
    }

    void OkBtn_Click(object sender, EventArgs e)
    {
        if (TryApplyName(NameTextBox.Text))
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    void DeleteBtn_Click(object sender, EventArgs e)
    {
        if (MessageBox.Show(
                Resources2.GetResourceString05(),
                Resources2.GetResourceString06(),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
        {
            // Assign is called with no arguments and the current item is cleared, so EditItem
            // returns null; DialogResult is not set to OK here, unlike the OK path.
            GetItemSource().Assign();
            m_CurrentItem = null;
            Close();
        }
    }

    void NameTextBox_TextChanged(object sender, EventArgs e)
    {
        string text = NameTextBox.Text;
        // OK stays disabled while the text is empty or only whitespace; for example, "  " trims to
        // length 0.
        OkBtn.Enabled = text != null && text.Trim().Length > 0;
    }
}
