/*
 * Numeric property for vectors, adding a read-only row or column Alignment.
 */
namespace Ixbera.Base.Binding
{
    public interface IPropertyVector : IPropertyNumeric
    {

        VectorAlignment Alignment { get; }

    }
}
