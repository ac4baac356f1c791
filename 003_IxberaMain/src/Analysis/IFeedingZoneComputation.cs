using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Set FieldModulus and FieldSubdomains and add cast part ids and hotspots before
    /// StartComputation, since the output fields derive from them.
    /// </summary>
    public interface IFeedingZoneComputation : IEntity
    {
        /// <summary>
        /// A scalar field representing the temperature time constant for each grid cell in the part volume.
        /// </summary>
        IDenseScalarField<double> FieldModulus
        {
            get; set;
        }

        /// <summary>
        /// A datafield of unique ids representing the subdomains each grid cell is part of.
        /// </summary>
        IDenseDataField<UniqueId> FieldSubdomains
        {
            get; set;
        }

        /// <summary>
        /// A scalar field representing the feeding zone each grid cell in the part volume belongs to.
        /// </summary>
        IDenseScalarField<ulong> FieldFeedingZones
        {
            get;
        }

        /// <summary>
        /// A scalar field representing the solidification arrival time of each grid cell in the part volume.
        /// </summary>
        IDenseScalarField<double> FieldArrivalTime
        {
            get;
        }

        /// <summary>
        /// The volume of the current set of subdomains.
        /// </summary>
        double CastPartVolume
        {
            get;
        }

        /// <summary>
        /// The number of feeding zones computed.
        /// </summary>
        ulong FeedingZoneCount
        {
            get;
        }

        /// <summary>
        /// An error description if <see cref="ITask.State"/> is <see cref="AsyncState.Failed"/>.
        /// </summary>
        string LastError
        {
            get;
        }

        /// <summary>
        /// Hotspots are given as grid positions and serve as the seeds the feeding zones grow from.
        /// </summary>
        void AddHotspot(Natural3 gridPosition);

        void RemoveHotspot(Natural3 gridPosition);

        void ClearHotspots();

        void AddCastPartId(UniqueId id);

        void RemoveCastPartId(UniqueId id);

        void ClearCastPartIds();

        /// <summary>
        /// Returns the volume of a specific feeding zone.
        /// </summary>
        /// <param name="feedingZoneIndex">A feeding zone index, between zero (unassigned) and <see cref="FeedingZoneCount"/>.</param>
        /// <returns>The volume of the specified feeding zone.</returns>
        double GetFeedingZoneVolume(ulong feedingZoneIndex);

        /// <summary>
        /// Starts the computation of solidification arrival times.
        /// </summary>
        ITask StartComputation();
    }
}
