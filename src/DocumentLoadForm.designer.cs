using System;

internal sealed partial class DocumentLoadForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentLoadForm));
        this.OkButton = new System.Windows.Forms.Button();
        this.TitleLabel = new System.Windows.Forms.Label();
        this.SourceTextBox = new System.Windows.Forms.TextBox();
        this.SourceLabel = new System.Windows.Forms.Label();
        this.ButtonPanel = new System.Windows.Forms.Panel();
        this.ClearButton = new System.Windows.Forms.Button();
        this.SaveButton = new System.Windows.Forms.Button();
        this.OpenButton = new System.Windows.Forms.Button();
        this.FetchButton = new System.Windows.Forms.Button();
        this.StatusTextBox = new System.Windows.Forms.TextBox();
        this.StatusLabel = new System.Windows.Forms.Label();
        this.DetailsTextBox = new System.Windows.Forms.TextBox();
        this.DetailsLabel = new System.Windows.Forms.Label();
        this.StatusTimer = new System.Windows.Forms.Timer(this.components);
        this.ButtonPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // OkButton
        // 
        this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.OkButton, StringTable4.airm(-661710140));
        this.OkButton.Name = StringTable4.airm(-661710140);
        // 
        // TitleLabel
        // 
        resources.ApplyResources(this.TitleLabel, StringTable4.airm(-662493099));
        this.TitleLabel.Name = StringTable4.airm(-662493099);
        // 
        // SourceTextBox
        // 
        resources.ApplyResources(this.SourceTextBox, StringTable4.airm(-661710102));
        this.SourceTextBox.Name = StringTable4.airm(-661710102);
        this.SourceTextBox.TextChanged += new System.EventHandler(this.OnSourceTextChanged);
        // 
        // SourceLabel
        // 
        resources.ApplyResources(this.SourceLabel, StringTable4.airm(-661710090));
        this.SourceLabel.Name = StringTable4.airm(-661710090);
        // 
        // ButtonPanel
        // 
        this.ButtonPanel.Controls.Add(this.ClearButton);
        this.ButtonPanel.Controls.Add(this.SaveButton);
        this.ButtonPanel.Controls.Add(this.OkButton);
        this.ButtonPanel.Controls.Add(this.OpenButton);
        resources.ApplyResources(this.ButtonPanel, StringTable4.airm(-661710191));
        this.ButtonPanel.Name = StringTable4.airm(-661710191);
        // 
        // ClearButton
        // 
        resources.ApplyResources(this.ClearButton, StringTable4.airm(-662492992));
        this.ClearButton.Name = StringTable4.airm(-662492992);
        this.ClearButton.Click += new System.EventHandler(this.OnClearClick);
        // 
        // SaveButton
        // 
        resources.ApplyResources(this.SaveButton, StringTable4.airm(-661710169));
        this.SaveButton.Name = StringTable4.airm(-661710169);
        this.SaveButton.Click += new System.EventHandler(this.OnSaveClick);
        // 
        // OpenButton
        // 
        resources.ApplyResources(this.OpenButton, StringTable4.airm(-661710154));
        this.OpenButton.Name = StringTable4.airm(-661710154);
        this.OpenButton.Click += new System.EventHandler(this.OnOpenClick);
        // 
        // FetchButton
        // 
        resources.ApplyResources(this.FetchButton, StringTable4.airm(-661710011));
        this.FetchButton.Name = StringTable4.airm(-661710011);
        this.FetchButton.Click += new System.EventHandler(this.OnFetchClick);
        // 
        // StatusTextBox
        // 
        resources.ApplyResources(this.StatusTextBox, StringTable4.airm(-661709975));
        this.StatusTextBox.Name = StringTable4.airm(-661709975);
        this.StatusTextBox.ReadOnly = true;
        // 
        // StatusLabel
        // 
        resources.ApplyResources(this.StatusLabel, StringTable4.airm(-661709967));
        this.StatusLabel.Name = StringTable4.airm(-661709967);
        // 
        // DetailsTextBox
        // 
        resources.ApplyResources(this.DetailsTextBox, StringTable4.airm(-661710056));
        this.DetailsTextBox.Name = StringTable4.airm(-661710056);
        this.DetailsTextBox.ReadOnly = true;
        // 
        // DetailsLabel
        // 
        resources.ApplyResources(this.DetailsLabel, StringTable4.airm(-661710035));
        this.DetailsLabel.Name = StringTable4.airm(-661710035);
        // 
        // StatusTimer
        // 
        this.StatusTimer.Interval = 1000;
        this.StatusTimer.Tick += new System.EventHandler(this.OnStatusTimerTick);
        // 
        // DocumentLoadForm
        // 
        this.AcceptButton = this.OkButton;
        resources.ApplyResources(this, StringTable4.airm(-662492950));
        this.Controls.Add(this.DetailsTextBox);
        this.Controls.Add(this.DetailsLabel);
        this.Controls.Add(this.StatusTextBox);
        this.Controls.Add(this.StatusLabel);
        this.Controls.Add(this.FetchButton);
        this.Controls.Add(this.ButtonPanel);
        this.Controls.Add(this.SourceTextBox);
        this.Controls.Add(this.SourceLabel);
        this.Controls.Add(this.TitleLabel);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable4.airm(-661710031);
        this.ButtonPanel.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    protected System.Windows.Forms.Panel ButtonPanel;
    protected System.Windows.Forms.Button OkButton;
    protected System.Windows.Forms.Button SaveButton;
    protected System.Windows.Forms.Button OpenButton;
    protected System.Windows.Forms.Button ClearButton;
    protected System.Windows.Forms.Button FetchButton;
    protected System.Windows.Forms.Label TitleLabel;
    protected System.Windows.Forms.Label SourceLabel;
    protected System.Windows.Forms.TextBox SourceTextBox;
    protected System.Windows.Forms.TextBox StatusTextBox;
    protected System.Windows.Forms.Label StatusLabel;
    protected System.Windows.Forms.TextBox DetailsTextBox;
    protected System.Windows.Forms.Label DetailsLabel;
    protected System.Windows.Forms.Timer StatusTimer;
}
