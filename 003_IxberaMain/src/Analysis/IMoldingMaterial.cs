/*
 * Adds nothing to IMaterial except copying to and from other molding materials.
 */
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public interface IMoldingMaterial : IMaterial, ISharedObject
    {
        void CopyFrom(IMoldingMaterial source);

        void CopyTo(IMoldingMaterial target);
    }
}
