/*
 * A modal dialog asks the user to opt in to or out of the customer experience program.
 * InitializeComponent builds the fixed layout. OnLoad then sets the icon and the accept and cancel
 * buttons, and checks one radio button from ForceOptIn or CeipService.IsOptedIn. OK calls
 * CeipService.OptIn or OptOut under a wait cursor, then closes with DialogResult.OK; Cancel calls
 * neither.
 */
using Talrono.Evsatia.NET.Ceip;
using Talrono.Evsatia.NET.Resources.Properties;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A form for customer experience improvement program opt-in dialog.
/// </summary>
sealed class CeipOptInForm : Form
{
    /// <summary>
    /// Extended window style bit OR-ed into CreateParams, so Windows paints the form and its
    /// children together with double buffering.
    /// </summary>
    const int WS_EX_COMPOSITED = 0x02000000;

    bool m_ForceOptIn;

    /// <summary>
    /// Container that owns notificationIcon; Dispose(bool) disposes it.
    /// </summary>
    IContainer? components;

    NotifyIcon? notificationIcon;
    Label? headingLabel;
    Label? descriptionLabel;
    GroupBox? howGroupBox;
    Label? opt2Label;
    Label? howDetailsLabel1;
    Label? howDetailsLabel;
    GroupBox? whyGroupBox;
    Label? whyDetailsLabel1;
    Label? whyDetailsLabel2;
    Label? whyDetailsLabel3;
    Label? whyDetailsLabel;
    Label? conclusionLabel;
    Label? promptLabel;
    RadioButton? opt1RadioButton;
    RadioButton? opt2RadioButton;
    Button? okButton;
    Button? cancelButton;

    /// <summary>
    /// Initializes a new instance of the <see cref="CeipOptInForm"/> class.
    /// </summary>
    public CeipOptInForm()
    {
        // Only at run time, not in the designer, the font becomes the system message box font;
        // because AutoScaleMode is Font, the 6x13 design metrics then rescale to it.
        if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
            Font = SystemFonts.MessageBoxFont!;

        InitializeComponent();
    }

    protected override CreateParams CreateParams
    {
        get
        {
            var cp = base.CreateParams;
            cp.ExStyle |= WS_EX_COMPOSITED;
            return cp;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the opt-in option is preselected regardless of the current state.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ForceOptIn
    {
        get => m_ForceOptIn;
        set => m_ForceOptIn = value;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // In the designer it returns before resources or CeipService are touched.
        if (DesignMode)
            return;

        Icon = Resources.CEIP_Icon;
        AcceptButton = okButton;
        CancelButton = cancelButton;

        // ForceOptIn wins over the stored state; either branch checks one of the two radio
        // buttons, so one is always selected on load.
        if (ForceOptIn || CeipService.IsOptedIn)
        {
            opt1RadioButton.Checked = true;
        }
        else
        {
            opt2RadioButton.Checked = true;
        }
    }

    /// <summary>
    /// Runs before the dialog closes with the DialogResult.OK set on okButton; anything other than
    /// opt1 being checked counts as opting out.
    /// </summary>
    void okButton_Click(object? _, EventArgs __)
    {
        var oldCursor = Cursor.Current;
        Cursor.Current = Cursors.WaitCursor;

        try
        {
            if (opt1RadioButton.Checked)
            {
                // The user has selected a default opt-in option of customer experience improvement program.
                CeipService.OptIn();
            }
            else
            {
                // The user has selected an opt-out option of customer experience improvement program.
                CeipService.OptOut();
            }
        }
        finally
        {
            // Restores the cursor even if OptIn or OptOut throws.
            Cursor.Current = oldCursor;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components owns notificationIcon, so disposing it also disposes the tray icon.
        if (disposing)
            components?.Dispose();

        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        components = new Container();

        notificationIcon = new NotifyIcon(components);
        headingLabel = new();
        descriptionLabel = new();
        howGroupBox = new();
        howDetailsLabel1 = new();
        howDetailsLabel = new();
        opt2Label = new();
        whyGroupBox = new();
        whyDetailsLabel1 = new();
        whyDetailsLabel2 = new();
        whyDetailsLabel3 = new();
        whyDetailsLabel = new();
        conclusionLabel = new();
        promptLabel = new();
        opt1RadioButton = new();
        opt2RadioButton = new();
        okButton = new();
        cancelButton = new();
        howGroupBox.SuspendLayout();
        whyGroupBox.SuspendLayout();
        SuspendLayout();
        // 
        // notificationIcon
        // 
        notificationIcon.Text = "Evsatia.NET"!;
        notificationIcon.Visible = true;
        // 
        // headingLabel
        // 
        headingLabel.AutoSize = true;
        headingLabel.Font = new Font("Microsoft Sans Serif"!, 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
        headingLabel.ForeColor = SystemColors.HotTrack;
        headingLabel.Location = new Point(11, 18);
        headingLabel.Name = "headingLabel";
        headingLabel.Size = new Size(228, 20);
        headingLabel.TabIndex = 0;
        headingLabel.Text = CeipResources.QuestionMarkHeading!;
        // 
        // descriptionLabel
        // 
        descriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        descriptionLabel.Location = new Point(12, 53);
        descriptionLabel.Name = "descriptionLabel";
        descriptionLabel.Size = new Size(580, 35);
        descriptionLabel.TabIndex = 1;
        descriptionLabel.Text = CeipResources.Description!;
        // 
        // howGroupBox
        // 
        howGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        howGroupBox.Controls.Add(howDetailsLabel1);
        howGroupBox.Controls.Add(howDetailsLabel);
        howGroupBox.Controls.Add(opt2Label);
        howGroupBox.FlatStyle = FlatStyle.System;
        howGroupBox.Location = new Point(12, 94);
        howGroupBox.Name = "howGroupBox";
        howGroupBox.Size = new Size(580, 90);
        howGroupBox.TabIndex = 2;
        howGroupBox.TabStop = false;
        howGroupBox.Text = CeipResources.HowHeading!;
        // 
        // howDetailsLabel1
        // 
        howDetailsLabel1.AutoSize = true;
        howDetailsLabel1.Location = new Point(14, 62);
        howDetailsLabel1.Name = "howDetailsLabel1";
        howDetailsLabel1.Size = new Size(215, 13);
        howDetailsLabel1.TabIndex = 2;
        howDetailsLabel1.Text = CeipResources.HowDetail1!;
        // 
        // howDetailsLabel
        // 
        howDetailsLabel.AutoSize = true;
        howDetailsLabel.Location = new Point(14, 42);
        howDetailsLabel.Name = "howDetailsLabel";
        howDetailsLabel.Size = new Size(415, 13);
        howDetailsLabel.TabIndex = 1;
        howDetailsLabel.Text = CeipResources.HowDetail!;
        // 
        // opt2Label
        // 
        opt2Label.AutoSize = true;
        opt2Label.Location = new Point(14, 22);
        opt2Label.Name = "opt2Label"!;
        opt2Label.Size = new Size(335, 13);
        opt2Label.TabIndex = 0;
        opt2Label.Text = CeipResources.Opt2Label!;
        // 
        // whyGroupBox
        // 
        whyGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        whyGroupBox.Controls.Add(whyDetailsLabel1);
        whyGroupBox.Controls.Add(whyDetailsLabel2);
        whyGroupBox.Controls.Add(whyDetailsLabel3);
        whyGroupBox.Controls.Add(whyDetailsLabel);
        whyGroupBox.FlatStyle = FlatStyle.System;
        whyGroupBox.Location = new Point(12, 199);
        whyGroupBox.Name = "whyGroupBox";
        whyGroupBox.Size = new Size(580, 109);
        whyGroupBox.TabIndex = 3;
        whyGroupBox.TabStop = false;
        whyGroupBox.Text = CeipResources.WhyHeading!;
        // 
        // whyDetailsLabel1
        // 
        whyDetailsLabel1.AutoSize = true;
        whyDetailsLabel1.Location = new Point(14, 82);
        whyDetailsLabel1.Name = "whyDetailsLabel1";
        whyDetailsLabel1.Size = new Size(328, 13);
        whyDetailsLabel1.TabIndex = 3;
        whyDetailsLabel1.Text = CeipResources.WhyDetail1!;
        // 
        // whyDetailsLabel2
        // 
        whyDetailsLabel2.AutoSize = true;
        whyDetailsLabel2.Location = new Point(14, 62);
        whyDetailsLabel2.Name = "whyDetailsLabel2";
        whyDetailsLabel2.Size = new Size(129, 13);
        whyDetailsLabel2.TabIndex = 2;
        whyDetailsLabel2.Text = CeipResources.WhyDetail2!;
        // 
        // whyDetailsLabel3
        // 
        whyDetailsLabel3.AutoSize = true;
        whyDetailsLabel3.Location = new Point(14, 42);
        whyDetailsLabel3.Name = "whyDetailsLabel3";
        whyDetailsLabel3.Size = new Size(176, 13);
        whyDetailsLabel3.TabIndex = 1;
        whyDetailsLabel3.Text = CeipResources.WhyDetail3!;
        // 
        // whyDetailsLabel
        // 
        whyDetailsLabel.AutoSize = true;
        whyDetailsLabel.Location = new Point(14, 22);
        whyDetailsLabel.Name = "whyDetailsLabel";
        whyDetailsLabel.Size = new Size(359, 13);
        whyDetailsLabel.TabIndex = 0;
        whyDetailsLabel.Text = CeipResources.WhyDetail!;
        // 
        // conclusionLabel
        // 
        conclusionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        conclusionLabel.Location = new Point(12, 327);
        conclusionLabel.Name = "conclusionLabel";
        conclusionLabel.Size = new Size(580, 35);
        conclusionLabel.TabIndex = 4;
        conclusionLabel.Text = CeipResources.WhatToDo!;
        // 
        // promptLabel
        // 
        promptLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        promptLabel.Location = new Point(12, 369);
        promptLabel.Name = "label1";
        promptLabel.Size = new Size(580, 27);
        promptLabel.TabIndex = 5;
        promptLabel.Text = CeipResources.Label6!;
        // 
        // opt1RadioButton
        // 
        opt1RadioButton.AutoSize = true;
        opt1RadioButton.FlatStyle = FlatStyle.System;
        opt1RadioButton.Location = new Point(15, 402);
        opt1RadioButton.Name = "opt1RadioButton";
        opt1RadioButton.Size = new Size(393, 31);
        opt1RadioButton.TabIndex = 6;
        opt1RadioButton.TabStop = true;
        opt1RadioButton.Text = CeipResources.Opt1Label!;
        opt1RadioButton.TextAlign = ContentAlignment.TopLeft;
        opt1RadioButton.UseVisualStyleBackColor = true;
        // 
        // opt2RadioButton
        // 
        opt2RadioButton.AutoSize = true;
        opt2RadioButton.FlatStyle = FlatStyle.System;
        opt2RadioButton.Location = new Point(15, 439);
        opt2RadioButton.Name = "opt2RadioButton";
        opt2RadioButton.Size = new Size(189, 18);
        opt2RadioButton.TabIndex = 7;
        opt2RadioButton.TabStop = true;
        opt2RadioButton.Text = CeipResources.Opt2Label;
        opt2RadioButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.DialogResult = DialogResult.OK;
        okButton.FlatStyle = FlatStyle.System;
        okButton.Location = new Point(436, 475);
        okButton.Name = "okButton";
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 8;
        okButton.Text = CeipResources.OkButton!;
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.FlatStyle = FlatStyle.System;
        cancelButton.Location = new Point(517, 475);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 9;
        cancelButton.Text = CeipResources.CancelButton!;
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // CeipOptInForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(604, 510);
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(opt2RadioButton);
        Controls.Add(opt1RadioButton);
        Controls.Add(promptLabel);
        Controls.Add(conclusionLabel);
        Controls.Add(whyGroupBox);
        Controls.Add(howGroupBox);
        Controls.Add(descriptionLabel);
        Controls.Add(headingLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Name = "CeipOptInForm"!;
        StartPosition = FormStartPosition.CenterScreen;
        Text = CeipResources.DialogCaption;
        howGroupBox.ResumeLayout(false);
        howGroupBox.PerformLayout();
        whyGroupBox.ResumeLayout(false);
        whyGroupBox.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
