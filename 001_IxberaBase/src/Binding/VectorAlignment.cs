/*
 * Row or column orientation, used as the type of IPropertyVector.Alignment.
 */
namespace Ixbera.Base.Binding
{
    public enum VectorAlignment : ulong
    {

        Row = 0,

        Column = 1

    }
}
