/*
 * Shows at most one customer experience opt-in dialog at a time. SetState creates a CeipOptInForm
 * under s_InstanceLock, with a named mutex as a guard: if another holder already created that
 * name, the call returns without showing anything. The dialog is shown modally, then disposed and
 * cleared from the shared static field. A call made while a dialog exists activates that dialog
 * instead, on the form's own thread. IsRunning reads the same field under the same lock, and Reset
 * runs a formless message loop around a tray object.
 */
using Talrono.Evsatia.NET.Ceip;

using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

sealed class ApplicationHost
    : IStateSetter
{
    /// <summary>
    /// Holds the dialog created by SetState; it is set and cleared under s_InstanceLock and is
    /// non-null while that dialog is alive.
    /// </summary>
    static Form? s_MigrationForm;

    static readonly ApplicationHost s_Instance = new();
    static readonly object s_InstanceLock = new();

    public static ApplicationHost GetInstance() => s_Instance;

    public void Reset()
    {
        Application.EnableVisualStyles();
        // Blocks the calling thread for 3000 ms before the tray object is created.
        Thread.Sleep(3000);
        // The using declaration disposes the tray only after Application.Run returns, when the
        // message loop ends.
        using var tray = new CeipFeedbackTray();
        Application.Run();
    }

    public void SetState(bool showInTaskbar, bool forceOptIn)
    {
        Form? form;
        // Stays null when a form already exists, so the finally block only closes a mutex that
        // this call opened.
        Mutex? mutex = null;
        lock (s_InstanceLock)
        {
            form = s_MigrationForm;
            if (form is null)
            {
                mutex = new Mutex(
                    initiallyOwned: true,
                    ReadertCeipStrings.OptInRequestDialogUniqueMutexName,
                    out var createdNew);
                // createdNew is false when the name already exists elsewhere; the call then gives
                // up silently without showing a dialog.
                if (!createdNew)
                {
                    mutex.Dispose();
                    return;
                }

                try
                {
                    s_MigrationForm = new CeipOptInForm()
                    {
                        ForceOptIn = forceOptIn
                    };
                }
                catch
                {
                    // Closes the mutex handle if building the form throws, then rethrows the
                    // exception.
                    mutex.Dispose();
                    throw;
                }
            }
        }

        try
        {
            // A null snapshot means this call created the dialog; a non-null one means another
            // caller's dialog is already up.
            if (form is null)
            {
                if (!showInTaskbar)
                {
                    s_MigrationForm!.MinimizeBox = false;
                    s_MigrationForm.ShowInTaskbar = false;
                }

                // ShowDialog blocks until the dialog closes, and the lock is not held meanwhile,
                // so other callers can see the form and activate it.
                s_MigrationForm!.ShowDialog();

                lock (s_InstanceLock)
                {
                    s_MigrationForm.Dispose();
                    s_MigrationForm = null;
                }
            }
            else
            {
                try
                {
                    // Any exception while activating another caller's form is swallowed.
                    InvokeLazy(form, () => form.Activate());
                }
                catch
                {
                    // Do nothing.
                }
            }
        }
        finally
        {
            // Closes this call's mutex handle only after the dialog has been shown and cleared.
            mutex?.Dispose();
        }
    }

    internal static bool IsRunning()
    {
        lock (s_InstanceLock)
        {
            return s_MigrationForm is not null;
        }
    }

    /// <summary>
    /// Invoke blocks the caller until method has run on the control's thread; from that thread the
    /// method is called directly.
    /// </summary>
    static void InvokeLazy(ISynchronizeInvoke control, Action method)
    {
        if (control.InvokeRequired)
        {
            control.Invoke(method, null);
        }
        else
        {
            method();
        }
    }
}
