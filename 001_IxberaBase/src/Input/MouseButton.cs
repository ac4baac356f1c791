/*
 * Mouse buttons with None at zero. Primary is an alias of Left and compares equal to it.
 */
namespace Ixbera.Base.Input
{
    public enum MouseButton
    {

        None,

        Left,

        Middle,

        Right,

        Primary = Left

    }
}
