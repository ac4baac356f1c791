/*
 * Sixteen-entry integer matrix property with long elements, where each entry is exposed as its own
 * IPropertyInteger getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyInteger4x4 : IPropertyMatrix<Integer4x4, long>
    {

        /// <summary>
        /// Getter names carry two index digits from 11 through 44, with each digit running 1 to 4.
        /// All sixteen getters are read-only.
        /// </summary>
        IPropertyInteger Component11 { get; }

        IPropertyInteger Component12 { get; }

        IPropertyInteger Component13 { get; }

        IPropertyInteger Component14 { get; }

        IPropertyInteger Component21 { get; }

        IPropertyInteger Component22 { get; }

        IPropertyInteger Component23 { get; }

        IPropertyInteger Component24 { get; }

        IPropertyInteger Component31 { get; }

        IPropertyInteger Component32 { get; }

        IPropertyInteger Component33 { get; }

        IPropertyInteger Component34 { get; }

        IPropertyInteger Component41 { get; }

        IPropertyInteger Component42 { get; }

        IPropertyInteger Component43 { get; }

        IPropertyInteger Component44 { get; }

    }
}
