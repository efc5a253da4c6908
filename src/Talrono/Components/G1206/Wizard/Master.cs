/*
 * Hosts a sequence of wizard pages in a Windows Forms dialog. It swaps the current page into a
 * central panel and keeps the banner, sidebar and Back/Next/Cancel buttons in step with that page.
 * Pages form a doubly linked list through their PreviousPage and NextPage links. Navigation goes
 * from MoveNext, MoveBack or MoveTo into ShowPage, which relinks the target page and hands off to
 * ShowPageInternal; that method detaches the old page, attaches the new one, raises its events and
 * restores focus. A nesting counter snapshots the button states during a page change, so button
 * state written by page handlers lands in the snapshot and is applied when the outermost change
 * ends. Button clicks are dropped while a message pump runs inside a busy scope, and window
 * location, state and size can be saved to and loaded from application settings.
 */
using System;

using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Drawing;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;

using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using System.Media;

using Talrono.FX.Math;

namespace Talrono.Components.G1206.Wizard
{
    #region public class Master

    /// <summary>
    /// Provides the ability to create wizard-style UI.
    /// </summary>
    public class Master : Form, IPersistComponentSettings
    {
        /// <summary>
        /// The page now hosted in PagePanel and subscribed to; null until the first page is shown.
        /// Members that read Finished dereference it, so they need it set.
        /// </summary>
        Page currentPage;
        /// <summary>
        /// Layout applied by the last successful UpdateLayout call; UpdateLayout returns early when
        /// asked for this same value.
        /// </summary>
        PageLayout pageLayout;

        /// <summary>
        /// Next button text for normal (non-finish) mode. It is captured once, in OnLoad or on the
        /// first SetOnFinishMode call, and restored when finish mode ends.
        /// </summary>
        string nextButtonNormalText;

        /// <summary>
        /// Logo box width captured in OnLoad; while it is 0, Page_LogoChanged leaves the logo box
        /// width untouched.
        /// </summary>
        int logoDefaultWidth;
        /// <summary>
        /// Wizard-wide logo, shown when the current page has no logo of its own; the constructor
        /// rescales it for DPI at run time.
        /// </summary>
        Image logo = ImageResources.GetFolderIcon();

        /// <summary>
        /// Nesting depth of EnterDisableState calls; as an sbyte it holds at most 127 nested
        /// entries. While it is non-zero, the button properties read and write the saved fields
        /// below instead of the buttons.
        /// </summary>
        sbyte disableCount = 0;

        /// <summary>
        /// Saved Next enabled state; NextEnabled reads and writes it while disabled, and
        /// LeaveDisableState applies it.
        /// </summary>
        bool wasEnabled;

        /// <summary>
        /// Saved Next text during a disable state; set back to null when the outermost disable
        /// state ends.
        /// </summary>
        string nextButtonDefaultText = null;

        /// <summary>
        /// Saved Back enabled state, handled like wasEnabled.
        /// </summary>
        bool wasBackEnabled;

        /// <summary>
        /// Saved Cancel enabled state, handled like wasEnabled.
        /// </summary>
        bool wasCancelEnabled;

        /// <summary>
        /// Count of open BusyScope instances; the three button click handlers ignore clicks while
        /// it is above zero.
        /// </summary>
        int layoutOperationsInProgress = 0;

        /// <summary>
        /// Set by RemovePage when the removed page is the current one. Pages then omits the current
        /// page, and the next ShowPage links the target page around it; ShowPageInternal clears the
        /// flag.
        /// </summary>
        bool deferNotification_pageIsVoid;

        /// <summary>
        /// Wizard-wide sidebar logo, used when the current page supplies none; null hides the
        /// sidebar picture box.
        /// </summary>
        Image sideBarLogo = null;
        /// <summary>
        /// Wizard-wide sidebar background image, used when the current page supplies none.
        /// </summary>
        Image sideBarImage = ImageResources.GetCloseIcon();

        /// <summary>
        /// Disposed in Dispose(bool) when it is not null.
        /// </summary>
        System.ComponentModel.Container components;

        protected MasterPanel WizardTop;
        Label WizardTopLabel;
        Button WizardCancelButton;
        Button WizardBackButton;
        Button WizardNextButton;
        protected PictureBox LogoPictureBox;
        Label WizardTopSeparator;
        Label WizardBottomSeparator;
        Label WizardTopDescription;
        MasterPanel SideBar;
        PictureBox SideBarControl;
        MasterPanel PagePanel;
        protected MasterPanel BottomPanel;
        MasterPanel WizardTopInfo;
        PictureBox wizardTopImage;
        Panel PageHost;
        MasterPanel panel1;

        /// <summary>
        /// Gets/Sets whether the finish button state is manageable.
        /// </summary>
        [DefaultValue(true)]
        [Category("Wizard")]
        public bool ManageButtonsStateOnFinish
        {
            get
            {
                return manageButtonsStateOnFinish;
            }
            set
            {
                manageButtonsStateOnFinish = value;
            }
        }
        /// <summary>
        /// When true, finish mode disables Cancel and Back, and OnClosing skips the close question
        /// for a finished page.
        /// </summary>
        bool manageButtonsStateOnFinish = true;

        /// <summary>
        /// Copied to NextEnabled whenever UpdateWizardFinish finds the current page finished.
        /// </summary>
        bool finishEnabled = true;

        /// <summary>
        /// AllowClose.Ask makes OnClosing ask the user before a cancelling close.
        /// </summary>
        AllowClose allowClose = AllowClose.AlwaysAllow;

        /// <summary>
        /// Filled by MEF composition when a CompositionContainer export is available; AllowDefault
        /// leaves it null otherwise, and then ResetComposedComponents skips satisfying page
        /// imports.
        /// </summary>
        [Import(AllowDefault = true)]
        CompositionContainer compositionContainer = null;

        #region Component settings

        /// <summary>
        /// Controls the persistence of settings.
        /// </summary>
        [Category("Wizard")]
        [DefaultValue(false)]
        public bool SaveSettings
        {
            get
            {
                return saveSettings;
            }
            set
            {
                saveSettings = value;
            }
        }
        /// <summary>
        /// Read in OnLoad: saved window settings are applied at load only when this is true.
        /// </summary>
        bool saveSettings;

        /// <summary>
        /// Source of SettingsKey and of the values used by the load, reset and save methods in the
        /// settings region.
        /// </summary>
        Settings settings = new Settings(); // instantiate default settings

        /// <summary>
        /// A string used to create a key in a .config file (e.g. <b>Wizard1</b> in wizard1.exe.config).
        /// </summary>
        [Category("Wizard")]
        public string SettingsKey
        {
            get
            {
                return settings.SettingsKey;
            }
            set
            {
                settings.SettingsKey = value;
            }
        }
        #endregion

        /// <summary>
        /// Original title label position, saved while the label is shifted left into the space of a
        /// missing title image; null when the label is at its original place.
        /// </summary>
        private Point? pageTitleLocation;

        /// <summary>
        /// Custom confirmation text for AskToClose; null or empty falls back to
        /// ControlResources.GetPrimaryMessage.
        /// </summary>
        string closeMessageText;

        #region Init

        /// <summary>
        /// Initializes the Master class.
        /// </summary>
        public Master()
        {
            InitializeComponent();

            // LicenseManager reports Runtime outside the designer, so the logo is DPI-scaled only
            // in a running application. The form's Graphics supplies the scale factor, the lambda
            // supplies the folder icon for a given scale, and the using block disposes the
            // Graphics.
            if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
            {
                using (var g = this.CreateGraphics())
                    logo = DpiScaling.ScaleImage(logo, DpiScaling.GetScaleFactor(g), scale => ImageResources.GetFolderIcon());
            }
        }

        #endregion

        #region Events

        #region BackClicked

        /// <summary>
        /// Key for the BackClicked handlers in the Component.Events list. Because it is static, one
        /// key serves all instances, while each form keeps its own handler list.
        /// </summary>
        static readonly object backClickedEvent = new object();

        /// <summary>
        /// Adds a handler invoked when the Back button is clicked. This event cannot be cancelled.
        /// </summary>
        internal void AddBackClickedHandler(EventHandler value)
        {
            Events.AddHandler(backClickedEvent, value);
        }

        /// <summary>
        /// Removes a handler invoked when the Back button is clicked.
        /// </summary>
        internal void RemoveBackClickedHandler(EventHandler value)
        {
            Events.RemoveHandler(backClickedEvent, value);
        }

        /// <summary>
        /// Raises the BackClicked notification.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
        protected virtual void OnBackClicked(EventArgs e)
        {
            // Handlers are looked up by key on each call, so a handler added after construction is
            // still invoked; with none registered nothing happens. The Back button click itself
            // only raises this notification, so navigation happens only if a handler moves the
            // wizard.
            EventHandler handler = (EventHandler)(Events[backClickedEvent]);
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region NextClicked

        /// <summary>
        /// Key for NextClicked handlers, used like backClickedEvent.
        /// </summary>
        static readonly object nextClickedEvent = new object();

        /// <summary>
        /// Adds a handler invoked when the Next button is clicked. This event cannot be cancelled.
        /// </summary>
        internal void AddNextClickedHandler(EventHandler value)
        {
            Events.AddHandler(nextClickedEvent, value);
        }

        /// <summary>
        /// Removes a handler invoked when the Next button is clicked.
        /// </summary>
        internal void RemoveNextClickedHandler(EventHandler value)
        {
            Events.RemoveHandler(nextClickedEvent, value);
        }

        /// <summary>
        /// Raises the NextClicked notification.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
        protected virtual void OnNextClicked(EventArgs e)
        {
            // Raised by the Next button and the browser-forward command while the page is not
            // finished; moving on is left to handlers, for example through MoveNext.
            EventHandler handler = (EventHandler)(Events[nextClickedEvent]);
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region FinishClicked

        /// <summary>
        /// Key for FinishClicked handlers, used like backClickedEvent.
        /// </summary>
        static readonly object finishClickedEvent = new object();

        /// <summary>
        /// Adds a handler invoked when the Finish button is clicked. This event cannot be cancelled.
        /// </summary>
        internal void AddFinishClickedHandler(EventHandler value)
        {
            Events.AddHandler(finishClickedEvent, value);
        }

        /// <summary>
        /// Removes a handler invoked when the Finish button is clicked.
        /// </summary>
        internal void RemoveFinishClickedHandler(EventHandler value)
        {
            Events.RemoveHandler(finishClickedEvent, value);
        }

        /// <summary>
        /// Raises the FinishClicked notification.
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
        protected virtual void OnFinishClicked(EventArgs e)
        {
            // Raised by the Next button or the browser-forward command on a finished page, and by
            // MakeFinish.
            EventHandler handler = (EventHandler)(Events[finishClickedEvent]);
            if (handler != null)
                handler(this, e);
        }

        #endregion
        #endregion

        #region Public Properties

        #region CurrentPage

        /// <summary>
        /// Gets/Sets the current page of the wizard.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Page CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                // Assigning goes through ShowPage as a Jump, so no PreviousPage/NextPage links are
                // changed and the page is shown as it is linked.
                ShowPage(value, PageDirection.Jump);
            }
        }

        #endregion

        #region Context

        /// <summary>
        /// Gets a reference to the IDictionary implementation used to share state between pages.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDictionary Context
        {
            get
            {
                // Created on first read; ClearContext empties it without creating it.
                if (context == null)
                {
                    context = new Hashtable();
                }
                return context;
            }
        }
        Hashtable context = null;

        #endregion

        #region Title

        /// <summary>
        /// Gets/Sets the caption of the wizard.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Title
        {
            get
            {
                return WizardTopLabel.Text;
            }
            set
            {
                WizardTopLabel.Text = value;
            }
        }

        #endregion

        #region Banner

        #region Logo

        /// <summary>
        /// Gets/Sets the image that is displayed in the upper-right corner of the wizard
        /// </summary>
        [Category("Wizard")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets/Sets the image that is displayed in the upper-right corner of the wizard")]
        public Image Logo
        {
            get
            {
                return logo;
            }
            set
            {
                // The same reference is ignored; otherwise the logo box is refreshed, and a logo
                // on the current page still takes precedence.
                if (value == logo)
                    return;

                logo = value;
                Page_LogoChanged(null, EventArgs.Empty);
            }
        }

        #endregion

        #region SideBar

        #region Logo

        /// <summary>
        /// Gets/Sets the image that is displayed along the left side of the wizard,
        /// seen only on Exterior pages
        /// </summary>
        [Category("Wizard")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets/Sets the image that is displayed along the left side of the wizard, seen only on Exterior pages")]
        public Image SideBarLogo
        {
            get { return sideBarLogo; }
            set
            {
                // The same reference is ignored; otherwise the sidebar picture box is refreshed,
                // with the current page's sidebar logo still taking precedence.
                if (value == sideBarLogo)
                    return;

                sideBarLogo = value;
                Page_SideBarLogoChanged(null, EventArgs.Empty);
            }
        }

        #region SideBarLogoVisible

        /// <summary>
        /// Gets/Sets whether the sidebar logo will be visible
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Используйте свойство SideBarLogo", false)]
        public bool SideBarLogoVisible
        {
            get { return SideBarLogo != null; }
            // Setting true has no effect; only false clears the sidebar logo.
            set { if (!value) SideBarLogo = null; }
        }

        #endregion

        #endregion

        #region Image

        /// <summary>
        /// Gets/Sets the image that is displayed along the left side of the wizard,
        /// seen only on Exterior pages
        /// </summary>
        [Category("Wizard")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets/Sets the image that is displayed along the left side of the wizard, seen only on Exterior pages")]
        public Image SideBarImage
        {
            get { return sideBarImage; }
            set
            {
                // The same reference is ignored; otherwise the sidebar background is refreshed,
                // with the current page's image still taking precedence.
                if (value == sideBarImage)
                    return;

                sideBarImage = value;
                Page_SideBarImageChanged(null, EventArgs.Empty);
            }
        }

        #region SideBarImageVisible

        /// <summary>
        /// Gets/Sets whether the sidebar image will be visible
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Используйте свойство SideBarImage", false)]
        public bool SideBarImageVisible
        {
            get { return SideBarImage != null; }
            // Setting true has no effect; only false clears the sidebar image.
            set { if (!value) SideBarImage = null; }
        }

        #endregion
        #endregion

        #endregion

        #endregion

        #region Buttons

        #region BackEnabled

        /// <summary>
        /// Gets/Sets whether the back button will be enabled
        /// </summary>
        [Browsable(true)]
        [Category("Wizard")]
        [Description("Gets/Sets whether the back button will be enabled")]
        [DefaultValue(true)]
        public bool BackEnabled
        {
            get
            {
                // While a page change holds the disable state, the saved value is reported and
                // updated instead of the button, so LeaveDisableState later applies the last value
                // written.
                return IsInDisabledState() ? wasBackEnabled : WizardBackButton.Enabled;
            }
            set
            {
                if (IsInDisabledState())
                    wasBackEnabled = value;
                else
                    WizardBackButton.Enabled = value;
            }
        }

        #endregion

        #region CancelEnabled

        /// <summary>
        /// Gets/Sets whether the cancel button will be enabled
        /// </summary>
        [Browsable(false)]
        [Category("Wizard")]
        [Description("Gets/Sets whether the cancel button will be enabled")]
        [DefaultValue(true)]
        public bool CancelEnabled
        {
            get
            {
                // Same redirection to the snapshot as BackEnabled, for the Cancel button.
                return IsInDisabledState() ? wasCancelEnabled : WizardCancelButton.Enabled;
            }
            set
            {
                if (IsInDisabledState())
                    wasCancelEnabled = value;
                else
                    WizardCancelButton.Enabled = value;
            }
        }

        #endregion

        #region NextEnabled

        /// <summary>
        /// Only the outermost entry snapshots Next enabled state and text, Back and Cancel; nested
        /// entries only deepen the count. Each call needs a matching LeaveDisableState, as in the
        /// finally blocks of MoveNext and ShowPageInternal and in the Page_NextPage/PauseLayout
        /// pair.
        /// </summary>
        void EnterDisableState()
        {
            if (disableCount == 0)
            {
                wasEnabled = WizardNextButton.Enabled;
                nextButtonDefaultText = WizardNextButton.Text;

                wasBackEnabled = WizardBackButton.Enabled;
                wasCancelEnabled = WizardCancelButton.Enabled;
            }

            disableCount++;
        }

        void LeaveDisableState()
        {
            // The count is decremented first, so only the call that brings it back to zero writes
            // the snapshot to the buttons. Example: Enter, Enter, Leave, Leave writes the buttons
            // once, on the second Leave.
            disableCount--;

            if (disableCount == 0)
            {
                // The text is changed between the two enable steps. A Next button that ends
                // disabled is disabled before its text changes, and one that ends enabled is
                // enabled only after.
                if (!wasEnabled)
                    WizardNextButton.Enabled = false;

                WizardNextButton.Text = nextButtonDefaultText;

                if (wasEnabled)
                    WizardNextButton.Enabled = true;

                // Null marks that no snapshot text is pending.
                nextButtonDefaultText = null;

                WizardBackButton.Enabled = wasBackEnabled;
                WizardCancelButton.Enabled = wasCancelEnabled;
            }
        }

        bool IsInDisabledState()
        {
            return disableCount != 0;
        }

        string GetNextButtonText()
        {
            // Reports the pending snapshot text while disabled, so SetOnFinishMode captures the
            // text that will be applied rather than the button's current text.
            return IsInDisabledState() ? nextButtonDefaultText : WizardNextButton.Text;
        }

        void SetTemporaryNextButtonText(string value)
        {
            // Like the enabled properties, this writes to the snapshot while disabled, so
            // LeaveDisableState applies the text later.
            if (IsInDisabledState())
                nextButtonDefaultText = value;
            else
                WizardNextButton.Text = value;
        }

        /// <summary>
        /// Gets/Sets whether the next button will be enabled
        /// </summary>
        [Browsable(false)]
        [Category("Wizard")]
        [Description("Gets/Sets whether the next button will be enabled")]
        [DefaultValue(true)]
        public bool NextEnabled
        {
            get
            {
                // Same redirection to the snapshot as BackEnabled, for the Next button.
                return IsInDisabledState() ? wasEnabled : WizardNextButton.Enabled;
            }
            set
            {
                if (IsInDisabledState())
                    wasEnabled = value;
                else
                    WizardNextButton.Enabled = value;
            }
        }

        #endregion

        #region FinishEnabled

        /// <summary>
        /// Gets/Sets whether the finish button will be enabled
        /// </summary>
        [Browsable(false)]
        [Category("Wizard")]
        [Description("Gets/Sets whether the finish button will be enabled")]
        [DefaultValue(true)]
        public bool FinishEnabled
        {
            get
            {
                // Not applied to the button here; UpdateWizardFinish copies it to NextEnabled when
                // the page is finished.
                return finishEnabled;
            }
            set
            {
                finishEnabled = value;
            }
        }

        #endregion

        #endregion

        #region PageLayout

        /// <summary>
        /// Gets/Sets the layout of the current wizard page
        /// </summary>
        [Browsable(true)]
        [Category("Design")]
        [Description("Allows you to switch the design-time view from page layout to another")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageLayout PageLayout
        {
            get
            {
                return pageLayout;
            }
            set
            {
                // Outside design mode, assignments are ignored.
                if (!DesignMode)
                    return; // design-time view switching only

                pageLayout = value;
                UpdateLayout(pageLayout);
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Marks a layout operation for its lifetime. Construction increments the form's counter
        /// and Dispose decrements it; used in a using block, the count drops even when the body
        /// throws.
        /// </summary>
        internal sealed class BusyScope : IDisposable
        {
            Master wizard;

            public BusyScope(Master wizard)
            {
                this.wizard = wizard;
                wizard.layoutOperationsInProgress++;
            }

            public void Dispose()
            {
                wizard.layoutOperationsInProgress--;
                // Clearing the reference makes a second Dispose fail instead of decrementing the
                // counter twice.
                wizard = null;
            }
        }

        bool IsLayoutOperationInProgress()
        {
            return layoutOperationsInProgress > 0;
        }

        /// <summary>
        /// Pumps pending window messages while a BusyScope is open, so Back/Next/Cancel clicks
        /// queued during a page change reach their handlers but are dropped.
        /// </summary>
        void SuspendPageResizeOperation()
        {
            using (new BusyScope(this))
                Application.DoEvents();
        }

        /// <summary>
        /// Moves to the next page of the wizard
        /// </summary>
        public void MoveNext()
        {
            // With no current page the call does nothing.
            if (currentPage != null)
            {
                // Records whether a disable state was already open, for example when called from
                // inside a page's show handlers; only a top-level call pumps pending messages
                // before starting.
                bool allowed = IsInDisabledState();
                EnterDisableState();
                if (!allowed)
                    SuspendPageResizeOperation();
                try
                {
                    using (new WaitCursorScope())
                    {
                        // The page may refuse to be left; then nothing changes, and the finally
                        // block still restores the button snapshot.
                        if (currentPage.CanLeavePage())
                        {
                            Page nextPage = currentPage.EffectiveNextPage;
                            // A null EffectiveNextPage means there is nowhere to go; the exception
                            // passes through the finally block, which restores the button
                            // snapshot.
                            if (nextPage == null)
                                throw new InvalidOperationException("Error_ThereIsNoPageForNextMove");
                            ShowPage(nextPage, PageDirection.NextPage);
                        }
                    }
                }
                finally
                {
                    LeaveDisableState();
                }
            }
        }

        /// <summary>
        /// Fires when the first page of the wizard is reached and you try to move past it.
        /// </summary>
        protected virtual void OnBackOut()
        {
            // Default reaction when MoveBack is called on a page without a predecessor; derived
            // forms override it to handle backing out of the first page.
            throw new InvalidOperationException("Error_BackOutNotImplemented");
        }

        /// <summary>
        /// Moves back one page of the wizard, or results in BackOut event firing if the the 1st page is displayed
        /// </summary>
        public void MoveBack()
        {
            if (currentPage != null)
            {
                // Unlike MoveNext, this does not consult CanLeavePage or open a disable state; it
                // follows the current page's PreviousPage link directly.
                Page previousPage = currentPage.PreviousPage;
                if (previousPage == null)
                    OnBackOut(); // first page
                else
                    ShowPage(previousPage, PageDirection.PreviousPage);
            }
        }

        /// <summary>
        /// Raises the finish notification when the current page is finished.
        /// </summary>
        public void MakeFinish()
        {
            // Finished reads CurrentPage, so a current page is required; an unfinished page makes
            // this throw.
            if (!Finished)
                throw new InvalidOperationException();

            OnFinishClicked(EventArgs.Empty);
        }

        /// <summary>
        /// Skips a page chosen using <see cref="PageDirection">page direction</see>.
        /// </summary>
        public void Skip(PageDirection pageDirection)
        {
            // Jump has no case and does nothing. PreviousPage moves only when a predecessor
            // exists, so Skip never reaches OnBackOut, unlike MoveBack.
            switch (pageDirection)
            {
                case PageDirection.InitialPage:
                case PageDirection.NextPage:
                    MoveNext();
                    break;

                case PageDirection.PreviousPage:
                    if (CurrentPage.PreviousPage != null)
                        MoveBack();
                    break;
            }
        }

        /// <summary>
        /// Moves the wizard to a specified page.
        /// </summary>
        /// <param name="page">The page to move to.</param>
        public void MoveTo(Page page)
        {
            // Jump leaves all page links as they are.
            ShowPage(page, PageDirection.Jump);
        }

        /// <summary>
        /// Moves the wizard to a specified page.
        /// </summary>
        /// <param name="name">The page to move to.</param>
        public void MoveTo(string name)
        {
            // Looks the page up among Pages by Name; a null or empty name throws from
            // FindPageByName.
            MoveTo(GetPage(name));
        }

        /// <summary>
        /// Moves the wizard to a specified page.
        /// </summary>
        /// <param name="type">The type that specifies a type of the page to move to.</param>
        public void MoveTo(Type type)
        {
            // Picks the first page in Pages that is an instance of the type, subclasses included.
            MoveTo(GetPage(type));
        }

        #region Pages

        /// <summary>
        /// Gets/Sets an array of wizard&apos;s pages.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Page[] Pages
        {
            get
            {
                // Walks outward from the current page: its PreviousPages, then itself, then its
                // NextPages. With no current page the array is empty.
                var pageList = new List<Page>();

                if (currentPage != null)
                {
                    pageList.AddRange(currentPage.PreviousPages);
                    // A current page removed by RemovePage stays current until the next ShowPage,
                    // but it is left out here.
                    if (!deferNotification_pageIsVoid)
                        pageList.Add(currentPage);
                    pageList.AddRange(currentPage.NextPages);
                }

                return pageList.ToArray();
            }
            set
            {
                // An empty array changes no links.
                if (value.Length == 0)
                    return;

                Page currentPage = value[0];
                Page prevPage = null;

                // Links the array into a doubly linked list; the local currentPage shadows the
                // field, so the form's current page is not changed. Example: [A, B, C] gives
                // A(prev null, next B) and B(prev A, next C), and after the loop C(prev B, next
                // null); a single page gets both links null.
                for (int i = 1; i < value.Length; ++i)
                {
                    Page nextPage = value[i];

                    currentPage.NextPage = nextPage;
                    currentPage.PreviousPage = prevPage;

                    prevPage = currentPage;
                    currentPage = nextPage;
                }

                {
                    currentPage.PreviousPage = prevPage;
                    currentPage.NextPage = null;
                }
            }
        }

        internal static Page FindPageByName(Page[] pages, string name)
        {
            // Null or empty names throw; otherwise the first page whose Name matches exactly
            // (ordinal, case-sensitive) is returned, or null.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Error_PageNameIsNull", "name");

            foreach (Page i in pages)
            {
                if (i.Name == name)
                    return i;
            }
            return null;
        }

        internal static Page FindPageByType(Page[] pages, Type type)
        {
            foreach (Page i in pages)
            {
                // IsInstanceOfType also matches subclasses, so the first page assignable to the
                // type is returned.
                if (type.IsInstanceOfType(i))
                    return i;
            }
            return null;
        }

        internal static Page[] FilterPagesByType(Page[] pages, Type type)
        {
            // Keeps the input order; with no match the result is an empty array.
            ArrayList pl = new ArrayList();
            foreach (Page i in pages)
            {
                if (type.IsInstanceOfType(i))
                {
                    pl.Add(i);
                }
            }
            return (Page[])pl.ToArray(typeof(Page));
        }

        /// <summary>
        /// Returns the instance of the page specified by its name.
        /// </summary>
        public Page GetPage(string name)
        {
            // Pages is rebuilt from the links on every call.
            return FindPageByName(Pages, name);
        }

        /// <summary>
        /// Returns the instance of the page specified by its type.
        /// </summary>
        public Page GetPage(Type type)
        {
            return FindPageByType(Pages, type);
        }

        /// <summary>
        /// Returns the instance of the page specified by its type.
        /// </summary>
        public T GetPage<T>() where T : Page
        {
            return (T)FindPageByType(Pages, typeof(T));
        }

        /// <summary>
        /// Assigns a linked list of pages to the wizard and determines the initial page of the wizard.
        /// </summary>
        public void SetSequence(params Page[] pages)
        {
            // Empty input throws here. Null entries are dropped afterwards, so a sequence of only
            // nulls leaves the list empty, and page_list[0] throws ArgumentOutOfRangeException.
            if (pages.Length == 0)
                throw new ArgumentException("Error_EmptyPageSequenceInSetSeqMethod", "pages");

            var page_list = new List<Page>(pages);

            page_list.RemoveAll(page => page == null);

            // Relinks the pages in order, then shows the first one as InitialPage; ShowPage
            // changes no links for that direction.
            Pages = page_list.ToArray();

            ShowPage(page_list[0], PageDirection.InitialPage);
        }

        #region Reset

        /// <summary>
        /// Resets the internal state of the specified list of pages.
        /// You do not normally need to call this method
        /// unless you reuse the same pages.
        /// </summary>
        public static void Reset(Page[] pages)
        {
            // Each page resets itself through NotifyPageReset.
            foreach (Page item in pages)
                item.NotifyPageReset();
        }

        void UpdateBackLayout()
        {
            // Back is enabled only when there is a current page and it has a predecessor.
            BackEnabled = (CurrentPage != null) && (CurrentPage.PreviousPage != null);
        }

        /// <summary>
        /// Clears the context.
        /// </summary>
        public void ClearContext()
        {
            if (context != null)
                context.Clear();
        }

        /// <summary>
        /// Resets the internal state of the wizard.
        /// You do not normally need to call this method
        /// unless you reuse the same wizard.
        /// </summary>
        public void Reset()
        {
            // Resets every page reachable from the current one, empties the shared context, and
            // re-enables Cancel and Next; Back follows the current page's predecessor link. The
            // current page itself does not change.
            Reset(Pages);
            ClearContext();
            CancelEnabled = true;
            NextEnabled = true;
            UpdateBackLayout();
        }

        #endregion

        #region RemovePage

        /// <summary>
        /// Removes the page from pages collection and disconnects it.
        /// </summary>
        /// <param name="page">The page to remove.</param>
        public bool RemovePage(Page page)
        {
            // Rebuilds the list from the links, removes the page and relinks the rest, so its
            // neighbours point at each other. Example: removing B from A-B-C leaves A-C, while B
            // keeps its own links, which ShowPage uses to route around B when B was current.
            var page_list = new List<Page>(Pages);

            if (!page_list.Remove(page))
                return false;

            Pages = page_list.ToArray();

            // A removed current page stays displayed; the flag tells Pages and the next ShowPage
            // to treat it as gone.
            if (page == currentPage)
                deferNotification_pageIsVoid = true;

            return true;
        }

        #endregion

        #endregion

        /// <summary>
        /// Gets/Sets the kind of closing allowed.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard")]
        [DefaultValue(AllowClose.AlwaysAllow)]
        [Description("Gets/Sets the kind of closing allowed")]
        public AllowClose AllowClose
        {
            get
            {
                return allowClose;
            }
            set
            {
                allowClose = value;
            }
        }

        /// <summary>
        /// Получить/установить текст сообщения при закрытии мастера.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard")]
        [DefaultValue(null)]
        [Description("Получить/установить текст сообщения при закрытии мастера")]
        public string CloseMessageText
        {
            get
            {
                return closeMessageText;
            }
            set
            {
                closeMessageText = value;
            }
        }

        string GetPageCloseMessageText()
        {
            // Falls back to the resource message when no custom text is set.
            if (string.IsNullOrEmpty(closeMessageText))
                return ControlResources.GetPrimaryMessage();
            else
                return closeMessageText;
        }

        /// <summary>
        /// Resets the wizard and shows the specified page.
        /// </summary>
        /// <param name="page">The page to show.</param>
        public void Restart(Page page)
        {
            // Resets pages, context and buttons, then shows the page as a Jump through
            // CurrentPage.
            Reset();
            CurrentPage = page;
        }

        /// <summary>
        /// Begins ASAP restart process of this form.
        /// </summary>
        public virtual void Restart()
        {
            // Disposes this form first, then asks Windows Forms to relaunch the application; a
            // NotSupportedException from Application.Restart is ignored. The process then exits
            // with code 1 in both cases.
            Dispose();

            try
            {
                Application.Restart();
            }
            catch (NotSupportedException) { }

            Environment.Exit(1);
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// You can set Finished property manually on the current page using this property.
        /// </summary>
        [Browsable(false)]
        protected bool Finished
        {
            get
            {
                // Reads the current page's flag, so CurrentPage must not be null.
                return CurrentPage.Finished;
            }
            set
            {
                CurrentPage.Finished = value;
            }
        }

        #endregion

        #region Methods & Events

        bool WillCancel()
        {
            // None or Cancel counts as a cancelling close; any other result, such as OK, counts as
            // a close with a set dialog result.
            return ((DialogResult == DialogResult.None) || (DialogResult == DialogResult.Cancel));
        }

        #region Controls

        void ResetComposedComponents(Page page)
        {
            // Runs once per page: GetIsShown guards it, so imports and page components are
            // composed only before the first showing. A null page is skipped.
            if (page != null && !page.GetIsShown())
            {
                if (compositionContainer != null)
                    compositionContainer.SatisfyImportsOnce(page);

                page.SetIsShown(true);
                page.ComposePageComponents();
            }
        }

        void ShowPage(Page page, PageDirection direction)
        {
            // Composition happens before relinking and before the page's show events, so imported
            // parts are already available to its handlers.
            ResetComposedComponents(page);

            if (currentPage != null)
            {
                switch (direction)
                {
                    // Forward navigation records where the user came from. If the current page was
                    // removed, that page's own predecessor is used instead; if there is none, the
                    // page is told this is the InitialPage. Example: A-B-C with B current and
                    // removed, moving to C sets C.PreviousPage to A.
                    case PageDirection.NextPage:
                        Page prevPage = deferNotification_pageIsVoid ? currentPage.PreviousPage : currentPage;
                        if (prevPage == null)
                            direction = PageDirection.InitialPage; // correct direction 
                        page.PreviousPage = prevPage;
                        break;

                    case PageDirection.PreviousPage:
                        // Backward navigation lets the target page lead forward to the page just
                        // left; if that page was removed, it leads to that page's effective
                        // successor instead.
                        page.NextPage = deferNotification_pageIsVoid ? currentPage.EffectiveNextPage : currentPage;
                        break;
                }
            }

            bool finish;

            // UpdateWizardFinish runs here only if ShowPageInternal did not already run it.
            ShowPageInternal(page, direction, out finish);

            if (!finish)
                UpdateWizardFinish();
            // Closes a disable state opened by Page_NextPage during the show, if one is still
            // open.
            PauseLayout();
        }

        void ShowPageInternal(Page page, PageDirection direction, out bool terminateUpdated)
        {
            // This is set to true only when this call refreshed titles, layout and finish state
            // itself; a nested navigation from the page's show handler leaves it false.
            terminateUpdated = false;

            Page prevShownPage;

            if (currentPage != null)
            {
                // The old page's notifications are unhooked before the switch, so its later
                // changes no longer reach the banner or buttons; the new page is hooked to the
                // same handlers below.
                currentPage.PageTitleChanged -= this.Page_ChangeTitle;
                currentPage.PageTitleImageChanged -= this.Page_ChangeTitleImage;
                currentPage.PageDescriptionChanged -= this.Page_ChangeDescription;
                currentPage.NextPageChanged -= this.Page_NextPage;
                currentPage.PreviousPageChanged -= this.Page_PreviousPage;
                currentPage.PageLayoutChanged -= this.Page_ChangePageLayout;
                currentPage.LogoChanged -= this.Page_LogoChanged;
                currentPage.SideBarLogoChanged -= this.Page_SideBarLogoChanged;
                currentPage.SideBarImageChanged -= this.Page_SideBarImageChanged;

                prevShownPage = currentPage;

                // The old page stays in PagePanel until the new one is visible, except in the
                // covering-panel case below, so the panel is not left empty in between.
                currentPage.DetachMaster();
            }
            else
                prevShownPage = null;

            currentPage = page;
            // Any pending removal refers to the page just left, so the flag is cleared.
            deferNotification_pageIsVoid = false;

            bool page_activated = false;

            if (currentPage != null)
            {
                currentPage.AttachMaster(this);

                currentPage.PageTitleChanged += this.Page_ChangeTitle;
                currentPage.PageTitleImageChanged += this.Page_ChangeTitleImage;
                currentPage.PageDescriptionChanged += this.Page_ChangeDescription;
                currentPage.NextPageChanged += this.Page_NextPage;
                currentPage.PreviousPageChanged += this.Page_PreviousPage;
                currentPage.PageLayoutChanged += this.Page_ChangePageLayout;
                currentPage.LogoChanged += this.Page_LogoChanged;
                currentPage.SideBarLogoChanged += this.Page_SideBarLogoChanged;
                currentPage.SideBarImageChanged += this.Page_SideBarImageChanged;

                // Opens a disable state, so Back/Next/Cancel writes made below and by the page's
                // show handlers go to the snapshot; the finally block applies them together.
                EnterDisableState();
                try
                {
                    // set dynamic display elements

                    var eventArgs = EventArgs.Empty;

                    currentPage.Dock = DockStyle.Fill;

                    // Back/Next and the sidebar are set up before the page's show event, which may
                    // change them again.
                    Page_PreviousPage(null, eventArgs);
                    Page_NextPage(null, eventArgs);
                    Page_SideBarLogoChanged(null, eventArgs);
                    Page_SideBarImageChanged(null, eventArgs);

                    // The page is added hidden and behind the other controls, so it is not painted
                    // before its titles and layout are ready.
                    currentPage.Visible = false;
                    PagePanel.Controls.Add(currentPage);
                    currentPage.SendToBack();

                    // RaiseShowPage may navigate again from inside this call. If currentPage
                    // has changed afterwards, the nested ShowPageInternal has already set up
                    // titles, layout, focus and the shown notification, so all of that is skipped
                    // here.
                    var prevCurrentPage = currentPage;
                    using (new WaitCursorScope())
                        currentPage.RaiseShowPage(new Page.ShowEventArgs(direction));

                    if (currentPage != prevCurrentPage)
                        page_activated = true;

                    if (!page_activated)
                    {
                        Page_ChangeTitle(null, eventArgs);
                        Page_ChangeDescription(null, eventArgs);
                        Page_ChangeTitleImage(null, eventArgs);
                        Page_LogoChanged(null, eventArgs);

                        // Going back from an Exterior page to an Interior one triggers the
                        // covering panel below.
                        var needsLayoutFiasco = prevShownPage != null &&
                            direction == PageDirection.PreviousPage &&
                            prevShownPage.PageLayout == PageLayout.Exterior &&
                            currentPage.PageLayout == PageLayout.Interior;

                        Panel fiascoBreaker = null;

                        // A panel in the new page's back colour covers PagePanel while the old
                        // page is removed and the layout switches. It is taken away only after
                        // Update has painted the new page.
                        if (needsLayoutFiasco)
                        {
                            // Fiasco breaker.
                            fiascoBreaker = new Panel();
                            fiascoBreaker.Dock = DockStyle.Fill;
                            fiascoBreaker.BackColor = currentPage.BackColor;
                            PagePanel.Controls.Add(fiascoBreaker);
                            fiascoBreaker.BringToFront();
                            PagePanel.Controls.Remove(prevShownPage);
                        }

                        // Applies the new page's layout; UpdateLayout hides and re-shows the
                        // current page itself.
                        Page_ChangePageLayout(null, eventArgs);

                        currentPage.Visible = true;

                        if (fiascoBreaker != null)
                            currentPage.Update();

                        currentPage.BringToFront();

                        if (fiascoBreaker != null)
                        {
                            PagePanel.Controls.Remove(fiascoBreaker);
                            fiascoBreaker.Dispose();
                        }

                        // Finish state is applied inside the disable state, so LeaveDisableState
                        // writes the final Next text and enabled state once.
                        UpdateWizardFinish();

                        terminateUpdated = true;

                    }
                }
                finally
                {
                    LeaveDisableState();
                    // Closes any disable state opened by Page_NextPage during this show, after the
                    // one this method opened.
                    PauseLayout();
                }
            }

            // Also reached when a nested navigation swapped pages, since prevShownPage is the page
            // this call replaced.
            if (prevShownPage != null)
            {
                PagePanel.Controls.Remove(prevShownPage);
            }

            // Focus and the shown notification are handled only by a call that saw no nested
            // navigation, and only when a page is current.
            if (!page_activated && currentPage != null)
            {
                // AutoSelectPageControl chooses between the page's first tab-stop control (or the
                // page itself) and the Next button.
                if (currentPage.AutoSelectPageControl)
                {
                    // Select the first page control if available.
                    // If no such control exists when select the page itself.

                    if (!currentPage.SelectNextControl(currentPage, true, true, true, false))
                        currentPage.Select();
                }
                else
                {
                    // Goto the "Next" button by default.

                    BottomPanel.Select();
                    // BottomPanel is selected first, then the Next button inside it.
                    WizardNextButton.Select();
                }

                // RaisePageShown runs after pending messages have been pumped, with button clicks
                // ignored during the pump.
                using (new WaitCursorScope())
                {
                    if (!page_activated)
                        SuspendPageResizeOperation();
                    currentPage.RaisePageShown(new Page.ShowEventArgs(direction));
                }
            }
        }

        void Page_ChangeTitle(object sender, EventArgs e)
        {
            // The sender is ignored; the banner always reads the current page.
            Title = currentPage.PageTitle;
        }

        void Page_ChangeTitleImage(object sender, EventArgs e)
        {
            // The title image box is hidden when there is no image.
            wizardTopImage.Image = (currentPage != null) ? currentPage.PageTitleImage : null;
            EnsureVisibility(wizardTopImage);

            #region Locate WizardTopLabel
            // At run time a missing title image moves the title label left to the image box's X,
            // saving its original location once; when an image returns, the saved location is
            // restored. Example: label at X 60 and image at X 10; no image moves the label to 10,
            // and an image moves it back to 60.
            if (!DesignMode) // this code should be disabled on a design-time
                if (wizardTopImage.Image == null)
                {
                    if (pageTitleLocation == null)
                    {
                        Point loc = WizardTopLabel.Location;
                        pageTitleLocation = loc;
                        loc.X = wizardTopImage.Location.X;
                        WizardTopLabel.Location = loc;
                    }
                }
                else
                {
                    if (pageTitleLocation != null)
                    {
                        WizardTopLabel.Location = (Point)pageTitleLocation;
                        pageTitleLocation = null;
                    }
                }
            #endregion
        }

        void Page_ChangeDescription(object sender, EventArgs e)
        {
            WizardTopDescription.Text = currentPage.PageDescription;
        }

        #endregion

        #region Buttons

        void BackButton_Clicked(object sender, EventArgs e)
        {
            // Ignored while a BusyScope is open, so clicks pumped during a page change have no
            // effect.
            if (IsLayoutOperationInProgress())
                return;
            OnBackClicked(EventArgs.Empty);
        }

        void AssertCurrentPageIsNull()
        {
            // Throws ApplicationException when no page is current.
            if (currentPage == null)
                throw new ApplicationException("Error_EmptyPageSequence");
        }

        void NextButton_Clicked(object sender, EventArgs e)
        {
            if (IsLayoutOperationInProgress())
                return;

            AssertCurrentPageIsNull();

            // On a finished page the Next button acts as Finish.
            if (!Finished)
                OnNextClicked(EventArgs.Empty);
            else
                OnFinishClicked(EventArgs.Empty);
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (IsLayoutOperationInProgress())
                return;

            // Setting DialogResult closes a modal form; a modeless form is closed explicitly.
            DialogResult = DialogResult.Cancel;
            if (!Modal)
                Close();
        }

        #endregion

        #region OnLoad
        protected override void OnLoad(EventArgs e)
        {
            bool designMode = DesignMode;

            if (!designMode)
            {
                // Captured before any page changes them. Until captured, the normal Next text
                // is null and the default logo width is 0.
                if (nextButtonNormalText == null)
                    nextButtonNormalText = WizardNextButton.Text;
                // Captured at every load; a non-zero value turns on the width handling in
                // Page_LogoChanged.
                logoDefaultWidth = LogoPictureBox.Width;

                // Images are refreshed with the captured values; the sender is not read.
                Page_LogoChanged(this, EventArgs.Empty);
                Page_SideBarImageChanged(this, EventArgs.Empty);
                Page_SideBarLogoChanged(this, EventArgs.Empty);
            }

            base.OnLoad(e);

            // Saved window settings are applied after base.OnLoad has raised Load, and only at run
            // time when SaveSettings is true.
            if (!designMode)
                if (SaveSettings)
                    InternalLoadComponentSettings();
            
            if (designMode)
                UpdateLayout(pageLayout);

            {
                // Runs in design mode too; the demand throws SecurityException when callers lack
                // permission for all windows.
                var perm = new UIPermission(UIPermissionWindow.AllWindows);
                perm.Demand();
            }
        }
        #endregion

        #region OnClosing

        protected override void OnClosing(CancelEventArgs e)
        {
            if (CurrentPage != null)
            {
                // A finished page can be closed even with Cancel disabled; otherwise a disabled
                // Cancel button refuses the close.
                bool finished = Finished;

                if (!CancelEnabled && !finished)
                {
                    e.Cancel = true;
                    return;
                }

                // The question is asked only for a cancelling close, and on a finished page only
                // when ManageButtonsStateOnFinish is false. Answering No cancels the close.
                if (WillCancel())
                {
                    if (finished == false || ManageButtonsStateOnFinish == false)
                    {
                        if (allowClose == AllowClose.Ask)
                            e.Cancel = !AskToClose();
                    }
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Marks a form closed by the user with the Abort dialog result.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (!e.Cancel && e.CloseReason == CloseReason.UserClosing && DialogResult == DialogResult.Cancel)
            {
                // Set DialogResult to indicate that the form is closed using the "X" button. Otherwise
                // Form.Close() will assume the DialogResult is Cancel in OnClosed. 

                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Asks a user to exit a wizard.
        /// </summary>
        /// <returns><b>true</b> when a user confirms window close, otherwise <b>false</b>.</returns>
        protected virtual bool AskToClose()
        {
            return MessageBox.Show(
                GetPageCloseMessageText(),
                Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes;
        }

        #endregion  

        #region OnClosed

        protected override void OnClosed(EventArgs e)
        {
            // An unfinished current page is told the wizard was cancelled, whatever the dialog
            // result.
            if (CurrentPage != null)
                if (!Finished)
                    CurrentPage.NotifyPageCancelled();

            base.OnClosed(e);
        }

        #endregion

        #region Layout

        void Page_PreviousPage(object sender, EventArgs e)
        {
            // Called at each show and whenever the current page's PreviousPage changes.
            BackEnabled = currentPage.PreviousPage != null;
        }

        /// <summary>
        /// Проверяет состояние Finish.
        /// </summary>
        /// <returns>Терминировался ли цикл Move операции.</returns>
        bool UpdateWizardFinish()
        {
            // Example: a finished page with FinishEnabled false shows the finish text with Next
            // disabled. The return value tells callers whether finish mode was applied.
            if (Finished)
            {
                NextEnabled = FinishEnabled;
                SetOnFinishMode(true);
                return true;
            }
            return false;
        }

        internal void RefreshNavigationState()
        {
            // Used when the page is not finished to restore normal mode: Next enabled, normal
            // text, Cancel enabled, and Back from the predecessor link.
            if (!UpdateWizardFinish())
            {
                NextEnabled = true;
                SetOnFinishMode(false);
                UpdateBackLayout();
            }
        }

        void PauseLayout()
        {
            // Ends the disable state that Page_NextPage opened, if any; ShowPage and
            // ShowPageInternal call it after each show.
            if (layoutPaused)
            {
                LeaveDisableState();
                layoutPaused = false;
            }
        }

        void Page_NextPage(object sender, EventArgs e)
        {
            // A NextPage change outside any disable state opens one and marks it with
            // layoutPaused, so the button writes below are collected and later applied together by
            // PauseLayout.
            if (!IsInDisabledState() && !layoutPaused)
            {
                EnterDisableState();
                layoutPaused = true;
            }

            // Without a next page the wizard leaves finish mode and enables Next; with one,
            // RefreshNavigationState applies finish or normal mode.
            if (currentPage.NextPage == null)
            {
                SetOnFinishMode(false);
                NextEnabled = true;
            }
            else
                RefreshNavigationState();
        }

        void Page_ChangePageLayout(object sender, EventArgs e)
        {
            UpdateLayout(currentPage.PageLayout);
        }

        static void EnsureVisibility(PictureBox pb)
        {
            pb.Visible = pb.Image != null;
        }

        void Page_LogoChanged(object sender, EventArgs e)
        {
            // Example: a default width of 48 with a page LogoWidth of 0 keeps 48, and a LogoWidth
            // of 96 widens the box to 96; without a page logo the wizard logo is shown at 48.
            int targetWidth = logoDefaultWidth;

            if (currentPage == null || currentPage.Logo == null)
            {
                LogoPictureBox.Image = logo;
            }
            else
            {
                int pageLogoWidth = currentPage.LogoWidth;
                if (pageLogoWidth != 0)
                    targetWidth = pageLogoWidth;
                LogoPictureBox.Image = currentPage.Logo;
            }

            // Before OnLoad has captured the default width, it is 0 and the box width is left
            // alone.
            if (logoDefaultWidth != 0)
                LogoPictureBox.Width = targetWidth;
        }

        void Page_SideBarLogoChanged(object sender, EventArgs e)
        {
            // A sidebar logo on the page takes precedence over the wizard-wide one.
            if (currentPage == null || currentPage.SideBarLogo == null)
                SideBarControl.Image = sideBarLogo;
            else
                SideBarControl.Image = currentPage.SideBarLogo;

            EnsureVisibility(SideBarControl);
        }

        void Page_SideBarImageChanged(object sender, EventArgs e)
        {
            // A sidebar image on the page takes precedence over the wizard-wide one.
            if (currentPage == null || currentPage.SideBarImage == null)
            {
                SideBar.BackgroundImage = sideBarImage;
            }
            else
            {
                SideBar.BackgroundImage = currentPage.SideBarImage;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Switches the Next button text and the Cancel/Back buttons state between the finish and normal modes.
        /// </summary>
        /// <param name="isOnFinish">Indicates whether the wizard is finished.</param>
        void SetOnFinishMode(bool isOnFinish)
        {
            // Captures the normal Next text once, taking the pending snapshot text while disabled.
            if (nextButtonNormalText == null)
                nextButtonNormalText = GetNextButtonText();

            if (isOnFinish)
            {
                // The finish text comes from ControlResources.GetSecondaryMessage.
                SetTemporaryNextButtonText(ControlResources.GetSecondaryMessage());

                if (ManageButtonsStateOnFinish)
                {
                    // Back and Cancel are changed through their properties, so inside a disable
                    // state only the snapshot changes.
                    CancelEnabled = BackEnabled = false;
                }
            }
            else
            {
                // Leaving finish mode re-enables Cancel but not Back; callers such as
                // RefreshNavigationState set Back themselves.
                CancelEnabled = true;
                SetTemporaryNextButtonText(nextButtonNormalText);
            }
        }

        #region UpdateLayout

        protected virtual void UpdateLayout(PageLayout layout)
        {
            // None means no change.
            if (layout == PageLayout.None)
                return;

            if (layout == pageLayout)
                return;

            #region Field initialization

            Page prevPage = CurrentPage;

            #endregion

            #region Hide current page
            // The page is hidden while regions change and shown again in the finally block, also
            // when an unknown layout throws.
            if (prevPage != null)
                prevPage.Visible = false;
            #endregion

            SuspendLayout();

            try
            {
                #region Layout properties
                // Interior shows the banner and its separator and hides the sidebar on a
                // system-coloured page area; Exterior does the reverse on white.
                switch (layout)
                {
                    case PageLayout.Interior:

                        WizardTop.Visible = true;
                        WizardTopSeparator.Visible = true;

                        SideBar.Visible = false;

                        PageHost.BackColor = PagePanel.BackColor = SystemColors.Control;
             
                        break;

                    case PageLayout.Exterior:

                        // hide the areas only seen at Interior pages
                        WizardTop.Visible = false;
                        WizardTopSeparator.Visible = false;

                        PageHost.BackColor = PagePanel.BackColor = Color.White;
                        SideBar.Visible = true;
                        break;

                    default:
                        // An unknown value throws after the finally block restores layout and page
                        // visibility; pageLayout then keeps its old value.
                        throw new InvalidOperationException("Error_UnknownPageLayout");
                }

                PageHost.BringToFront();
                #endregion
            }
            finally
            {
                ResumeLayout();

                #region Unhide current page
                if (prevPage != null)
                    prevPage.Visible = true;
                #endregion
            }

            // Stored only after success; UpdateLayout returns early for this value on the next
            // call.
            pageLayout = layout;
        }
        #endregion

        [DebuggerNonUserCode()]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            int code;
            const int WM_APPCOMMAND = 0x0319;

            const int APPCOMMAND_BROWSER_BACKWARD = 1;
            const int APPCOMMAND_BROWSER_FORWARD = 2;

            switch (m.Msg)
            {
                // WM_APPCOMMAND is sent for browser back and forward keys and mouse buttons. Back
                // moves back only when Back is enabled; Forward raises Next or Finish only when
                // Next is enabled, as the Next button does.
                case WM_APPCOMMAND:

                    code = GET_APPCOMMAND_CODE(m.LParam);

                    switch (code)
                    {
                        case APPCOMMAND_BROWSER_BACKWARD:

                            if (BackEnabled)
                                MoveBack();

                            break;

                        case APPCOMMAND_BROWSER_FORWARD:

                            if (NextEnabled)
                            {
                                if (!Finished)
                                    OnNextClicked(EventArgs.Empty);
                                else
                                    OnFinishClicked(EventArgs.Empty);
                            }

                            break;
                    }

                    break;

            }
            // The message reaches the base class in every case, handled or not.
            base.WndProc(ref m);
        }

        #region Other Windows Messages

        static int GET_APPCOMMAND_CODE(IntPtr LParam)
        {
            // Takes the high word of lParam and clears its top four bits, which carry the device
            // flags. Example: 0x00010000 gives 0x0001, browser backward; 0x80020000 gives 0x8002,
            // which the mask turns into 2, browser forward.
            return (int)((LParam.ToInt64() & 0xFFFF0000L) >> 16) & ~0xF000;
        }

        #endregion

        /// <summary>
        /// True while Page_NextPage holds a disable state open; PauseLayout closes that state and
        /// clears the flag.
        /// </summary>
        private bool layoutPaused = false;

        #region Component settings

        /// <summary>
        /// Settings initialization.
        /// </summary>
        protected virtual void InternalLoadComponentSettings()
        {
            // Any exception while applying the settings is swallowed, and whatever was applied
            // before it stays.
            try
            {
                Point wLoc = settings.DefaultWindowFormLocation;
                // Coordinates of -1 mean no saved location; otherwise the form opens there with a
                // Manual start position.
                if (wLoc.X != -1 && wLoc.Y != -1)
                {
                    Location = wLoc;
                    StartPosition = FormStartPosition.Manual;
                }
                // A saved Minimized state is not restored. The size is applied only for sizable
                // borders; InitializeComponent gives Master a FixedSingle border, so that step
                // needs a derived form that changes the border.
                if (settings.DefaultWindowFormState != FormWindowState.Minimized)
                    WindowState = settings.DefaultWindowFormState;
                // Only load the width and height values if the form's border style is sizable.
                if (this.FormBorderStyle == FormBorderStyle.Sizable || this.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    this.Size = settings.DefaultWindowFormClientSize;
            }
            catch { }
        }

        /// <summary>
        /// Возвращает настройки мастера из конфигурационного файла приложения.
        /// </summary>
        public virtual void LoadComponentSettings()
        {
            // Reload rereads the stored values before they are applied.
            settings.Reload();
            InternalLoadComponentSettings();
        }

        /// <summary>
        /// Сбрасывает настройки мастера в значения по умолчанию.
        /// </summary>
        public virtual void ResetComponentSettings()
        {
            // Reset returns the stored values to their defaults, which are then applied.
            settings.Reset();
            InternalLoadComponentSettings();
        }

        /// <summary>
        /// Сохраняет настройки мастера в конфигурационном файле приложения.
        /// </summary>
        public virtual void SaveComponentSettings()
        {
            // The location is always saved, the state only when not minimized, and the size only
            // in Normal state, so a maximized form keeps its last normal size.
            settings.DefaultWindowFormLocation = Location;

            if (WindowState != FormWindowState.Minimized)
                settings.DefaultWindowFormState = WindowState;

            if (WindowState == FormWindowState.Normal)
                settings.DefaultWindowFormClientSize = Size;

            settings.Save();
        }

        #endregion

        #region Window behavior

        protected override CreateParams CreateParams
        {
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get
            {
                // WS_EX_COMPOSITED makes Windows paint the form and all its descendants
                // bottom-to-top with double buffering.
                const int WS_EX_COMPOSITED = 0x02000000;

                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_COMPOSITED;
                return cp;
            }
        }

        [UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes a finished wizard whose Next button is enabled, before the base class
            // can treat it as the Cancel button.
            if (ModifierKeys == Keys.None && keyData == Keys.Escape && Finished && NextEnabled)
            {
                Close();
                return true;
            }

            if (base.ProcessDialogKey(keyData))
                return true;

            // A Backspace not handled by the base class moves back when Back is enabled, and it is
            // consumed in either case.
            if (ModifierKeys == Keys.None && keyData == Keys.Back)
            {
                if (BackEnabled)
                    MoveBack();
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Builds the designer layout: banner, sidebar, page host and button bar as separate
        /// regions whose positions and texts come from resources. Next is the AcceptButton and
        /// Cancel the CancelButton with a Cancel dialog result, and the border is FixedSingle.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Master));
            this.PageHost = new System.Windows.Forms.Panel();
            this.PagePanel = new Talrono.Components.G1206.Wizard.MasterPanel();
            this.WizardTopSeparator = new System.Windows.Forms.Label();
            this.WizardNextButton = new System.Windows.Forms.Button();
            this.WizardCancelButton = new System.Windows.Forms.Button();
            this.SideBar = new Talrono.Components.G1206.Wizard.MasterPanel();
            this.SideBarControl = new System.Windows.Forms.PictureBox();
            this.BottomPanel = new Talrono.Components.G1206.Wizard.MasterPanel();
            this.WizardBottomSeparator = new System.Windows.Forms.Label();
            this.WizardBackButton = new System.Windows.Forms.Button();
            this.WizardTop = new Talrono.Components.G1206.Wizard.MasterPanel();
            this.panel1 = new Talrono.Components.G1206.Wizard.MasterPanel();
            this.WizardTopInfo = new Talrono.Components.G1206.Wizard.MasterPanel();
            this.WizardTopLabel = new System.Windows.Forms.Label();
            this.wizardTopImage = new System.Windows.Forms.PictureBox();
            this.WizardTopDescription = new System.Windows.Forms.Label();
            this.LogoPictureBox = new System.Windows.Forms.PictureBox();
            this.PageHost.SuspendLayout();
            this.SideBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SideBarControl)).BeginInit();
            this.BottomPanel.SuspendLayout();
            this.WizardTop.SuspendLayout();
            this.panel1.SuspendLayout();
            this.WizardTopInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wizardTopImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // PageHost
            // 
            this.PageHost.Controls.Add(this.PagePanel);
            resources.ApplyResources(this.PageHost, "PageHost");
            this.PageHost.Name = "PageHost";
            // 
            // PagePanel
            // 
            resources.ApplyResources(this.PagePanel, "MasterPanel");
            this.PagePanel.Name = "MasterPanel";
            // 
            // WizardTopSeparator
            // 
            this.WizardTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.WizardTopSeparator, "WizardTopSeparator");
            this.WizardTopSeparator.Name = "WizardTopSeparator";
            // 
            // WizardNextButton
            // 
            resources.ApplyResources(this.WizardNextButton, "WizardNextButton");
            this.WizardNextButton.Name = "WizardNextButton";
            this.WizardNextButton.Click += new System.EventHandler(this.NextButton_Clicked);
            // 
            // WizardCancelButton
            // 
            resources.ApplyResources(this.WizardCancelButton, "CancelButton");
            this.WizardCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.WizardCancelButton.Name = "CancelButton";
            this.WizardCancelButton.Click += new System.EventHandler(this.CancelButton_Clicked);
            // 
            // SideBar
            // 
            this.SideBar.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.SideBar, "SideBar");
            this.SideBar.Controls.Add(this.SideBarControl);
            this.SideBar.Name = "SideBar";
            // 
            // SideBarControl
            // 
            this.SideBarControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.SideBarControl, "SideBarControl");
            this.SideBarControl.Name = "SideBarControl";
            this.SideBarControl.TabStop = false;
            // 
            // BottomPanel
            // 
            this.BottomPanel.Controls.Add(this.WizardBottomSeparator);
            this.BottomPanel.Controls.Add(this.WizardCancelButton);
            this.BottomPanel.Controls.Add(this.WizardBackButton);
            this.BottomPanel.Controls.Add(this.WizardNextButton);
            resources.ApplyResources(this.BottomPanel, "BottomPanel");
            this.BottomPanel.Name = "BottomPanel";
            // 
            // WizardBottomSeparator
            // 
            this.WizardBottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.WizardBottomSeparator, "WizardBottomSeparator");
            this.WizardBottomSeparator.Name = "WizardBottomSeparator";
            // 
            // WizardBackButton
            // 
            resources.ApplyResources(this.WizardBackButton, "WizardBackButton");
            this.WizardBackButton.Name = "WizardBackButton";
            this.WizardBackButton.Click += new System.EventHandler(this.BackButton_Clicked);
            // 
            // WizardTop
            // 
            this.WizardTop.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.WizardTop, "WizardTop");
            this.WizardTop.Controls.Add(this.panel1);
            this.WizardTop.Controls.Add(this.LogoPictureBox);
            this.WizardTop.Name = "WizardTop";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.WizardTopInfo);
            this.panel1.Controls.Add(this.WizardTopDescription);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // WizardTopInfo
            // 
            this.WizardTopInfo.BackColor = System.Drawing.Color.Transparent;
            this.WizardTopInfo.Controls.Add(this.WizardTopLabel);
            this.WizardTopInfo.Controls.Add(this.wizardTopImage);
            resources.ApplyResources(this.WizardTopInfo, "WizardTopInfo");
            this.WizardTopInfo.Name = "WizardTopInfo";
            // 
            // WizardTopLabel
            // 
            resources.ApplyResources(this.WizardTopLabel, "WizardTopLabel");
            this.WizardTopLabel.AutoEllipsis = true;
            this.WizardTopLabel.BackColor = System.Drawing.Color.Transparent;
            this.WizardTopLabel.Name = "WizardTopLabel";
            // 
            // wizardTopImage
            // 
            resources.ApplyResources(this.wizardTopImage, "wizardTopImage");
            this.wizardTopImage.Name = "wizardTopImage";
            this.wizardTopImage.TabStop = false;
            // 
            // WizardTopDescription
            // 
            resources.ApplyResources(this.WizardTopDescription, "WizardTopDescription");
            this.WizardTopDescription.AutoEllipsis = true;
            this.WizardTopDescription.BackColor = System.Drawing.Color.Transparent;
            this.WizardTopDescription.Name = "WizardTopDescription";
            // 
            // LogoPictureBox
            // 
            this.LogoPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.LogoPictureBox, "LogoPictureBox");
            this.LogoPictureBox.Name = "LogoPictureBox";
            this.LogoPictureBox.TabStop = false;
            // 
            // Master
            // 
            this.AcceptButton = this.WizardNextButton;
            this.CancelButton = this.WizardCancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.PageHost);
            this.Controls.Add(this.SideBar);
            this.Controls.Add(this.BottomPanel);
            this.Controls.Add(this.WizardTopSeparator);
            this.Controls.Add(this.WizardTop);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Master";
            this.PageHost.ResumeLayout(false);
            this.SideBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SideBarControl)).EndInit();
            this.BottomPanel.ResumeLayout(false);
            this.WizardTop.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.WizardTopInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.wizardTopImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Disposes internal resources of this form.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, before the base
            // form releases its own resources.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        public override ISite Site
        {
            get { return base.Site; }
            set
            {
                // After the base class stores the site, ComponentSiteHelper.ApplySite receives the
                // same site.
                base.Site = value;
                ComponentSiteHelper.ApplySite(value);
            }
        }

        /// <summary>
        /// Specifies the direction in which a page is shown.
        /// </summary>
        public enum PageDirection
        {
            /// <summary>
            /// Passed to the page's show events. ShowPage changes links only for NextPage and
            /// PreviousPage, and it turns NextPage into InitialPage when there is no page to come
            /// back to.
            /// </summary>
            InitialPage = 0,
            PreviousPage = 1,
            NextPage = 2,
            Jump = 3
        }
    }
    #endregion
}
