/*
 * Modifier keys, where None is zero and Shift, Control and Alt take the values 16, 17 and 18.
 */
namespace Ixbera.Base.Input
{
    public enum KeyModifier
    {

        None,

        Shift = 16,

        Control = 17,

        Alt = 18

    }
}
