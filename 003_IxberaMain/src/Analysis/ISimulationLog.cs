using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Value selects what is logged and Aggregation how samples over a domain combine into Curve.
    /// </summary>
    public interface ISimulationLog : IEntity, ISharedObject, IDisposable
    {
        bool Selected
        {
            get; set;
        }

        IPropertyLogical SelectedProperty
        {
            get;
        }       

        /// <summary>
        /// Aggregate becomes value in the domain filter.
        /// </summary>
        SimulationLogValueEnum Value
        {
            get; set;
        }

        IPropertyEnumeration ValueProperty
        {
            get;
        }

        /// <summary>
        /// Aggregate becomes curve in the domain filter.
        /// </summary>
        SimulationLogAggregationEnum Aggregation
        {
            get; set;
        }

        IPropertyEnumeration AggregationProperty
        {
            get;
        }

        /// <summary>
        /// Location used when only a single point is logged, e.g., during <see cref="SimulationLogValueEnum.TemperatureAtLocation"/>.
        /// </summary>
        Real3 Location
        {
            get; set;
        }

        IPropertyReal3 LocationProperty
        {
            get;
        }

        IDomain Domain
        {
            get; set;
        }

        IPropertyEntity DomainProperty
        {
            get;
        }

        /// <summary>
        /// Curve has a setter, so the logged data can be replaced as a whole rather than only
        /// appended.
        /// </summary>
        ISplineReal Curve
        {
            get; set;
        }

        IPropertyEntity CurveProperty
        {
            get;
        }
    }
}
