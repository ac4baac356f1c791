/*
 * Two-component natural vector property with ulong elements, where each component is its own
 * IPropertyNatural.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyNatural2 : IPropertyVector<Natural2, ulong>
    {

        IPropertyNatural Component1 { get; }

        IPropertyNatural Component2 { get; }

    }
}
