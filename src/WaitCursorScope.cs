/*
 * A using-block scope that shows the standard wait cursor once the block lasts over 200 ms.
 */
using System.Windows.Forms;

sealed class WaitCursorScope : CursorScope
{
    public WaitCursorScope() : base(Cursors.WaitCursor)
    {
    }
}
