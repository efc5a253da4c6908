using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace Talrono.Components.G1206.Wizard
{
    /// <summary>
    /// Represents a page in the wizard
    /// </summary>
    [DefaultEvent("ShowPage")]
    public class Page : UserControl
    {
        /// <summary>
        /// Resolve handlers are kept in a list rather than in Events so they can be called one at a
        /// time and the dispatch can stop at the first result.
        /// </summary>
        private List<ResolveEventHandler> _NextPageResolve = new List<ResolveEventHandler>();
        private Master m_Master;
        private Image _SideBarLogo;
        private Image _SideBarImage;
        private Image m_Logo;
        private PageLayout m_PageLayout;
        private Label descriptionlb;
        private System.ComponentModel.Container components;
        private Image _PageTitleImage;
        private Page _PreviousPage;
        private Page _NextPage;
        private bool _Finished;
        private int mySpecifiedLogoWidth;
        private bool _IsShown;
        private string _PageTitle = string.Empty;
        private int _LinesToDraw = 3;
        private bool _AutoSelectPageControl = true;

        public Page()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fired when the next page needs to be resolved, this event can
        /// be used to dynamically resolve page routing.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Событие, возникающее при недоступной следующей статической странице. Позволяет находить следующие страницы динамически.")]
        public event ResolveEventHandler NextPageResolve
        {
            add
            {
                // Adding the same handler twice stores it twice, and each removal drops one
                // occurrence.
                _NextPageResolve.Add(value);
            }

            remove
            {
                _NextPageResolve.Remove(value);
            }
        }

        /// <summary>
        /// Performs an event-like dispatch of the NextPageResolve event
        /// </summary>
        protected void OnNextPageResolve(ResolveEventArgs e)
        {
            // Handlers run newest first, so a later subscriber overrides an earlier one. The first
            // non-null Result ends the loop, and older handlers are not called.
            for (int i = _NextPageResolve.Count - 1; i >= 0; i--)
            {
                _NextPageResolve[i](this, e);
                if (e.Result != null)
                    break;
            }
        }

        /// <summary>
        /// Binds this page's handlers to the navigation buttons of a master. Passing null only
        /// unbinds.
        /// </summary>
        internal void AttachMaster(Master Value)
        {
            // The old master is unhooked before the field is replaced, so its button events stop
            // reaching this page.
            if (this.m_Master != null)
                DetachMaster();
            this.m_Master = Value;
            if (this.m_Master != null)
                ReattachMaster();
        }

        internal void DetachMaster()
        {
            // Requires an attached master. The new delegates equal the ones added in
            // ReattachMaster because delegate equality compares target and method.
            this.Master.RemoveNextClickedHandler(new System.EventHandler(HandleMasterNext));
            this.Master.RemoveBackClickedHandler(new System.EventHandler(HandleMasterBack));
            this.Master.RemoveFinishClickedHandler(new System.EventHandler(HandleMasterFinish));
        }

        internal void ReattachMaster()
        {
            // AttachMaster always detaches first, so going through it never adds these handlers
            // twice.
            this.Master.AddNextClickedHandler(new System.EventHandler(HandleMasterNext));
            this.Master.AddBackClickedHandler(new System.EventHandler(HandleMasterBack));
            this.Master.AddFinishClickedHandler(new System.EventHandler(HandleMasterFinish));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Page));
            this.descriptionlb = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // descriptionlb
            // 
            resources.ApplyResources(this.descriptionlb, "descriptionlb");
            this.descriptionlb.Name = "descriptionlb";
            this.Controls.Add(this.descriptionlb);
            this.DoubleBuffered = true;
            this.Name = "Page";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(Page_Resize);
            this.ResumeLayout(false);

        }

        protected readonly static Size DefaultExteriorPageSize = new Size(324, 313);

        protected readonly static Size DefaultInteriorPageSize = new Size(472, 236);

        /// <summary>
        /// Each key is a distinct object whose identity selects a handler list in Events. The keys
        /// are never compared by value.
        /// </summary>
        private static object EventNextPageChanged = new object();
        private static object EventPreviousPageChanged = new object();
        private static object EventPageTitleChanged = new object();
        private static object EventPageTitleImageChanged = new object();
        private static object EventPageDescriptionChanged = new object();
        private static object EventShowPage = new object();
        private static object EventPageShown = new object();
        private static object EventResetPage = new object();
        private static object EventValidatePage = new object();
        private static object EventValidatedPage = new object();
        private static object EventPageLayoutChanged = new object();
        private static object EventLogoChanged = new object();
        private static object EventSideBarLogoChanged = new object();
        private static object EventSideBarImageChanged = new object();
        private static object EventPageCancelled = new object();

        /// <summary>
        /// Gets/Sets the text that will be displayed in the white portion
        /// above the page
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets the text that will be displayed in the white portion above the page")]
        [DefaultValue("Page Title")]
        [Localizable(true)]
        public string PageTitle
        {
            get
            {
                return _PageTitle;
            }

            set
            {
                // Ordinal string comparison, so an unchanged title raises no event.
                if (_PageTitle == value)
                    return;
                _PageTitle =	value;
                OnPageTitleChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets/Sets the image displayed next to the page title
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Получить/установить иконку названия страницы.")]
        [DefaultValue(null)]
        public Image PageTitleImage
        {
            get
            {
                return _PageTitleImage;
            }

            set
            {
                // Reference comparison, so assigning an equal but distinct image still raises the
                // event.
                if (_PageTitleImage == value)
                    return;
                _PageTitleImage = value;
                OnPageTitleImageChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets/Sets the text that will be displayed in the white portion
        /// above the page
        /// </summary>
        [Localizable(true)]
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets the text that will be displayed in the white portion above the page")]
        [DefaultValue("Page description.")]
        public string PageDescription
        {
            get
            {
                // Returns the normalized text, which may differ from what was assigned.
                return descriptionlb.Text;
            }

            set
            {
                // Normalization depends on the current layout. Non-exterior pages get a trailing
                // colon on non-empty text, and exterior pages have trailing punctuation trimmed. A
                // layout change therefore renormalizes through CorrectPageDescription.
                if (PageLayout != PageLayout.Exterior)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        value = TextFormatting.EnsureTrailingColon(value);
                    }
                }
                else
                {
                    value = TextFormatting.TrimTrailingPunctuation(value);
                }
                // The comparison runs after normalization, so text that normalizes to the current
                // value raises no event.
                if (value == descriptionlb.Text)
                    return;
                descriptionlb.Text = value;
                OnPageDescriptionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Correct possibly wrong interpretations of "interval" spaces.
        /// </summary>
        public void CorrectPageDescription()
        {
            // Force a reassignment so that the methods don't try to optimize for it
            PageDescription = PageDescription;
        }

        /// <summary>
        /// The page to redirect to when back is pressed, can
        /// also be used in conjunction with GetPreviousPage
        /// to determine the previous page visited.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Page PreviousPage
        {
            get
            {
                return _PreviousPage;
            }

            set
            {
                // There is no equality check, so every assignment raises PreviousPageChanged.
                _PreviousPage = value;
                OnPreviousPageChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns all previous pages in chronological order
        /// </summary>
        [Browsable(false)]
        public Page[] PreviousPages
        {
            get
            {
                List<Page> Pages = new List<Page>();
                Page Prev = PreviousPage;
                // The chain must not loop back on itself, or this walk never ends.
                while (Prev != null)
                {
                    Pages.Add(Prev);
                    Prev = Prev.PreviousPage;
                }

                // Pages are collected nearest first and then reversed. For the chain A <- B <- C,
                // page C yields [A, B].
                Pages.Reverse();
                return Pages.ToArray();
            }
        }

        /// <summary>
        /// Returns all previous pages and the current one
        /// in chronological order
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Page[] PreviousAndCurrentPages
        {
            get
            {
                List<Page> Pages = new List<Page>();
                Pages.AddRange(PreviousPages);
                // For the same chain, page C yields [A, B, C].
                Pages.Add(this);
                return Pages.ToArray();
            }
        }

        /// <summary>
        /// Utility method to traverse a lineage of pages and return the page of the
        /// type specified if it exists.
        /// </summary>
        /// <param name="TypeName">
        /// Type name to look for, the Type.FullName property is used in the
        /// comparison incase there are equally named types in different
        /// assemblies.
        /// </param>
        /// <returns>Page object of the type specified</returns>
        public Page GetPreviousPage(string TypeName)
        {
            return Master.FindPageByName(PreviousPages, TypeName);
        }

        public Page GetPreviousPage(Type PageType)
        {
            return Master.FindPageByType(PreviousPages, PageType);
        }

        public T GetPreviousPage<T>() where T : Page
        {
            // A null result passes through the cast as null.
            return (T)GetPreviousPage(typeof(T));
        }

        public Page[] GetPreviousPages(Type PageType)
        {
            return Master.FilterPagesByType(PreviousPages, PageType);
        }

        /// <summary>
        /// Utility method to traverse a lineage of pages and return the page
        /// of the type specified.
        /// </summary>
        /// <param name="TypeName">
        /// Type name to look for, the Type.FullName property is used in the
        /// comparison incase there are equally named types in different
        /// assemblies.
        /// </param>
        /// <returns>Page object of the type specified</returns>
        /// <remarks>This method is called on the page *before* the page you actually want to move to</remarks>
        public Page GetNextPage(string TypeName)
        {
            return Master.FindPageByName(NextPages, TypeName);
        }

        /// <summary>
        /// Utility method to traverse a lineage of pages and return the page
        /// of the type specified.
        /// </summary>
        /// <param name="PageType">Type to look for.</param>
        /// <returns>Page object of the type specified</returns>
        /// <remarks>This method is called on the page *before* the page you actually want to move to</remarks>
        public Page GetNextPage(Type PageType)
        {
            return Master.FindPageByType(NextPages, PageType);
        }

        /// <summary>
        /// Resets the chain of next pages.
        /// </summary>
        public void ResetNextPages()
        {
            // Only the fixed NextPage links are covered, and resolvers are not consulted.
            Master.Reset(NextPages);
        }

        /// <summary>
        /// Reset the chain of previous pages
        /// </summary>
        public void ResetPreviousPages()
        {
            Master.Reset(PreviousPages);
        }

        /// <summary>
        /// The next page of the wizard
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Page NextPage
        {
            get
            {
                return _NextPage;
            }

            set
            {
                // There is no equality check, so every assignment raises NextPageChanged,
                // including the null writes made by SetSequence.
                _NextPage = value;
                OnNextPageChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the next page to go in the wizard (if any exists), this
        /// value is calculated after the following events are fired:
        ///		- NextPageResolve (is called if NextPage isn't set manually)
        /// </summary>
        [Browsable(false)]
        public Page EffectiveNextPage
        {
            get
            {
                // A fixed NextPage always wins, and resolvers run only while it is null.
                Page TheNextPage = NextPage;

                // Reading this property can change state. A resolved result is stored in NextPage,
                // so later reads skip the resolvers until NextPage is cleared again.
                if (TheNextPage == null)
                {
                    ResolveEventArgs e = new ResolveEventArgs(this);
                    OnNextPageResolve(e);
                    object r = e.Result;
                    if (r != null)
                    {
                        TheNextPage = r as Page;
                        if (TheNextPage == null)
                        {
                            Page[] a = r as Page[];
                            // Any result other than Page or Page[] is rejected here.
                            if (a == null)
                                throw new InvalidOperationException(string.Format("Next page event returned an unsupported object \"{0}\". The following types are supported: Page, Page[].", r.ToString()));
                            // Page[] converts to object[] by array covariance, so it becomes the
                            // params array itself and each element is linked as a single page.
                            object[] args = a;
                            // This links this -> a[0] -> ... -> last and clears the last page's
                            // NextPage. An empty array makes SetSequence throw ArgumentException.
                            SetSequence(args);
                            // This is the first page of the sequence just installed.
                            TheNextPage = NextPage;
                        }
                        else
                            NextPage = TheNextPage;
                    }
                }

                // Null when no NextPage is fixed and no resolver produced a result.
                return TheNextPage;
            }
        }

        /// <summary>
        /// Returns all routed pages in chronological order
        /// </summary>
        /// <remarks>
        /// This property is should not be used during the design of the wizard, as the
        /// value will not be very useful at run time.
        /// </remarks>
        [Browsable(false)]
        public Page[] NextPages
        {
            get
            {
                ArrayList Pages = new ArrayList();
                Page Next = NextPage;
                // Follows fixed links only, and a cyclic chain never ends this loop.
                while (Next != null)
                {
                    Pages.Add(Next);
                    Next = Next.NextPage;
                }
                return (Page[])Pages.ToArray(typeof(Page));
            }
        }

        /// <summary>
        /// The associated master for this page
        /// </summary>
        [Browsable(false)]
        public Master Master
        {
            get
            {
                return this.m_Master;
            }
        }

        /// <summary>
        /// Gets/Sets whether this is the last page of the wizard
        /// </summary>
        /// <remarks>
        /// The "Finished" button will show when this is the case.
        /// </remarks>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets whether this is the last page of the wizard")]
        [DefaultValue(false)]
        public bool Finished
        {
            get
            {
                return this._Finished;
            }

            set
            {
                if (this._Finished == value)
                    return;
                this._Finished = value;
                // A detached page only stores the flag. The master is asked to refresh navigation
                // only on an actual change.
                if (this.Master != null)
                    this.Master.RefreshNavigationState();
            }
        }

        /// <summary>
        /// Получить/установить значение флага, отвечающего за автоматическую установку
        /// фокуса на подходящий элемент, содержащийся в странице.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Получить/установить значение флага, отвечающего за автоматическую установку фокуса на подходящий элемент, содержащийся в странице.")]
        [DefaultValue(true)]
        public bool AutoSelectPageControl
        {
            get
            {
                return _AutoSelectPageControl;
            }

            set
            {
                _AutoSelectPageControl = value;
            }
        }

        /// <summary>
        /// Gets/Sets the page layout for this page
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets the page layout for this page")]
        [DefaultValue(PageLayout.Interior)]
        public PageLayout PageLayout
        {
            get
            {
                return m_PageLayout;
            }

            set
            {
                if (m_PageLayout == value)
                    return;
                // The field is set before CorrectPageDescription so the description is
                // renormalized under the new layout. The event fires last, so handlers see both
                // the new visuals and the new text.
                m_PageLayout = value;
                UpdateLayout(m_PageLayout);
                // Because this might have changed the way we interpret spaces
                CorrectPageDescription();
                OnPageLayoutChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets/Sets the custom logo for this page
        /// </summary>
        /// <remarks>
        /// This property overrides the one set at the master
        /// level
        /// </remarks>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets the custom logo for this page")]
        [DefaultValue(null)]
        public Image Logo
        {
            get
            {
                return m_Logo;
            }

            set
            {
                // There is no equality check, so every assignment raises LogoChanged.
                m_Logo =	value;
                OnLogoChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Specifies a fixed width for the logo (for exterior pages)
        /// </summary>
        [Category("Wizard Page")]
        [DefaultValue(0)]
        public int LogoWidth
        {
            get
            {
                return mySpecifiedLogoWidth;
            }

            set
            {
                // The value is stored without validation and raises no change event.
                mySpecifiedLogoWidth = value;
            }
        }

        /// <summary>
        /// Gets/Sets the logo to be displayed in the sidebar
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets the logo to be displayed in the sidebar")]
        [DefaultValue(null)]
        public Image SideBarLogo
        {
            get
            {
                return _SideBarLogo;
            }

            set
            {
                _SideBarLogo =	value;
                OnSideBarLogoChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets/Sets the image to display in the sidebar for exterior pages
        /// </summary>
        /// <remarks>
        /// This will be ignored when the page layout for the page is not
        /// set to PageLayout.Exterior
        /// </remarks>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Gets/Sets the image to display in the sidebar for exterior pages")]
        [DefaultValue(null)]
        public Image SideBarImage
        {
            get
            {
                return _SideBarImage;
            }

            set
            {
                _SideBarImage =	value;
                OnSideBarImageChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The number of lines to draw on the outside to help with placing controls, not used at runtime
        /// </summary>
        [Browsable(true)]
        [Category("Design")]
        [Description("The number of lines to draw on the outside to help with placing controls, not used at runtime")]
        [DefaultValue(3)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected int NumLinesToDraw
        {
            get
            {
                return _LinesToDraw;
            }

            set
            {
                _LinesToDraw = value;
                // Invalidate alone would wait for the next paint cycle, so Refresh repaints the
                // guides at once.
                Invalidate();
                Refresh();
            }
        }

        /// <summary>
        /// Fires when the value of the NextPage property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the NextPage property has changed")]
        public event EventHandler NextPageChanged
        {
            add { Events.AddHandler(EventNextPageChanged, value); }
            remove { Events.RemoveHandler(EventNextPageChanged, value); }
        }

        /// <summary>
        /// Performs an event like dispatch of the NextPageChanged event
        /// </summary>
        protected virtual void OnNextPageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventNextPageChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the PreviousPage property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the PreviousPage property has changed")]
        public event EventHandler PreviousPageChanged
        {
            add { Events.AddHandler(EventPreviousPageChanged, value); }
            remove { Events.RemoveHandler(EventPreviousPageChanged, value); }
        }

        /// <summary>
        /// Performs an event-like dispatch of the PreviousPageChanged event
        /// </summary>
        protected virtual void OnPreviousPageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPreviousPageChanged];
            if (handler != null)
                handler(this, e);
        }
        /// <summary>
        /// Fires when the value of the PageTitle property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the PageTitle property has changed")]
        public event EventHandler PageTitleChanged
        {
            add { Events.AddHandler(EventPageTitleChanged, value); }
            remove { Events.RemoveHandler(EventPageTitleChanged, value); }
        }

        /// <summary>
        /// Performs an event-like dispatch of the PageTitleChanged event
        /// </summary>
        protected virtual void OnPageTitleChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageTitleChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the PageTitleImage property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the PageTitleImage property has changed")]
        public event EventHandler PageTitleImageChanged
        {
            add { Events.AddHandler(EventPageTitleImageChanged, value); }
            remove { Events.RemoveHandler(EventPageTitleImageChanged, value); }
        }

        /// <summary>
        /// Performs an event-like dispatch of the PageTitleImageChanged event
        /// </summary>
        protected virtual void OnPageTitleImageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageTitleImageChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the PageDescription property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the PageDescription property has changed")]
        public event EventHandler PageDescriptionChanged
        {
            add { Events.AddHandler(EventPageDescriptionChanged, value); }
            remove { Events.RemoveHandler(EventPageDescriptionChanged, value); }
        }

        /// <summary>
        /// Performs an event-like dispatch of the PageDescriptionChanged event
        /// </summary>
        protected virtual void OnPageDescriptionChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageDescriptionChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Internal entry point that raises ShowPage inside a busy scope on the master.
        /// </summary>
        internal void RaiseShowPage(ShowEventArgs args)
        {
            // The scope is disposed in finally, so it ends even when a handler throws.
            Master.BusyScope UpdateBlocker = new Master.BusyScope(this.Master);
            try
            {
                OnShowPage(args);
            }
            finally
            {
                ((IDisposable)UpdateBlocker).Dispose();
            }
        }

        /// <summary>
        /// Fires every time the page is shown in the wizard
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired every time the page is shown in the wizard")]
        public event ShowEventHandler ShowPage
        {
            add { Events.AddHandler(EventShowPage, value); }
            remove { Events.RemoveHandler(EventShowPage, value); }
        }

        /// <summary>
        /// Raises the ShowPage event.
        /// </summary>
        protected virtual void OnShowPage(ShowEventArgs e)
        {
            ShowEventHandler handler = (ShowEventHandler)Events[EventShowPage];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises PageShown with the same busy-scope handling as RaiseShowPage.
        /// </summary>
        internal void RaisePageShown(ShowEventArgs args)
        {
            Master.BusyScope UpdateBlocker = new Master.BusyScope(this.Master);
            try
            {
                OnPageShown(args);
            }
            finally
            {
                ((IDisposable)UpdateBlocker).Dispose();
            }
        }

        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired every time the page has shown in the wizard")]
        public event ShowEventHandler PageShown
        {
            add { Events.AddHandler(EventPageShown, value); }
            remove { Events.RemoveHandler(EventPageShown, value); }
        }

        /// <summary>
        /// Raises the PageShown event.
        /// </summary>
        protected virtual void OnPageShown(ShowEventArgs e)
        {
            ShowEventHandler handler = (ShowEventHandler)Events[EventPageShown];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the page needs to reset itself, this is 
        /// fired when the wizard is reset and when the wizard 
        /// is first shown
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the page needs to reset itself, this is fired when the wizard is reset and when the wizard is first shown")]
        public event EventHandler ResetPage
        {
            add { Events.AddHandler(EventResetPage, value); }
            remove { Events.RemoveHandler(EventResetPage, value); }
        }
        /// <summary>
        /// Raises the ResetPage event.
        /// </summary>
        protected virtual void OnResetPage(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventResetPage];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the next page is being shown, and will 
        /// either prevent or continue paging
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired before moving to the next page")]
        public event CancelEventHandler ValidatePage
        {
            add { Events.AddHandler(EventValidatePage, value); }
            remove { Events.RemoveHandler(EventValidatePage, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the ValidatePage event
        /// </summary>
        /// <param name="e">Cancellable event args</param>
        protected virtual void OnValidatePage(CancelEventArgs e)
        {
            CancelEventHandler handler = (CancelEventHandler)Events[EventValidatePage];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the movement is allowed to continue from
        /// this page.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when moving to the next page")]
        public event EventHandler ValidatedPage
        {
            add { Events.AddHandler(EventValidatedPage, value); }
            remove { Events.RemoveHandler(EventValidatedPage, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the ValidatedPage event.
        /// </summary>
        protected virtual void OnValidatedPage(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventValidatedPage];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the PageLayout property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the PageLayout property has changed")]
        public event EventHandler PageLayoutChanged
        {
            add { Events.AddHandler(EventPageLayoutChanged, value); }
            remove { Events.RemoveHandler(EventPageLayoutChanged, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the PageLayoutChanged event
        /// </summary>
        protected virtual void OnPageLayoutChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageLayoutChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the Logo property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the Logo property has changed")]
        public event EventHandler LogoChanged
        {
            add { Events.AddHandler(EventLogoChanged, value); }
            remove { Events.RemoveHandler(EventLogoChanged, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the LogoChanged event
        /// </summary>
        protected virtual void OnLogoChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventLogoChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the SideBarLogo property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the SideBarLogo property has changed")]
        public event EventHandler SideBarLogoChanged
        {
            add { Events.AddHandler(EventSideBarLogoChanged, value); }
            remove { Events.RemoveHandler(EventSideBarLogoChanged, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the SideBarLogoChanged event
        /// </summary>
        protected virtual void OnSideBarLogoChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventSideBarLogoChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the value of the SideBarImage property changes
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the SideBarImage property has changed")]
        public event EventHandler SideBarImageChanged
        {
            add { Events.AddHandler(EventSideBarImageChanged, value); }
            remove { Events.RemoveHandler(EventSideBarImageChanged, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the SideBarImageChanged event
        /// </summary>
        protected virtual void OnSideBarImageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventSideBarImageChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the page is cancelled as a part of master cancellation.
        /// </summary>
        [Browsable(true)]
        [Category("Wizard Page")]
        [Description("Fired when the page is cancelled as a part of master cancellation.")]
        public event EventHandler PageCancelled
        {
            add { Events.AddHandler(EventPageCancelled, value); }
            remove { Events.RemoveHandler(EventPageCancelled, value); }
        }
        /// <summary>
        /// Performs an event-like dispatch of the PageCancelled event
        /// </summary>
        protected virtual void OnPageCancelled(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageCancelled];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Internal entry point that raises PageCancelled.
        /// </summary>
        internal void NotifyPageCancelled()
        {
            OnPageCancelled(EventArgs.Empty);
        }

        /// <summary>
        /// Returns true only when no ValidatePage handler cancelled, and in that case ValidatedPage
        /// has already been raised.
        /// </summary>
        internal bool CanLeavePage()
        {
            // The guard and the busy scope both wrap validation. The early false return still
            // disposes both.
            using (new WaitCursorScope())
            {
                CancelEventArgs e = new CancelEventArgs();
                using (Master.BusyScope UpdateBlocker = new Master.BusyScope(this.Master))
                {
                    // Pending window messages are pumped before validating, so queued input is
                    // handled first and handlers may run re-entrantly here.
                    Application.DoEvents();
                    OnValidatePage(e);
                    if (e.Cancel)
                        return false;
                    // Raised only after ValidatePage completed without cancelling.
                    OnValidatedPage(EventArgs.Empty);
                }
                return true;
            }
        }

        private void HandleMasterNext(object sender, EventArgs e)
        {
            this.Master.MoveNext();
        }

        private void HandleMasterBack(object sender, EventArgs e)
        {
            this.Master.MoveBack();
        }

        private void HandleMasterFinish(object sender, EventArgs e)
        {
            // The current page is captured so that a validation handler which navigates elsewhere
            // cancels the finish.
            Page OldCurrentPage = this.Master.CurrentPage;
            if (!CanLeavePage())
                return;
            // The current page changed during validation, so the dialog is left open.
            if (this.Master.CurrentPage != OldCurrentPage)
                return;
            // Finish
            this.Master.DialogResult = DialogResult.OK;
            // DialogResult is set before closing, so the caller sees OK.
            this.Master.Close();
        }

        /// <summary>
        /// Prepare the page for display
        /// </summary>
        /// <param name="e">Event arguments */</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The layout setter returns early for an unchanged value, so the layout is applied
            // here at least once.
            UpdateLayout(m_PageLayout);

            // This throws SecurityException when the call stack lacks AllWindows UI permission. It
            // runs before the design-mode return, so it applies in the designer too.
            new System.Security.Permissions.UIPermission(System.Security.Permissions.UIPermissionWindow.AllWindows).Demand();

            if (DesignMode)
                return;

            // At runtime only, the description label is placed behind the page's own controls.
            descriptionlb.SendToBack();
        }

        /// <summary>
        /// Repaint the page for display
        /// </summary>
        /// <param name="e">Event arguments */</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode)
            {
                int x, y,
                    i;
                Graphics g;
                Pen p;
                g = e.Graphics;
                Color clr1 = SystemColors.ControlText;
                Color clr2 = SystemColors.Control;
                // The pen color is the channel-wise average of the text and background colors. For
                // example, (255,0,0,0) with (255,240,240,240) gives (255,120,120,120).
                p = new Pen(Color.FromArgb((clr1.A + clr2.A) / 2, (clr1.R + clr2.R) / 2, (clr1.G + clr2.G) / 2, (clr1.B + clr2.B) / 2));
                try
                {
                    Point Start = new Point(8, 0),
                        End = new Point(8, Height);
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    // With the default three lines, the left guides sit at x = 8, 24 and 40, 16
                    // pixels apart.
                    for (i = 0; i < _LinesToDraw; i++)
                    {
                        g.DrawLine(p, Start, End);
                        Start.Offset(16, 0);
                        End.Offset(16, 0);
                    }
                    // The right guides mirror them from Width - 8 inward.
                    Start = new Point(Width - 8, 0);
                    End = new Point(Width - 8, Height);
                    for (i = 0; i < _LinesToDraw; i++)
                    {
                        g.DrawLine(p, Start, End);
                        Start.Offset(-16, 0);
                        End.Offset(-16, 0);
                    }
                    //		Horizontal
                    x = Height / 2;
                    // The horizontal guides sit at one half, one quarter and three quarters of the
                    // height, using integer division. A height of 313 gives 156, 78 and 234.
                    g.DrawLine(p, 0, x, Width - 1, x);
                    y = x / 2;
                    g.DrawLine(p, 0, y, Width - 1, y);
                    g.DrawLine(p, 0, x + y, Width - 1, x + y);
                }
                finally
                {
                    // The pen is disposed even if drawing throws.
                    p.Dispose();
                }
            }

            // This runs after the guides, so Paint handlers draw on top of them.
            base.OnPaint(e);
        }

        /// <summary>
        /// Updates the page layout
        /// </summary>
        /// <param name="layout">Layout to apply</param>
        protected virtual void UpdateLayout(PageLayout layout)
        {
            // Values other than Exterior and Interior leave the color and the description
            // visibility unchanged.
            switch (layout)
            {
                case Wizard.PageLayout.Exterior:
                    BackColor = Color.White;
                    descriptionlb.Visible = true;
                    break;
                case Wizard.PageLayout.Interior:
                    BackColor = SystemColors.Control;
                    descriptionlb.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Internal entry point that raises ResetPage.
        /// </summary>
        internal void NotifyPageReset()
        {
            OnResetPage(EventArgs.Empty);
        }

        private void Page_Resize(object sender, EventArgs e)
        {
            // In the designer the guides depend on Width and Height, so the whole page is
            // repainted on resize.
            if (this.DesignMode)
                this.Invalidate();
        }

        /// <summary>
        /// Establish a page sequence
        /// </summary>
        /// <param name="Pages">List of pages</param>
        /// <remarks>
        /// The argument items may be pages or arrays of pages, null items are skipped.
        /// </remarks>
        public void SetSequence(params object[] Pages)
        {
            List<Page> SequencePages = new List<Page>();

            foreach (object o in Pages)
            {
                // Null items are skipped, so only non-null items add pages.
                if (o != null)
                {
                    Page page_o = o as Page;
                    if (page_o != null)
                        SequencePages.Add(page_o);
                    else
                    {
                        Page[] array_o = o as Page[];
                        if (array_o != null)
                            SequencePages.AddRange(array_o);
                        else
                            throw new ArgumentException("Unexpected type.");
                    }
                }
            }
            // This is also reached when every item was null.
            if (SequencePages.Count == 0)
                throw new ArgumentException("Sequence of pages must contains at least one page.", "Pages");

            Page Juncture = this;
            foreach (Page CurrentPage in SequencePages)
            {
                // Each step links the previous page to the current one and clears the current
                // page's own link. For (A, B) the result is this -> A -> B, with B.NextPage null.
                // Intermediate pages raise NextPageChanged twice, first with null.
                Juncture.NextPage = CurrentPage;
                Juncture = CurrentPage;
                Juncture.NextPage = null;
            }
        }

        /// <summary>
        /// Check whether the Page does not have a Master.
        /// </summary>
        [Browsable(false)]
        public bool HasNoMaster
        {
            get
            {
                return Master == null;
            }
        }

        /// <summary>
        /// Check whether the Page has a Master.
        /// </summary>
        [Browsable(false)]
        public bool HasMaster
        {
            get
            {
                return Master != null;
            }
        }

        /// <summary>
        /// Check whether the page is a current page of the master.
        /// </summary>
        public bool IsCurrentPage
        {
            get
            {
                Master master = Master;
                // False whenever the page has no master.
                return master != null && master.CurrentPage == this;
            }
        }

        internal bool GetIsShown()
        {
            return _IsShown;
        }

        internal void SetIsShown(bool value)
        {
            _IsShown = value;
        }

        /// <summary>
        /// The is the counterpart to MasterPage.ComposePageComponents()
        /// and should compose the page specific controls for runtime.
        /// </summary>
        protected internal virtual void ComposePageComponents()
        {
        }

        public override ISite Site
        {
            get { return base.Site; }
            set
            {
                // The base site is assigned before the helper runs.
                base.Site = value;
                ComponentSiteHelper.ApplySite(value);
            }
        }

        /// <summary>
        /// Event arguments sent to resolve the next page
        /// </summary>
        public sealed class ResolveEventArgs : System.EventArgs
        {
            /// <summary>
            /// The page that is being resolved
            /// </summary>
            public readonly Page Page;
            /// <summary>
            /// EffectiveNextPage accepts only a Page, a Page[] or null here. Any other value makes
            /// it throw InvalidOperationException.
            /// </summary>
            private object _Result;

            /// <summary>
            /// Constructs a new resolve event args
            /// </summary>
            public ResolveEventArgs(Page page)
            {
                this.Page = page;
            }

            /// <summary>
            /// The resulting type that should be next in the chain
            /// </summary>
            public object Result
            {
                get
                {
                    return this._Result;
                }

                set
                {
                    this._Result = value;
                }
            }
        }

        /// <summary>
        /// Arguments for the ShowPage event
        /// </summary>
        public class ShowEventArgs : EventArgs
        {

            public readonly Master.PageDirection Direction;

            public ShowEventArgs(Master.PageDirection direction)
            {
                this.Direction = direction;
            }
        }

        public delegate void ResolveEventHandler(object sender, ResolveEventArgs e);
        public delegate void ShowEventHandler(object sender, ShowEventArgs e);
    }
}
