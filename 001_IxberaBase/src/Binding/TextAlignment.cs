/*
 * Horizontal text alignment choices, Left, Center and Right, with ulong values 0 to 2.
 */
namespace Ixbera.Base.Binding
{
    public enum TextAlignment : ulong
    {

        Left = 0,

        Center = 1,

        Right = 2

    }
}
