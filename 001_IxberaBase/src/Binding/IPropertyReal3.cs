/*
 * Three-component real vector property with double elements, where each component is a separate
 * read-only IPropertyReal.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyReal3 : IPropertyVector<Real3, double>
    {

        IPropertyReal Component1 { get; }

        IPropertyReal Component2 { get; }

        IPropertyReal Component3 { get; }

    }
}
