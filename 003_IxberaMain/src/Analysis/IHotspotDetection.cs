using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Results stays empty for persistence-based methods, so callers should not rely on it for
    /// every implementation.
    /// </summary>
    public interface IHotspotDetection : IEntity
    {
        /// <summary>
        /// An enumeration of all indices of cells belonging to a hotspot only.
        /// </summary>
        /// <remarks>
        /// This property is filled after completion of a non-persistence-based computation, e.g., <see cref="VolumetricHotspotDetection"/>.
        /// </remarks>
        IEnumerable<ulong> Results
        {
            get;
        }

        /// <summary>
        /// Starts the computation of hotspots.
        /// </summary>
        ITask Execute();

        /// <summary>
        /// Returns the number of cells that make up all hotspots.
        /// </summary>
        ulong GetResultsCount();

        /// <summary>
        /// Copies all result indices to the provided array.
        /// </summary>
        /// <param name="indexArray">Array containing enough space to store all results.</param>
        void CopyResults(ulong[] indexArray);
    }
}
