/*
 * Two-component real vector property with double elements, where each component is an
 * IPropertyReal.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyReal2 : IPropertyVector<Real2, double>
    {

        IPropertyReal Component1 { get; }

        IPropertyReal Component2 { get; }

    }
}
