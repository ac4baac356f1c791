/*
 * Four-component natural vector property with ulong elements, where each of the four components is
 * a separate read-only IPropertyNatural getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyNatural4 : IPropertyVector<Natural4, ulong>
    {

        IPropertyNatural Component1 { get; }

        IPropertyNatural Component2 { get; }

        IPropertyNatural Component3 { get; }

        IPropertyNatural Component4 { get; }

    }
}
