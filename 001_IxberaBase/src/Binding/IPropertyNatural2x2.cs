/*
 * Four-entry natural matrix property with ulong elements. Each entry is exposed as its own
 * read-only IPropertyNatural, named by two index digits.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyNatural2x2 : IPropertyMatrix<Natural2x2, ulong>
    {

        IPropertyNatural Component11 { get; }

        IPropertyNatural Component12 { get; }

        IPropertyNatural Component21 { get; }

        IPropertyNatural Component22 { get; }

    }
}
