/*
 * Nine-entry natural matrix property with ulong elements, where each entry is its own
 * IPropertyNatural getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyNatural3x3 : IPropertyMatrix<Natural3x3, ulong>
    {

        /// <summary>
        /// Both index digits run from 1 to 3, which gives nine read-only getters from 11 through
        /// 33.
        /// </summary>
        IPropertyNatural Component11 { get; }

        IPropertyNatural Component12 { get; }

        IPropertyNatural Component13 { get; }

        IPropertyNatural Component21 { get; }

        IPropertyNatural Component22 { get; }

        IPropertyNatural Component23 { get; }

        IPropertyNatural Component31 { get; }

        IPropertyNatural Component32 { get; }

        IPropertyNatural Component33 { get; }

    }
}
