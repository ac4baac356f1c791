using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Set FieldModulus, FieldDomains and the domain ids before StartComputation; the segment field
    /// and counts follow from them.
    /// </summary>
    public interface IVolumetricHotspotDetection : IEntity
    {
        /// <summary>
        /// A scalar field representing the temperature time constant for each grid cell in the part volume.
        /// </summary>
        IDenseScalarField<double> FieldModulus
        {
            get; set;
        }

        /// <summary>
        /// A datafield of unique ids representing the domains the current grid cell is part of.
        /// </summary>
        IDenseDataField<UniqueId> FieldDomains
        {
            get; set;
        }

        /// <summary>
        /// A datafield of unique ids representing the hotspots the current grid cell is part of.
        /// </summary>
        IDenseScalarField<ulong> FieldHotspotSegments
        {
            get;
        }

        /// <summary>
        /// The volume of the current set of domains.
        /// </summary>
        double DomainVolume
        {
            get;
        }

        /// <summary>
        /// The number of hotspots computed.
        /// </summary>
        ulong HotspotCount
        {
            get;
        }

        /// <summary>
        /// Intensity variation between local maxima and their related saddle points.
        /// </summary>
        double PersistenceThreshold
        {
            get; set;
        }

        /// <summary>
        /// An error description if <see cref="ITask.State"/> is <see cref="AsyncState.Failed"/>.
        /// </summary>
        string LastError
        {
            get;
        }

        void AddDomainId(UniqueId id);

        void RemoveDomainId(UniqueId id);

        void ClearDomainIds();

        /// <summary>
        /// Takes the same zero to HotspotCount minus one range as GetHotspotSegmentVolume.
        /// </summary>
        Natural3 GetHotspot(ulong hotspotIndex);

        /// <summary>
        /// Returns the volume of a specific hotspot segment.
        /// </summary>
        /// <param name="hotspotIndex">A hotspot index, between zero and <see cref="HotspotCount"/> minus one.</param>
        /// <returns>The volume of the specified hotspot.</returns>
        double GetHotspotSegmentVolume(ulong hotspotIndex);

        /// <summary>
        /// Starts the computation of hotspots.
        /// </summary>
        ITask StartComputation();
    }
}
