/*
 * Extends IMaterial with casting values: liquidus and solidus temperatures, specific latent heat
 * and a fraction-solid spline, plus copying in both directions between casting materials.
 */
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public interface ICastingMaterial : IMaterial, ISharedObject
    {
        double LiquidusTemperature
        {
            get; set;
        }

        double SolidusTemperature
        {
            get; set;
        }

        double SpecificLatentHeat
        {
            get; set;
        }

        /// <summary>
        /// FractionSolid has no setter, so this interface offers no way to swap in another spline.
        /// </summary>
        ISplineReal FractionSolid
        {
            get;
        }

        IPropertyEntity FractionSolidProperty
        {
            get;
        }

        void CopyFrom(ICastingMaterial source);

        void CopyTo(ICastingMaterial target);
    }
}
