using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Talrono.Components.G1206.ErrorVisualization;

namespace Talrono.Components.G1206.Wizard.BuildingBlocks
{
    /// <summary>
    /// The part of the confirmation page that lists what will be done and, when the page is left
    /// forward, performs the actions of the master and the pages with progress.
    /// </summary>
    public partial class ConfirmationPage
    {
        readonly TextBox _descriptionsBox;
        readonly Label _actionLabel;
        readonly ProgressBar _progressBar;
        readonly ExceptionControl _exceptionControl;

        public ConfirmationPage()
        {
            SuspendLayout();

            _descriptionsBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            _exceptionControl = new ExceptionControl { Dock = DockStyle.Bottom, Height = 90, Visible = false };
            _actionLabel = new Label { Dock = DockStyle.Bottom, Height = 20, AutoEllipsis = true };
            _progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 18, Maximum = 1000 };

            Controls.Add(_descriptionsBox);
            Controls.Add(_exceptionControl);
            Controls.Add(_actionLabel);
            Controls.Add(_progressBar);
            _descriptionsBox.BringToFront();

            ResumeLayout(false);
        }

        /// <summary>
        /// The master first, then the pages in PreviousAndCurrentPages order, like the description
        /// suppliers.
        /// </summary>
        IEnumerable<IActionsSupplier> ActionsSuppliers
        {
            get
            {
                if (Master is IActionsSupplier actionsSupplier)
                    yield return actionsSupplier;

                foreach (var page in PreviousAndCurrentPages)
                {
                    if (page is IActionsSupplier actionsSupplier2)
                        yield return actionsSupplier2;
                }
            }
        }

        protected override void OnShowPage(ShowEventArgs e)
        {
            var lines = new List<string>();
            foreach (var supplier in ConfirmationDescriptionSuppliers)
                lines.AddRange(supplier.ConfirmationDescriptions ?? new string[0]);
            _descriptionsBox.Lines = lines.ToArray();

            _progressBar.Value = 0;
            _actionLabel.Text = string.Empty;
            _exceptionControl.Visible = false;

            base.OnShowPage(e);
        }

        /// <summary>
        /// Leaving the page forward performs the actions; a failed action keeps the wizard on this
        /// page and shows the error.
        /// </summary>
        protected override void OnValidatePage(CancelEventArgs e)
        {
            base.OnValidatePage(e);
            if (e.Cancel)
                return;

            try
            {
                _exceptionControl.Visible = false;
                PerformActions();
            }
            catch (Exception ex)
            {
                _exceptionControl.Exception = ex;
                _exceptionControl.Visible = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Performs every supplied action in priority order and shows the overall progress.
        /// </summary>
        public void PerformActions()
        {
            var actions = new List<IAction>();
            foreach (var supplier in ActionsSuppliers)
                actions.AddRange(supplier.Actions ?? new IAction[0]);

            var array = actions.ToArray();
            PrioritySorter.SortByPriority(array);

            var notification = new ProgressNotification(this, array.Length);
            for (int i = 0; i < array.Length; ++i)
            {
                notification.Start(i, array[i].Description);
                array[i].Perform(notification);
                notification.Progress = 1;
            }
        }

        sealed class ProgressNotification : IActionProgressNotification
        {
            readonly ConfirmationPage _page;
            readonly int _count;
            int _index;
            double _progress;

            public ProgressNotification(ConfirmationPage page, int count)
            {
                _page = page;
                _count = count;
            }

            public void Start(int index, string description)
            {
                _index = index;
                _progress = 0;
                Description = description;
                Show();
            }

            public double Progress
            {
                get { return _progress; }
                set
                {
                    _progress = Math.Max(0, Math.Min(1, value));
                    Show();
                }
            }

            public string Description
            {
                set
                {
                    _page._actionLabel.Text = value;
                    _page._actionLabel.Update();
                }
            }

            void Show()
            {
                var bar = _page._progressBar;
                bar.Value = (int)(bar.Maximum * (_index + _progress) / Math.Max(1, _count));
                bar.Update();
            }
        }
    }
}
