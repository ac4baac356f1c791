/*
 * Four-component integer vector property with long elements, where each of the four components is
 * a separate read-only IPropertyInteger getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyInteger4 : IPropertyVector<Integer4, long>
    {

        IPropertyInteger Component1 { get; }

        IPropertyInteger Component2 { get; }

        IPropertyInteger Component3 { get; }

        IPropertyInteger Component4 { get; }

    }
}
