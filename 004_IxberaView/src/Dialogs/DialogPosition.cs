/*
 * Screen positions for a dialog, stored as unsigned 64-bit values.
 */
namespace Ixbera.View.Dialogs
{
    public enum DialogPosition : ulong
    {
        Left,
        Center,
        Right,
        Bottom
    }
}
