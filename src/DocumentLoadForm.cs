/*
 * Modal dialog that loads, fetches, submits, opens and saves a Document2 through a
 * DocumentRepository, running each slow step on a BackgroundWorker. ShowDocumentDialog stores the
 * repository and starting document, shows the form, and returns whatever _document holds when the
 * form closes. Each Begin method calls BeginBusy, creates a fresh worker and wires up a DoWork and
 * RunWorkerCompleted pair. Each DoWork puts either its result or the caught exception into
 * e.Result. Each completion handler calls EndBusy, branches on the result type and may start the
 * same step again as a retry.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

internal sealed partial class DocumentLoadForm : Form
{
    string _displayName;
    Document2 _document;
    /// <summary>
    /// This is the worker started most recently; OnClosing checks it.
    /// </summary>
    BackgroundWorker _worker;
    DocumentRepository _repository;
    /// <summary>
    /// Holds the busy message that the timer alternates with another resource string.
    /// </summary>
    string _statusText;

    public DocumentLoadForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Every worker handler and UI update goes through here, so any of them running before
    /// ShowDocumentDialog sets the repository throws InvalidOperationException.
    /// </summary>
    public DocumentRepository GetStore()
    {
        if (_repository == null)
            throw new InvalidOperationException(StringTable4.airm(-662493049));
        return _repository;
    }

    public string GetDisplayName()
    {
        if (_displayName == null && _repository != null)
            _displayName = _repository.ngv().aelc();
        return _displayName;
    }

    public void SetDisplayName(string displayName)
    {
        _displayName = displayName;
    }

    public Document2 GetDocument()
    {
        return _document;
    }

    public void SetDocument(Document2 document)
    {
        _document = document;
    }

    public bool GetMultiline()
    {
        return SourceTextBox.Multiline;
    }

    public void SetMultiline(bool multiline)
    {
        SourceTextBox.Multiline = multiline;
    }

    /// <summary>
    /// Blocks until the form closes; the returned document can differ from the one passed in, or be
    /// null after a clear or a failed fetch.
    /// </summary>
    public Document2 ShowDocumentDialog(DocumentRepository repository, Document2 document)
    {
        if (repository == null)
            throw new ArgumentNullException(StringTable4.airm(-661709845));
        _repository = repository;
        _document = document;
        ShowDialog();
        return _document;
    }

    /// <summary>
    /// The name is set first so that OnLoad formats the captions with it instead of the
    /// repository-derived name.
    /// </summary>
    public Document2 ShowDocumentDialogWithName(DocumentRepository repository, Document2 document, string displayName)
    {
        SetDisplayName(displayName);
        return ShowDocumentDialog(repository, document);
    }

    /// <summary>
    /// Skipped when no repository is set, so a form shown without ShowDocumentDialog neither
    /// formats its captions nor throws from GetStore.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (_repository != null)
        {
            // The designer texts act as format strings, and the display name fills their
            // placeholders.
            Text = string.Format(Text, GetDisplayName());
            TitleLabel.Text = string.Format(TitleLabel.Text, GetDisplayName());
            UpdateButtons();
        }
    }

    /// <summary>
    /// Catching every exception into e.Result keeps e.Error null, so the completion handler can
    /// read e.Result without it rethrowing.
    /// </summary>
    void LoadWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        string source = e.Argument as string;
        try
        {
            e.Result = GetStore().__nbe4c0f21eefe067328ab1577(source);
        }
        catch (Exception exception)
        {
            e.Result = exception;
        }
    }

    /// <summary>
    /// A Document2 result is kept only if arzk reports Valid, and is otherwise passed to
    /// __n1e5973992ac89787a9dabd31. Any other non-exception result, null included, shows a message
    /// built from the source text.
    /// </summary>
    void LoadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        EndBusy();
        if (e.Result is Document2)
        {
            Document2 document = e.Result as Document2;
            if (document.arzk() == ValidationStatus.Valid)
            {
                GetStore().__nbe4c0f21eefe067328ab1577(document);
                _document = document;
                SourceTextBox.Text = null;
            }
            else
            {
                GetStore().__n1e5973992ac89787a9dabd31(document);
            }
        }
        else if (e.Result is Exception)
        {
            Exception exception = e.Result as Exception;
            // These two exception types only show their message. Other failures ask, with No as
            // the default button, whether to save a request built from the source text to a file.
            if (exception is AuthenticationFailedException || exception is DocumentAccessException)
            {
                CryptoHelper.bjgj(Resources2.GetResourceString03(), exception.Message);
            }
            else
            {
                string address = GetStore().ngv().azao();
                address = address.Replace(StringTable4.airm(-661709856), StringTable4.airm(-661709945));
                string message;
                if (exception is WebException)
                    message = string.Format(Resources2.GetResourceString07(), address);
                else
                    message = string.Format(Resources2.GetResourceString02(), exception.Message, address);
                if (MessageBox.Show(message, Resources2.GetResourceString03(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    Document2 request = GetStore().__n8b87f9f5fab3978405e97ed0(SourceTextBox.Text);
                    SaveDocument(request);
                }
            }
        }
        else
        {
            string message = string.Format(Resources2.GetResourceString15(), SourceTextBox.Text);
            CryptoHelper.bjgj(Resources2.GetResourceString16(), message);
        }
        UpdateButtons();
        UpdateFetchButton();
    }

    /// <summary>
    /// Submits only a Valid document; otherwise nothing is sent, e.Result stays null, and the
    /// completion handler clears the document.
    /// </summary>
    void SubmitWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        try
        {
            if (_document.arzk() == ValidationStatus.Valid)
                GetStore().__nafee581d7a8c6e97dc92612e(_document);
        }
        catch (Exception exception)
        {
            e.Result = exception;
        }
    }

    /// <summary>
    /// A cancellation shows a message and falls through to clearing. Any other exception offers a
    /// retry with Yes as the default button, and a retry returns early so the document is kept.
    /// </summary>
    void SubmitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        EndBusy();
        if (e.Result is Exception)
        {
            Exception exception = e.Result as Exception;
            if (e.Result is CancelledException)
            {
                CryptoHelper.bjgj(Resources2.GetResourceString11(), Resources2.GetResourceString12());
            }
            else
            {
                string message;
                if (exception is WebException)
                    message = Resources2.GetResourceString09();
                else
                    message = string.Format(Resources2.GetResourceString10(), exception.Message);
                if (MessageBox.Show(message, Resources2.GetResourceString11(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    BeginSubmit();
                    return;
                }
            }
        }
        GetStore().__nbe4c0f21eefe067328ab1577();
        _document = null;
        UpdateButtons();
    }

    void FetchWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        try
        {
            e.Result = GetStore().ngv(_document, true);
        }
        catch (Exception exception)
        {
            e.Result = exception;
        }
    }

    /// <summary>
    /// Choosing Yes on the retry prompt restarts the fetch and skips the store update below.
    /// Otherwise the store receives the new document, or gets the parameterless call when none is
    /// held.
    /// </summary>
    void FetchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        EndBusy();
        if (e.Result is Document2)
        {
            _document = e.Result as Document2;
        }
        else if (e.Result is Exception)
        {
            Exception exception = e.Result as Exception;
            if (exception is AuthenticationFailedException || exception is DocumentAccessException)
            {
                CryptoHelper.bjgj(Resources2.GetResourceString03(), exception.Message);
                _document = null;
            }
            else
            {
                string message;
                if (exception is WebException)
                    message = string.Format(Resources2.GetResourceString32());
                else
                    message = string.Format(Resources2.GetResourceString33(), exception.Message);
                if (MessageBox.Show(message, Resources2.GetResourceString03(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    BeginFetch();
                    return;
                }
            }
        }
        else
        {
            // A result that is neither a document nor an exception drops the held document.
            MessageBox.Show(Resources2.GetResourceString04(), Resources2.GetResourceString03(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            _document = null;
        }
        if (_document != null)
            GetStore().__nbe4c0f21eefe067328ab1577(_document);
        else
            GetStore().__nbe4c0f21eefe067328ab1577();
        SourceTextBox.Text = null;
        UpdateButtons();
        UpdateFetchButton();
    }

    /// <summary>
    /// While busy, this fires every 1000 ms and swaps the status box between _statusText and
    /// another resource string. Refresh repaints the box at once.
    /// </summary>
    void OnStatusTimerTick(object sender, EventArgs e)
    {
        if (StatusTextBox.Text == Resources2.GetResourceString48())
            StatusTextBox.Text = _statusText;
        else
            StatusTextBox.Text = Resources2.GetResourceString48();
        Refresh();
    }

    /// <summary>
    /// Refresh shows the disabled controls and the wait cursor before the worker starts.
    /// </summary>
    void BeginBusy(string statusText)
    {
        _statusText = statusText;
        StatusTextBox.Text = _statusText;
        ButtonPanel.Enabled = false;
        FetchButton.Enabled = false;
        Cursor = Cursors.WaitCursor;
        Refresh();
        StatusTimer.Start();
    }

    /// <summary>
    /// Only the button panel is re-enabled; the fetch button waits for UpdateFetchButton to check
    /// the source text again.
    /// </summary>
    void EndBusy()
    {
        StatusTimer.Stop();
        Cursor = Cursors.Default;
        ButtonPanel.Enabled = true;
    }

    void SaveDocument(Document2 document)
    {
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.Title = Resources2.GetResourceString34();
        dialog.Filter = Resources2.GetResourceString27();
        dialog.FileName = StringTable4.airm(-661709917);
        dialog.DefaultExt = StringTable4.airm(-661709903);
        if (dialog.ShowDialog() == DialogResult.OK)
            GetStore().__n8b87f9f5fab3978405e97ed0(dialog.FileName, document);
    }

    void BeginFetch()
    {
        BeginBusy(Resources2.GetResourceString01());
        _worker = new BackgroundWorker();
        _worker.DoWork += FetchWorker_DoWork;
        _worker.RunWorkerCompleted += FetchWorker_RunWorkerCompleted;
        _worker.RunWorkerAsync();
    }

    /// <summary>
    /// The chosen file is read into a document, which is passed to __n9339953eef031113b0ba0b6e. It
    /// is then fetched if Valid, or handed to __n1e5973992ac89787a9dabd31 otherwise; a null read
    /// stops after the text is cleared.
    /// </summary>
    void OpenDocument()
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Title = Resources2.GetResourceString28();
        dialog.Filter = Resources2.GetResourceString27();
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            SourceTextBox.Text = null;
            UpdateFetchButton();
            Document2 document = GetStore().__nafee581d7a8c6e97dc92612e(dialog.FileName);
            if (document != null)
            {
                GetStore().__n9339953eef031113b0ba0b6e(document);
                if (document.arzk() == ValidationStatus.Valid)
                {
                    _document = document;
                    BeginFetch();
                    return;
                }
                GetStore().__n1e5973992ac89787a9dabd31(document);
            }
        }
    }

    void BeginLoad(string source)
    {
        BeginBusy(Resources2.GetResourceString01());
        _worker = new BackgroundWorker();
        _worker.DoWork += LoadWorker_DoWork;
        _worker.RunWorkerCompleted += LoadWorker_RunWorkerCompleted;
        // The source text is passed as the worker argument, so DoWork never reads the text box
        // from the background thread.
        _worker.RunWorkerAsync(source);
    }

    void BeginSubmit()
    {
        BeginBusy(Resources2.GetResourceString08());
        _worker = new BackgroundWorker();
        _worker.DoWork += SubmitWorker_DoWork;
        _worker.RunWorkerCompleted += SubmitWorker_RunWorkerCompleted;
        _worker.RunWorkerAsync();
    }

    /// <summary>
    /// Save and Clear are enabled only while a document is held. The details box shows the
    /// document's bkdi text, or the store's text when no document is held.
    /// </summary>
    void UpdateButtons()
    {
        SaveButton.Enabled = _document != null;
        ClearButton.Enabled = _document != null;
        StatusTextBox.Text = GetStore().__nf0106b03ec2cbf3c43396d7f(_document);
        if (_document != null)
            DetailsTextBox.Text = _document.bkdi();
        else
            DetailsTextBox.Text = GetStore().__n176b92f36cbee82bcb8fa161();
    }

    void UpdateFetchButton()
    {
        // Text made only of whitespace counts as empty, so "  " leaves Fetch disabled.
        FetchButton.Enabled = SourceTextBox.Text != null && SourceTextBox.Text.Trim().Length > 0;
    }

    void OnSourceTextChanged(object sender, EventArgs e)
    {
        UpdateFetchButton();
    }

    void OnFetchClick(object sender, EventArgs e)
    {
        BeginLoad(SourceTextBox.Text);
    }

    void OnSaveClick(object sender, EventArgs e)
    {
        SaveDocument(_document);
    }

    void OnOpenClick(object sender, EventArgs e)
    {
        OpenDocument();
    }

    /// <summary>
    /// After Yes, the source text is cleared and the submit worker runs; its completion handler
    /// drops the held document.
    /// </summary>
    void OnClearClick(object sender, EventArgs e)
    {
        if (MessageBox.Show(Resources2.GetResourceString05(), Resources2.GetResourceString06(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            SourceTextBox.Text = null;
            UpdateFetchButton();
            BeginSubmit();
        }
    }

    /// <summary>
    /// Refuses any close, including one from the OK button, while the last started worker is still
    /// busy.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        if (_worker != null && _worker.IsBusy)
            e.Cancel = true;
    }
}
