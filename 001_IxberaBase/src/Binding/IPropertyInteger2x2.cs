/*
 * Four-entry integer matrix property with long elements. Each entry is exposed as its own
 * read-only IPropertyInteger, named by two index digits.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyInteger2x2 : IPropertyMatrix<Integer2x2, long>
    {

        IPropertyInteger Component11 { get; }

        IPropertyInteger Component12 { get; }

        IPropertyInteger Component21 { get; }

        IPropertyInteger Component22 { get; }

    }
}
