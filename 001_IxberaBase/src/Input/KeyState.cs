/*
 * Key states, where Released aliases Up and Pressed aliases Down, so each pair compares equal.
 */
namespace Ixbera.Base.Input
{
    public enum KeyState
    {

        Up,

        Down,

        Released = Up,

        Pressed = Down

    }
}
