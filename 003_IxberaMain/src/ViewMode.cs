/*
 * View modes with explicit ulong values zero through thirteen; the explicit numbers keep each
 * mode's value fixed if members are reordered.
 */
namespace Ixbera.Main
{
    public enum ViewMode : ulong
    {
        Sample = 0,
        Model = 1,
        Design = 2,
        Sculpting = 3,
        Projection = 4,
        Isosurface = 5,
        Custom = 6,
        CompositeProjection = 7,
        CompositeIsosurface = 8,
        Plot = 9,
        DemoldingDirectionAngle = 10,
        DemoldingPlaneAngle = 11,
        DemoldingPlaneOverview = 12,
        Discretization = 13,
    }
}
