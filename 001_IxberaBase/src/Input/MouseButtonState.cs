/*
 * Mouse button state, either Up (0) or Down (1).
 */
namespace Ixbera.Base.Input
{
    public enum MouseButtonState
    {

        Up,

        Down

    }
}
