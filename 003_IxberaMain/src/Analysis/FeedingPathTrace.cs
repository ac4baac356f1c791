/*
 * Holds one feeding path that starts at a given cell. It keeps a spline of 3D positions using
 * Hermite interpolation and a render mesh, both created through the application's data provider.
 * The constructor seeds the spline with a single knot at parameter 0 for the starting position. It
 * creates the mesh but does not fill it.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public sealed class FeedingPathTrace
    {
        public ulong StartingCell
        {
            get;
        }
        
        public ISplineReal3 Spline
        {
            get;
        }

        public IRenderMesh Mesh
        {
            get;
        }


        public FeedingPathTrace(ulong startingCell, Real3 startingPosition)
        {
            this.StartingCell = startingCell;

            // We initialize the spline
            this.Spline = Application.Instance.DataProvider.CreateSplineReal3();
            // The same spline object is used through its base ISpline interface to reach the
            // interpolation mode and the knot list.
            Data.ISpline baseSpline = this.Spline;
            baseSpline.Interpolation = Data.SplineInterpolation.Hermite;

            // We add the spline knot for the starting position
            this.Mesh = Application.Instance.DataProvider.CreateRenderMesh();
            ISplineKnotReal3 splineKnotReal3 = Application.Instance.DataProvider.CreateSplineKnotReal3();
            // The first knot sits at parameter 0 and holds the given world position.
            splineKnotReal3.Parameter = 0;
            splineKnotReal3.Value = startingPosition;
            baseSpline.KnotList.Add(splineKnotReal3);
        }
    }
}
