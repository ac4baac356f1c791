/*
 * Material contract for an exothermic compound, adding ignition temperature, total reaction time,
 * total specific reaction heat and a reaction-heat spline to IMaterial, with copying to and from
 * other compounds.
 */
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public interface IExothermicCompound : IMaterial, ISharedObject
    {
        double IgnitionTemperature
        {
            get; set;
        }

        double TotalReactionTime
        {
            get; set;
        }

        double TotalSpecificReactionHeat
        {
            get; set;
        }

        /// <summary>
        /// Get-only, so this interface offers no way to swap in another spline.
        /// </summary>
        ISplineReal SpecificReactionHeat
        {
            get;
        }

        IPropertyEntity SpecificReactionHeatProperty
        {
            get;
        }

        void CopyFrom(IExothermicCompound source);

        void CopyTo(IExothermicCompound target);
    }
}
