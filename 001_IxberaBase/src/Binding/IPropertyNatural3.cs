/*
 * Three-component natural vector property with ulong elements, where each of the three components
 * is a separate read-only IPropertyNatural.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyNatural3 : IPropertyVector<Natural3, ulong>
    {

        IPropertyNatural Component1 { get; }

        IPropertyNatural Component2 { get; }

        IPropertyNatural Component3 { get; }

    }
}
