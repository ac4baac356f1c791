/*
 * Nine-entry real matrix property with double elements, where each entry is its own IPropertyReal
 * getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyReal3x3 : IPropertyMatrix<Real3x3, double>
    {

        /// <summary>
        /// Both index digits run from 1 to 3, which gives nine read-only getters from 11 through
        /// 33.
        /// </summary>
        IPropertyReal Component11 { get; }

        IPropertyReal Component12 { get; }

        IPropertyReal Component13 { get; }

        IPropertyReal Component21 { get; }

        IPropertyReal Component22 { get; }

        IPropertyReal Component23 { get; }

        IPropertyReal Component31 { get; }

        IPropertyReal Component32 { get; }

        IPropertyReal Component33 { get; }

    }
}
