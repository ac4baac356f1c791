/*
 * Describes one domain: a selection flag, display color, assigned material, discretization rank
 * and initial temperature, each paired with a property object. It is IDisposable, so whoever holds
 * it should call Dispose when done.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Analysis
{
    public interface IDomain : IEntity, ISharedObject, IDisposable
    {
        bool Selected
        {
            get; set;
        }

        IPropertyLogical SelectedProperty
        {
            get;
        }

        Color DisplayColor
        {
            get; set;
        }

        IPropertyColor DisplayColorProperty
        {
            get;
        }

        /// <summary>
        /// The specific material of this domain.
        /// </summary>
        IMaterial Material
        {
            get; set;
        }

        IPropertyEntity MaterialProperty
        {
            get;
        }

        /// <summary>
        /// Discretization rank: maximum feature to mesh ratio.
        /// </summary>
        long DiscretizationRank
        {
            get; set;
        }

        /// <summary>
        /// DiscretizationRank and InitialTemperature repeat members of the same names on IMaterial,
        /// so a domain carries its own values beside those of its material.
        /// </summary>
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
    }
}
