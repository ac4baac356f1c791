/*
 * Number display styles, Fixed or Scientific, stored as ulong values 0 and 1.
 */
namespace Ixbera.Base.Binding
{
    public enum NumericFormat : ulong
    {

        Fixed = 0,

        Scientific = 1

    }
}
