/*
 * Two-component integer vector property with long elements, where each component is its own
 * IPropertyInteger.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyInteger2 : IPropertyVector<Integer2, long>
    {

        IPropertyInteger Component1 { get; }

        IPropertyInteger Component2 { get; }

    }
}
