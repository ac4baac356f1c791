/*
 * Base contract extended by casting, molding and exothermic materials: an archive entity with
 * cloning, discretization rank, initial temperature and default diffusivity, plus splines for
 * thermal conductivity, density and specific heat capacity.
 */
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public interface IMaterial : IArchiveEntity, ISharedObject
    {
        /// <summary>
        /// Clone returns IMaterial, so a caller holding a subtype such as ICastingMaterial must
        /// cast the result back.
        /// </summary>
        IMaterial Clone();

        /// <summary>
        /// Discretization rank: maximum feature to mesh ratio.
        /// </summary>
        long DiscretizationRank
        {
            get; set;
        }

        IPropertyInteger DiscretizationRankProperty
        {
            get;
        }

        double InitialTemperature
        {
            get; set;
        }

        IPropertyReal InitialTemperatureProperty
        {
            get;
        }

        double DefaultDiffusivity
        {
            get; set;
        }

        IPropertyReal DefaultDiffusivityProperty
        {
            get;
        }

        /// <summary>
        /// The three splines are get-only; their property objects are IPropertyEntity, unlike the
        /// IPropertyReal used for the scalar settings above.
        /// </summary>
        ISplineReal ThermalConductivity
        {
            get;
        }

        IPropertyEntity ThermalConductivityProperty
        {
            get;
        }

        ISplineReal VolumetricMassDensity
        {
            get;
        }

        IPropertyEntity VolumetricMassDensityProperty
        {
            get;
        }

        ISplineReal SpecificHeatCapacity
        {
            get;
        }

        IPropertyEntity SpecificHeatCapacityProperty
        {
            get;
        }
    }
}
