/*
 * Three-component integer vector property with long elements, where each of the three components
 * is a separate read-only IPropertyInteger.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyInteger3 : IPropertyVector<Integer3, long>
    {

        IPropertyInteger Component1 { get; }

        IPropertyInteger Component2 { get; }

        IPropertyInteger Component3 { get; }

    }
}
