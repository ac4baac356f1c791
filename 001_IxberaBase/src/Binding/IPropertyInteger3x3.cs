/*
 * Nine-entry integer matrix property with long elements, where each entry is its own
 * IPropertyInteger getter.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyInteger3x3 : IPropertyMatrix<Integer3x3, long>
    {

        /// <summary>
        /// Both index digits run from 1 to 3, which gives nine read-only getters from 11 through
        /// 33.
        /// </summary>
        IPropertyInteger Component11 { get; }

        IPropertyInteger Component12 { get; }

        IPropertyInteger Component13 { get; }

        IPropertyInteger Component21 { get; }

        IPropertyInteger Component22 { get; }

        IPropertyInteger Component23 { get; }

        IPropertyInteger Component31 { get; }

        IPropertyInteger Component32 { get; }

        IPropertyInteger Component33 { get; }

    }
}
