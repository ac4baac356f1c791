using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Data
{
    /// <summary>
    /// Scrollable section of <see cref="RegularIntervalField"/> filled with <see cref="IRenderMesh"/>s.
    /// </summary>
    public interface ICompositeMesh : IEntity, ISharedObject
    {
        /// <summary>
        /// Event handler which notifies clients of cell inclusion changes and mesh data changes.
        /// </summary>
        event BlockDataChangedHandler OnBlockDataChanged;

        /// <summary>
        /// Number of cells (instances of this class, possibly empty) referenced as data source.
        /// </summary>
        ulong BlockCount
        {
            get;
        }

        /// <summary>
        /// Provides access to non-empty cells (<see cref="IRenderMesh"/> instances) contained in the referenced section of the grid.
        /// </summary>
        IEnumerable<IRenderMesh> Blocks
        {
            get;
        }

        /// <summary>
        /// Returns the block contained in a specific cell or null if one does not exist.
        /// </summary>
        /// <param name="cellIndex">Flat index of cell.</param>
        IRenderMesh this[ulong cellIndex]
        {
            get;
        }

        /// <summary>
        /// Returns the block contained in a specific cell or null if one does not exist.
        /// </summary>
        /// <param name="gridPosition">Non-negative position of cell.</param>
        IRenderMesh this[Natural3 gridPosition]
        {
            get;
        }

        /// <summary>
        /// Returns the block contained in a specific cell or null if one does not exist.
        /// </summary>
        /// <param name="worldPosition">Position of cell in world or around it.</param>
        IRenderMesh this[Real3 worldPosition]
        {
            get;
        }
    }
}
