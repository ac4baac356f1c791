/*
 * Holds one block of a regular grid: its position, index range and bounding box, fixed at
 * construction. It also carries six settable flags, all false at first, that mark which kinds of
 * update the block still needs.
 */
using Ixbera.Base.Math;

namespace Ixbera.Main.Data
{
    public class RegularBlock
    {
        public Natural3 Position { get; }
        public RegularRange Range { get; }
        public AlignedBox Bounds { get; }

        public bool UpdateBaseModulus { get; set; } = false;
        public bool UpdateSculptModulus { get; set; } = false;
        public bool UpdateSculptSurface { get; set; } = false;
        public bool UpdateSculptResampling { get; set; } = false;
        public bool UpdateSculptIsosurface { get; set; } = false;
        public bool UpdateStencil { get; set; } = false;

        public RegularBlock(Natural3 position, RegularRange range, AlignedBox bounds)
        {
            Position = position;
            Range = range;
            Bounds = bounds;
        }
    }
}
