/*
 * Shows a cursor for a using block that lasts past 200 ms, and Dispose ends the wait and restores
 * the cursor.
 */
using System;
using System.Windows.Forms;

class CursorScope : IDisposable
{
    public CursorScope(Cursor waitingCursor)
    {
        _switcher = new CursorSwitcher(waitingCursor, TimeSpan.FromMilliseconds(200));
    }

    public void Dispose()
    {
        _switcher.Dispose();
    }

    CursorSwitcher _switcher;
}
