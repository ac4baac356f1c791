/*
 * Four-entry real matrix property with double elements. Each entry is exposed as its own read-only
 * IPropertyReal, named by two index digits.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyReal2x2 : IPropertyMatrix<Real2x2, double>
    {

        IPropertyReal Component11 { get; }

        IPropertyReal Component12 { get; }

        IPropertyReal Component21 { get; }

        IPropertyReal Component22 { get; }

    }
}
