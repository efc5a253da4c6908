/*
 * Shows an exception in a read-only rich text box: a short summary of the message at first, and on
 * request a detailed report with the inner-exception chain, system and application information and
 * the full exception text. Setting Exception or DetailsEnabled rebuilds the summary through
 * UpdateUserInterface and collapses any details. ShowDetailedInformation appends the report below
 * the summary once, guarded by _detailsVisible. The details button opens the report, and the tool
 * strip's copy button puts the whole text on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Talrono.Components.G1206.ErrorVisualization
{
    /// <summary>
    /// Presents the exception.
    /// </summary>
    public class ExceptionControl : UserControl
    {
        #region Initialization

        /// <summary>
        /// True once the detailed report has been appended. UpdateUserInterface clears it, and
        /// ShowDetailedInformation returns early while it is set, so the report is never appended
        /// twice.
        /// </summary>
        bool _detailsVisible;

        public ExceptionControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Exception

        Exception _exception;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Exception Exception
        {
            get
            {
                return _exception;
            }

            set
            {
                // Assigning the same reference does nothing, and any other value, including null,
                // rebuilds the text and collapses the details.
                if (_exception == value)
                    return;

                _exception = value;
                UpdateUserInterface();
            }
        }

        /// <summary>
        /// When false, the details button stays hidden and the summary itself lists the
        /// inner-exception messages.
        /// </summary>
        bool _detailsEnabled = true;

        [DefaultValue(true)]
        public bool DetailsEnabled
        {
            get
            {
                return _detailsEnabled;
            }

            set
            {
                if (_detailsEnabled == value)
                    return;

                _detailsEnabled = value;
                UpdateUserInterface();
            }
        }

        /// <summary>
        /// Requires a non-null Exception. Appends to the summary already in the box instead of
        /// clearing it, and the wait cursor appears only if this takes over 200 ms.
        /// </summary>
        public void ShowDetailedInformation()
        {
            if (_detailsVisible)
                return;

            using (new WaitCursorScope())
            {
                SuspendLayout();
                try
                {
                    DetailsButton.Hide();
                    ToolStrip.Show();

                    // Three line breaks leave blank space between the summary and the report.
                    TextBox.AppendText(Environment.NewLine);
                    TextBox.AppendText(Environment.NewLine);
                    TextBox.AppendText(Environment.NewLine);

                    Font oldFont = TextBox.SelectionFont;
                    // SelectionFont and SelectionColor apply to text appended afterwards, and the
                    // heading is 12 pt in the current font family and character set.
                    TextBox.SelectionFont = new Font(oldFont.FontFamily, 12, FontStyle.Regular, GraphicsUnit.Point, oldFont.GdiCharSet, oldFont.GdiVerticalFont);
                    TextBox.SelectionColor = Color.Red;
                    TextBox.AppendText(DetailStrings.GetErrorHeading());
                    TextBox.AppendText(Environment.NewLine);
                    TextBox.AppendText(Environment.NewLine);

                    AppendSectionTitle(DetailStrings.GetExceptionHeading(), true);
                    TextBox.AppendText(Exception.Message);

                    Exception ie = Exception.InnerException;
                    if (ie != null)
                    {
                        Font oldBoldFont = new Font(oldFont, FontStyle.Bold);
                        // Each inner message gets a bold arrow in front, so an exception with two
                        // inner levels reads Outer→Middle→Inner.
                        while (ie != null)
                        {
                            TextBox.SelectionFont = oldBoldFont;
                            TextBox.AppendText(SR.RightwardsArrow);
                            TextBox.SelectionFont = oldFont;
                            TextBox.AppendText(ie.Message);
                            ie = ie.InnerException;
                        }
                        oldBoldFont.Dispose();
                    }

                    TextBox.AppendText(Environment.NewLine);

                    // The secondary message is centred, and the previous alignment is then
                    // restored for the rest of the text.
                    var oldAlignment = TextBox.SelectionAlignment;
                    TextBox.SelectionAlignment = HorizontalAlignment.Center;
                    TextBox.AppendText(ControlResources.GetSecondaryMessage());
                    TextBox.AppendText(Environment.NewLine);
                    TextBox.SelectionAlignment = oldAlignment;

                    TextBox.AppendText(Environment.NewLine);

                    // Titles that stay on the value's line give lines such as "Title:  value".
                    AppendSectionTitle(DetailStrings.GetSystemHeading(), false);
                    TextBox.AppendText(Environment.OSVersion.ToString());
                    TextBox.AppendText(Environment.NewLine);
                    TextBox.AppendText(Environment.NewLine);

                    AppendSectionTitle(DetailStrings.GetApplicationNameLabel(), false);
                    TextBox.AppendText(Application.ProductName);
                    TextBox.AppendText(Environment.NewLine);

                    AppendSectionTitle(DetailStrings.GetVersionLabel(), false);
                    TextBox.AppendText(Application.ProductVersion);
                    TextBox.AppendText(Environment.NewLine);

                    AppendSectionTitle(DetailStrings.GetCompanyLabel(), false);
                    TextBox.AppendText(Application.CompanyName);
                    TextBox.AppendText(Environment.NewLine);

                    TextBox.AppendText(Environment.NewLine);

                    AppendSectionTitle(DetailStrings.GetStackTraceHeading(), true);
                    // ToString includes the exception type, message, inner exceptions and stack
                    // traces.
                    TextBox.AppendText(_exception.ToString());
                    TextBox.AppendText(Environment.NewLine);

                    // Moves the caret to the start so the box shows the top of the text.
                    ResetTextBoxLocation();

                    // Set only after every append has succeeded.
                    _detailsVisible = true;
                }
                finally
                {
                    ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Writes a bold title followed by a colon. With newLine the font is restored before the
        /// line break; otherwise the two-space separator is still bold and the value after it uses
        /// the restored font.
        /// </summary>
        void AppendSectionTitle(string title, bool newLine)
        {
            Font oldFont = TextBox.SelectionFont;
            TextBox.SelectionFont = new Font(oldFont, FontStyle.Bold);

            TextBox.AppendText(title);
            TextBox.AppendText(SR.ColonSuffix);

            if (newLine)
            {
                TextBox.SelectionFont = oldFont;
                TextBox.AppendText(Environment.NewLine);
            }
            else
            {
                TextBox.AppendText(SR.FieldSeparator);
                TextBox.SelectionFont = oldFont;
            }
        }

        void ResetTextBoxLocation()
        {
            // An empty selection at position 0 also clears any selection the user made.
            TextBox.Select(0, 0);
        }

        /// <summary>
        /// Clears the box and the details flag first. A null exception leaves the box empty with no
        /// button, and the early return still reaches ResumeLayout in the finally block.
        /// </summary>
        void UpdateUserInterface()
        {
            SuspendLayout();
            try
            {
                TextBox.Clear();
                _detailsVisible = false;

                if (_exception == null)
                {
                    DetailsButton.Hide();
                    return;
                }

                // The tool strip with the copy button appears only after details are shown.
                DetailsButton.Visible = _detailsEnabled;
                ToolStrip.Hide();

                Font oldFont = TextBox.SelectionFont;
                // The summary is 10 pt in the current font family and character set.
                TextBox.SelectionFont = new Font(oldFont.FontFamily, 10, FontStyle.Regular, GraphicsUnit.Point, oldFont.GdiCharSet, oldFont.GdiVerticalFont);

                TextBox.AppendText(_exception.Message);

                // With details disabled the report cannot be opened, so the inner messages are
                // chained into the summary with arrows.
                if (!_detailsEnabled)
                {
                    Exception ie = Exception.InnerException;
                    while (ie != null)
                    {
                        TextBox.AppendText(SR.RightwardsArrow);
                        TextBox.AppendText(ie.Message);

                        ie = ie.InnerException;
                    }
                }

                ResetTextBoxLocation();
            }
            finally
            {
                ResumeLayout();
            }
        }

        #endregion

        #region Callbacks

        void ExceptionControl_Load(object sender, EventArgs e)
        {
            // In the designer the text is left untouched.
            if (DesignMode)
                return;

            UpdateUserInterface();
        }

        void ExceptionControl_Details(object sender, EventArgs e)
        {
            ShowDetailedInformation();
        }

        void ExceptionControl_Copy(object sender, EventArgs e)
        {
            using (new WaitCursorScope())
            {
                // The selection is saved and restored, so copying everything does not change what
                // the user had selected.
                int selectionStart = TextBox.SelectionStart;
                int selectionLength = TextBox.SelectionLength;

                TextBox.SelectAll();
                TextBox.Copy();
                TextBox.Select(selectionStart, selectionLength);
            }
        }

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        public override ISite Site
        {
            get
            {
                return base.Site;
            }

            set
            {
                base.Site = value;
                // Hands the new site to ComponentSiteHelper after the base class stores it.
                ComponentSiteHelper.ApplySite(value);
            }
        }

        #endregion

        #region Component Designer generated code

        IContainer components;
        Button DetailsButton;
        RichTextBox TextBox;
        ToolTip DetailsToolTip;
        ToolStripButton CopyButton;
        /// <summary>
        /// Protected, so derived controls can add items to it.
        /// </summary>
        protected ToolStrip ToolStrip;

        /// <summary>
        /// Designer-generated. Layout comes from the resources; the details button calls
        /// ShowDetailedInformation, the copy button calls the copy handler, and Load does the first
        /// rebuild.
        /// </summary>
        void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExceptionControl));
            TextBox = new RichTextBox();
            DetailsToolTip = new ToolTip(components);
            DetailsButton = new Button();
            ToolStrip = new ToolStrip();
            CopyButton = new ToolStripButton();
            ToolStrip.SuspendLayout();
            SuspendLayout();
            // 
            // TextBox
            // 
            TextBox.AutoWordSelection = true;
            TextBox.BackColor = SystemColors.Window;
            TextBox.BorderStyle = BorderStyle.None;
            TextBox.DetectUrls = false;
            resources.ApplyResources(TextBox, "TextBox");
            TextBox.Name = "TextBox";
            TextBox.ReadOnly = true;
            // 
            // DetailsButton
            // 
            resources.ApplyResources(DetailsButton, "DetailsButton");
            DetailsButton.Image = ImageResources.GetErrorIcon();
            DetailsButton.Name = "DetailsButton";
            DetailsToolTip.SetToolTip(DetailsButton, resources.GetString("DetailsButton.ToolTip"));
            DetailsButton.UseVisualStyleBackColor = true;
            DetailsButton.Click += new EventHandler(ExceptionControl_Details);
            // 
            // ToolStrip
            // 
            resources.ApplyResources(ToolStrip, "ToolStrip");
            ToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            ToolStrip.Items.AddRange(new ToolStripItem[] { CopyButton });
            ToolStrip.Name = "ToolStrip";
            // 
            // CopyButton
            // 
            CopyButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            CopyButton.Image = ImageResources.GetCopyIcon();
            CopyButton.Name = "CopyButton";
            resources.ApplyResources(CopyButton, "CopyButton");
            CopyButton.Click += new EventHandler(ExceptionControl_Copy);
            // 
            // ExceptionControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(DetailsButton);
            Controls.Add(TextBox);
            Controls.Add(ToolStrip);
            Name = "ExceptionControl";
            Load += new EventHandler(ExceptionControl_Load);
            ToolStrip.ResumeLayout(false);
            ToolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
