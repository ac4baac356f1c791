/*
 * Four-component real vector property with double elements, where each of the four components is a
 * separate IPropertyReal getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyReal4 : IPropertyVector<Real4, double>
    {

        IPropertyReal Component1 { get; }

        IPropertyReal Component2 { get; }

        IPropertyReal Component3 { get; }

        IPropertyReal Component4 { get; }

    }
}
