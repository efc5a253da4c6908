/*
 * Dialog that asks how to respond to an available new version and stores the choice in
 * UpdateAnswer. The caller must set Updater before showing it, since Load reads its ProductName
 * and AutomaticallyReenableUpdatesOnManualCheck to fill the title, message and tooltip. The OK
 * button's DialogResult closes the dialog after okButton_Click maps the checked radio button to a
 * NewVersionAvailableAnswer, while Cancel leaves UpdateAnswer unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SELVARIA.Deployment.Updating
{
    internal sealed class UpdatePromptForm : Form
    {
        private UpdateEngineBase updater;
        private NewVersionAvailableAnswer updateAnswer;
        private string okButtonText;

        private IContainer components;
        private RadioButton updateRadioButton;
        private RadioButton remindRadioButton;
        private RadioButton neverRemindRadioButton;
        private Button okButton;
        private Label messageLabel;
        private ToolTip toolTip;
        private Button cancelButton;

        public UpdatePromptForm()
        {
            InitializeComponent();

            // Skipped in the designer so designed fonts stay; at run time the form takes the
            // system message-box font, and the label keeps its own point size and style.
            if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
            {
                Font = SystemFonts.MessageBoxFont;
                messageLabel.Font = new Font(Font.FontFamily, messageLabel.Font.SizeInPoints, messageLabel.Font.Style);
                okButton.Font = new Font(Font, okButton.Font.Style);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UpdateEngineBase Updater
        {
            get
            {
                return updater;
            }
            set
            {
                updater = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NewVersionAvailableAnswer UpdateAnswer
        {
            get
            {
                return updateAnswer;
            }
            set
            {
                updateAnswer = value;
            }
        }

        private void UpdatePromptForm_Load(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            AcceptButton = okButton;
            CancelButton = cancelButton;

            string productName = Updater.ProductName;
            // The designed title and message contain a {0} placeholder that is replaced with the
            // product name.
            Text = string.Format(Text, productName);
            messageLabel.Text = string.Format(messageLabel.Text, productName);

            if (Updater.AutomaticallyReenableUpdatesOnManualCheck)
                toolTip.SetToolTip(neverRemindRadioButton, "Update checks will be turned back on when you check for updates manually.");
            else
                toolTip.SetToolTip(neverRemindRadioButton, "You can still check for updates manually at any time.");

            // The designed caption is saved before UpdateOkButtonText first runs, so choosing a
            // remind option can restore it after "Update" was shown.
            okButtonText = okButton.Text;
            UpdateOkButtonText();
            AdjustWidthToMessage();
        }

        /// <summary>
        /// Only widens: measures each message line and, if the widest exceeds the label, grows the
        /// form by the difference, which the label's left and right anchors pass on to it. For
        /// example, a widest line of 320.4 gives 321 - 294 = 27 extra pixels.
        /// </summary>
        private void AdjustWidthToMessage()
        {
            using (Graphics graphics = CreateGraphics())
            {
                Font font = messageLabel.Font;
                float maxLineWidth = 0f;

                StringReader reader = new StringReader(messageLabel.Text);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    SizeF lineSize = graphics.MeasureString(line, font);
                    maxLineWidth = Math.Max(maxLineWidth, lineSize.Width);
                }

                int extraWidth = (int)Math.Ceiling(maxLineWidth) - messageLabel.Width;
                if (extraWidth > 0)
                    Width += extraWidth;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (updateRadioButton.Checked)
            {
                UpdateAnswer = NewVersionAvailableAnswer.Yes;
                return;
            }
            if (remindRadioButton.Checked)
            {
                UpdateAnswer = NewVersionAvailableAnswer.RemindInTwoWeeks;
                return;
            }
            if (neverRemindRadioButton.Checked)
            {
                UpdateAnswer = NewVersionAvailableAnswer.NeverRemind;
                return;
            }
            // Reached only if none of the three radio buttons is checked.
            throw new InvalidOperationException();
        }

        private void answerRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateOkButtonText();
        }

        private void UpdateOkButtonText()
        {
            if (updateRadioButton.Checked)
                okButton.Text = "Update";
            else
                okButton.Text = okButtonText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// updateRadioButton starts checked, so the OK button reads "Update" on first show, and all
        /// three radio buttons share one CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdatePromptForm));
            okButton = new Button();
            messageLabel = new Label();
            toolTip = new ToolTip(components);
            neverRemindRadioButton = new RadioButton();
            remindRadioButton = new RadioButton();
            updateRadioButton = new RadioButton();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = DialogResult.OK;
            okButton.FlatStyle = FlatStyle.System;
            okButton.Location = new Point(231, 184);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 4;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // messageLabel
            // 
            messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            messageLabel.AutoEllipsis = true;
            messageLabel.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            messageLabel.Location = new Point(12, 9);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(294, 52);
            messageLabel.TabIndex = 5;
            messageLabel.Text = "A new version of {0} is available.\r\nWhat would you like to do?";
            messageLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // toolTip
            // 
            toolTip.AutoPopDelay = 25000;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 100;
            // 
            // neverRemindRadioButton
            // 
            neverRemindRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            neverRemindRadioButton.Image = ImageResources.GetNeverRemindImage();
            neverRemindRadioButton.ImageAlign = ContentAlignment.MiddleLeft;
            neverRemindRadioButton.Location = new Point(28, 127);
            neverRemindRadioButton.MinimumSize = new Size(0, 24);
            neverRemindRadioButton.Name = "neverRemindRadioButton";
            neverRemindRadioButton.Size = new Size(258, 30);
            neverRemindRadioButton.TabIndex = 3;
            neverRemindRadioButton.Text = "Don't remind me";
            neverRemindRadioButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            neverRemindRadioButton.UseVisualStyleBackColor = true;
            neverRemindRadioButton.CheckedChanged += new EventHandler(answerRadioButton_CheckedChanged);
            // 
            // remindRadioButton
            // 
            remindRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            remindRadioButton.Image = ImageResources.GetRemindImage();
            remindRadioButton.ImageAlign = ContentAlignment.MiddleLeft;
            remindRadioButton.Location = new Point(28, 97);
            remindRadioButton.MinimumSize = new Size(0, 24);
            remindRadioButton.Name = "remindRadioButton";
            remindRadioButton.Size = new Size(258, 24);
            remindRadioButton.TabIndex = 1;
            remindRadioButton.Text = "Remind me in two weeks";
            remindRadioButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            remindRadioButton.UseVisualStyleBackColor = true;
            remindRadioButton.CheckedChanged += new EventHandler(answerRadioButton_CheckedChanged);
            // 
            // updateRadioButton
            // 
            updateRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            updateRadioButton.Checked = true;
            updateRadioButton.Image = ImageResources.GetYesImage();
            updateRadioButton.ImageAlign = ContentAlignment.MiddleLeft;
            updateRadioButton.Location = new Point(28, 64);
            updateRadioButton.MinimumSize = new Size(0, 24);
            updateRadioButton.Name = "updateRadioButton";
            updateRadioButton.Size = new Size(258, 24);
            updateRadioButton.TabIndex = 0;
            updateRadioButton.TabStop = true;
            updateRadioButton.Text = "Update now";
            updateRadioButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            updateRadioButton.UseVisualStyleBackColor = true;
            updateRadioButton.CheckedChanged += new EventHandler(answerRadioButton_CheckedChanged);
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Location = new Point(150, 184);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // UpdatePromptForm
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(318, 219);
            Controls.Add(cancelButton);
            Controls.Add(messageLabel);
            Controls.Add(okButton);
            Controls.Add(neverRemindRadioButton);
            Controls.Add(remindRadioButton);
            Controls.Add(updateRadioButton);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "UpdatePromptForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "{0} Update";
            Load += new EventHandler(UpdatePromptForm_Load);
            ResumeLayout(false);
        }
    }
}
