/*
 * Shows a global wait cursor when the message loop stays busy longer than the delay.
 * Application.Idle signals the shared switcher each time the loop goes idle. The cursor therefore
 * switches only when no idle arrives within the delay, and it is restored at the next idle. A
 * message filter suspends triggering while a non-client left mouse press is being handled.
 */
using System;
using System.Windows.Forms;

sealed class WaitCursorManager : IMessageFilter
{
    /// <summary>
    /// Created at type initialisation, which starts its pump thread and records the thread that
    /// first uses this class as the owner. Triggering stays off until SetCursor is given a non-null
    /// cursor.
    /// </summary>
    static CursorSwitcher _switcher = new CursorSwitcher(Cursors.WaitCursor, false);
    static EventHandler _idleHandler = new EventHandler(OnApplicationIdle);
    static WaitCursorManager _instance = new WaitCursorManager();
    static bool _registered;

    const int WM_NCLBUTTONDOWN = 0xA1;

    WaitCursorManager()
    {
    }

    public static Cursor GetCursor()
    {
        return _switcher.GetActiveCursor();
    }

    public static void SetCursor(Cursor cursor)
    {
        // Handlers are added or removed only when the cursor switches between null and non-null.
        // Repeated calls therefore never register twice, and _registered holds the
        // registered state.
        if (cursor != null && !_registered)
        {
            Application.Idle += _idleHandler;
            Application.AddMessageFilter(_instance);
            _registered = true;
        }
        else if (cursor == null && _registered)
        {
            Application.Idle -= _idleHandler;
            Application.RemoveMessageFilter(_instance);
            _registered = false;
        }

        _switcher.SetActiveCursor(cursor);
        // A null cursor also turns triggering off, so the switcher's timeouts change nothing.
        _switcher.SetAutoRelease(cursor != null);
    }

    public static TimeSpan GetDelay()
    {
        return _switcher.GetDelay();
    }

    public static void SetDelay(TimeSpan delay)
    {
        _switcher.SetDelay(delay);
    }

    static void OnApplicationIdle(object sender, EventArgs e)
    {
        _switcher.Signal();
    }

    bool IMessageFilter.PreFilterMessage(ref Message m)
    {
        // Non-client left clicks, such as on the title bar, stop triggering, and any other message
        // turns it back on. Returning false lets every message pass on.
        if (m.Msg == WM_NCLBUTTONDOWN)
            _switcher.SetAutoRelease(false);
        else
            _switcher.SetAutoRelease(true);
        return false;
    }
}
