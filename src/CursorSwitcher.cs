/*
 * Switches Cursor.Current to a waiting cursor when its delay runs out and restores the saved
 * cursor on release. It builds on ThreadInputAttacher, so the change is made from the pump thread
 * while that thread is attached to the owner's input.
 */
using System;
using System.Windows.Forms;

sealed class CursorSwitcher : ThreadInputAttacher, IDelayedTarget
{
    Cursor _oldCursor;
    Cursor _waitingCursor;

    public static readonly TimeSpan DefaultDelay = new TimeSpan(0, 0, 0, 0, 500);

    public CursorSwitcher(Cursor waitingCursor, TimeSpan interval, bool enabled) : base(interval, enabled)
    {
        _waitingCursor = waitingCursor;
    }

    public CursorSwitcher(Cursor waitingCursor, TimeSpan interval) : this(waitingCursor, interval, true)
    {
    }

    public CursorSwitcher(Cursor waitingCursor) : this(waitingCursor, DefaultDelay)
    {
    }

    public CursorSwitcher(Cursor waitingCursor, bool enabled) : this(waitingCursor, DefaultDelay, enabled)
    {
    }

    public override void OnTriggered()
    {
        // Attaching first lets the cursor set from the pump thread apply to the owner thread's
        // input state, and OnRelease restores the cursor before detaching for the same reason.
        base.OnTriggered();

        _oldCursor = Cursor.Current;
        Cursor.Current = _waitingCursor;
    }

    public override void OnRelease()
    {
        Cursor.Current = _oldCursor;
        base.OnRelease();
    }

    public Cursor GetActiveCursor()
    {
        return _waitingCursor;
    }

    public void SetActiveCursor(Cursor value)
    {
        _waitingCursor = value;
    }
}
