/*
 * Sixteen-entry natural matrix property with ulong elements, where each entry is exposed as its
 * own IPropertyNatural getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyNatural4x4 : IPropertyMatrix<Natural4x4, ulong>
    {

        /// <summary>
        /// Getter names carry two index digits from 11 through 44, with each digit running 1 to 4.
        /// All sixteen getters are read-only.
        /// </summary>
        IPropertyNatural Component11 { get; }

        IPropertyNatural Component12 { get; }

        IPropertyNatural Component13 { get; }

        IPropertyNatural Component14 { get; }

        IPropertyNatural Component21 { get; }

        IPropertyNatural Component22 { get; }

        IPropertyNatural Component23 { get; }

        IPropertyNatural Component24 { get; }

        IPropertyNatural Component31 { get; }

        IPropertyNatural Component32 { get; }

        IPropertyNatural Component33 { get; }

        IPropertyNatural Component34 { get; }

        IPropertyNatural Component41 { get; }

        IPropertyNatural Component42 { get; }

        IPropertyNatural Component43 { get; }

        IPropertyNatural Component44 { get; }

    }
}
