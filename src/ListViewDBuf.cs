/*
 * A ListView that paints through an off-screen buffer and passes every notify message except 0x14
 * to the base handler.
 */
using System.Windows.Forms;

namespace EXEStart;

internal class ListViewDBuf : ListView
{
    public ListViewDBuf()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.EnableNotifyMessage, true);
    }

    protected override void OnNotifyMessage(Message m)
    {
        //Filter out the WM_ERASEBKGND message
        if (m.Msg != 0x14)
            base.OnNotifyMessage(m);
    }
}
