/*
 * Sixteen-entry real matrix property with double elements, where each entry is exposed as its own
 * IPropertyReal getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyReal4x4 : IPropertyMatrix<Real4x4, double>
    {

        /// <summary>
        /// Getter names carry two index digits from 11 through 44, with each digit running 1 to 4.
        /// All sixteen getters are read-only.
        /// </summary>
        IPropertyReal Component11 { get; }

        IPropertyReal Component12 { get; }

        IPropertyReal Component13 { get; }

        IPropertyReal Component14 { get; }

        IPropertyReal Component21 { get; }

        IPropertyReal Component22 { get; }

        IPropertyReal Component23 { get; }

        IPropertyReal Component24 { get; }

        IPropertyReal Component31 { get; }

        IPropertyReal Component32 { get; }

        IPropertyReal Component33 { get; }

        IPropertyReal Component34 { get; }

        IPropertyReal Component41 { get; }

        IPropertyReal Component42 { get; }

        IPropertyReal Component43 { get; }

        IPropertyReal Component44 { get; }

    }
}
