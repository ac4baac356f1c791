/*
 * Implements IDataProvider as a stateless factory for the interop layer. Each Create method builds
 * a concrete Protection, Algorithm or Data implementation from its arguments and returns it
 * through the matching Main interface, so callers never see the concrete types. The
 * FastMarchingMethod and ParallelFastMarchingMethod members add no logic of their own. They pass
 * their arguments in the same order to the overloads of Algorithm.FastMarchingMethod.Execute: the
 * two synchronous ones return nothing, and the three parallel ones return the task that Execute
 * produces. The class has no fields, so its calls do not depend on one another and need no
 * particular order.
 */
using Ixbera.Base;
using Ixbera.Base.Math;

using Ixbera.Base.Async;
using Ixbera.Main;
using Ixbera.Main.Protection;
using Ixbera.Main.Data;

using Ixbera.Interop.Common.Algorithm;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Common.Protection;

namespace Ixbera.Interop.Common
{
    /// <summary>
    /// Sealed and field-free, so an instance carries no state from one call to the next.
    /// </summary>
    public sealed class DataProvider : IDataProvider
    {
        #region IDataProvider

        /// <summary>
        /// Each call constructs a new dongle, so two calls give two separate instances and nothing
        /// is shared between them through this provider.
        /// </summary>
        public Main.Protection.ILicenseDongle CreateLicenseDongle()
        {
            return new Protection.LicenseDongle();
        }

        public Main.Protection.ILicenseUplink CreateLicenseUplink()
        {
            return new Protection.LicenseUplink();
        }

        public Main.Data.IMeshFilter CreateMeshFilter()
        {
            return new Algorithm.MeshFilter();
        }

        /// <summary>
        /// Blocking overload that returns only after Execute returns. Because it is void, the
        /// caller sees the outcome only through side effects on the objects passed in.
        /// </summary>
        public void FastMarchingMethod(Main.Data.IDenseScalarField<double> distanceField, Main.Data.RegularRange gridRange, double surfaceThreshold, double profileDepth, bool highAccuracy)
        {
            Algorithm.FastMarchingMethod.Execute(
                distanceField,
                gridRange, 
                surfaceThreshold,
                profileDepth,
                highAccuracy);
        }

        /// <summary>
        /// Same blocking path as the overload above. The compiler picks this Execute overload by
        /// its IDenseDataField&lt;UniqueId&gt; and UniqueId arguments, which take the place of the
        /// single surfaceThreshold value.
        /// </summary>
        public void FastMarchingMethod(Main.Data.IDenseScalarField<double> distanceField, Main.Data.IDenseDataField<Base.UniqueId> idField, Main.Data.RegularRange gridRange, UniqueId emptyId, double profileDepth, bool highAccuracy)
        {
            Algorithm.FastMarchingMethod.Execute(
                distanceField,
                idField,
                gridRange,
                emptyId,
                profileDepth,
                highAccuracy);
        }

        /// <summary>
        /// Hands back the ITask from Execute unchanged, so completion and any failure show up
        /// through that task rather than when this method returns. Unlike the blocking overloads it
        /// takes no gridRange or profileDepth.
        /// </summary>
        public Base.Async.ITask ParallelFastMarchingMethod(Main.Data.IDenseScalarField<double> fieldDistance, Main.Data.IDenseDataField<Base.UniqueId> fieldId, UniqueId insideId, bool highAccuracy)
        {
            return Algorithm.FastMarchingMethod.Execute(
                fieldDistance,
                fieldId,
                insideId,
                highAccuracy);
        }

        /// <summary>
        /// Overload without an id value: only the distance field, the geometry id field and the
        /// accuracy flag reach Execute.
        /// </summary>
        public Base.Async.ITask ParallelFastMarchingMethod(Main.Data.IDenseScalarField<double> fieldDistance, Main.Data.IDenseDataField<Base.UniqueId> fieldGeometry, bool highAccuracy)
        {
            return Algorithm.FastMarchingMethod.Execute(
                fieldDistance,
                fieldGeometry,
                highAccuracy);
        }

        /// <summary>
        /// Takes two distance fields, one global and one per domain, plus the domain field and the
        /// id that selects a domain. All five arguments go to Execute in declaration order.
        /// </summary>
        public Base.Async.ITask ParallelFastMarchingMethod(Main.Data.IDenseScalarField<double> fieldGlobalProximity, Main.Data.IDenseDataField<Base.UniqueId> fieldDomain, Main.Data.IDenseScalarField<double> fieldDomainProximity, UniqueId domainId, bool highAccuracy)
        {
            return Algorithm.FastMarchingMethod.Execute(
                fieldGlobalProximity,
                fieldDomain,
                fieldDomainProximity,
                domainId,
                highAccuracy);
        }

        public Main.Data.IRenderMesh CreateRenderMesh()
        {
            return new Data.RenderMesh();
        }

        /// <summary>
        /// The composite mesh is built over a grid set by worldBounds and gridResolution, the same
        /// pair that every field factory below takes.
        /// </summary>
        public Main.Data.ICompositeMesh CreateCompositeMesh(AlignedBox worldBounds, Natural3 gridResolution)
        {
            return new Data.CompositeMesh(worldBounds, gridResolution);
        }

        public Main.Data.IFaceTree CreateFaceTree()
        {
            return new Data.FaceTree();
        }
        
        public ITexture2d CreateTexture2d(Natural2 resolution, Base.Color defaultValue)
        {
            return new Data.Texture2d(resolution, defaultValue);
        }

        /// <summary>
        /// Built through the static Texture2d.CreateGradient instead of a constructor. Corners go
        /// in top-left, top-right, bottom-left, bottom-right order, while
        /// Viewport.SetBackgroundConfig lists them bottom first, so copying arguments between the
        /// two in the same positions flips the gradient vertically.
        /// </summary>
        public ITexture2d CreateGradientTexture2d(
            Natural2 resolution, 
            Color colorTopLeft, 
            Color colorTopRight, 
            Color colorBottomLeft, 
            Color colorBottomRight)
        {
            return Data.Texture2d.CreateGradient(resolution, 
                colorTopLeft, 
                colorTopRight, 
                colorBottomLeft, 
                colorBottomRight);
        }

        /// <summary>
        /// The dense and sparse field factories all follow one pattern: worldBounds, gridResolution
        /// and defaultValue go straight to the constructor. The element type comes from the method,
        /// for example long for Integer, ulong for Natural and double for Real.
        /// </summary>
        public Main.Data.IDenseDataField<UniqueId> CreateDenseDataFieldUniqueId(AlignedBox worldBounds, Natural3 gridResolution, UniqueId defaultValue)
        {
            return new Data.DenseDataFieldUniqueId(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IDenseScalarField<long> CreateDenseScalarFieldInteger(AlignedBox worldBounds, Natural3 gridResolution, long defaultValue)
        {
            return new Data.DenseScalarFieldInteger(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IDenseScalarField<ulong> CreateDenseScalarFieldNatural(AlignedBox worldBounds, Natural3 gridResolution, ulong defaultValue)
        {
            return new Data.DenseScalarFieldNatural(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IDenseScalarField<double> CreateDenseScalarFieldReal(AlignedBox worldBounds, Natural3 gridResolution, double defaultValue)
        {
            return new Data.DenseScalarFieldReal(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IDenseVectorField<Integer3> CreateDenseVectorFieldInteger3(AlignedBox worldBounds, Natural3 gridResolution, Integer3 defaultValue)
        {
            return new Data.DenseVectorFieldInteger3(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IDenseVectorField<Natural3> CreateDenseVectorFieldNatural3(AlignedBox worldBounds, Natural3 gridResolution, Natural3 defaultValue)
        {
            return new Data.DenseVectorFieldNatural3(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IDenseVectorField<Real3> CreateDenseVectorFieldReal3(AlignedBox worldBounds, Natural3 gridResolution, Real3 defaultValue)
        {
            return new Data.DenseVectorFieldReal3(worldBounds, gridResolution, defaultValue);
        }

        /// <summary>
        /// Sparse counterparts take the same three arguments but return ISparse interfaces, and
        /// only UniqueId, double and Real3 element types are offered.
        /// </summary>
        public Main.Data.ISparseDataField<UniqueId> CreateSparseDataFieldUniqueId(AlignedBox worldBounds, Natural3 gridResolution, UniqueId defaultValue)
        {
            return new Data.SparseDataFieldUniqueId(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.ISparseScalarField<double> CreateSparseScalarFieldReal(AlignedBox worldBounds, Natural3 gridResolution, double defaultValue)
        {
            return new Data.SparseScalarFieldReal(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.ISparseVectorField<Real3> CreateSparseVectorFieldReal3(AlignedBox worldBounds, Natural3 gridResolution, Real3 defaultValue)
        {
            return new Data.SparseVectorFieldReal3(worldBounds, gridResolution, defaultValue);
        }

        public Main.Data.IRegularFieldHelper CreateRegularFieldHelper()
        {
            return new Data.RegularFieldHelper();
        }

        public Base.Binding.IEntityList CreateEntityList()
        {
            return new EntityList();
        }

        /// <summary>
        /// The spline and knot factories come in four widths, Real up to Real4, and each is a
        /// parameterless constructor call.
        /// </summary>
        public Main.Data.ISplineReal CreateSplineReal()
        {
            return new Data.SplineReal();
        }

        public Main.Data.ISplineReal2 CreateSplineReal2()
        {
            return new Data.SplineReal2();
        }

        public Main.Data.ISplineReal3 CreateSplineReal3()
        {
            return new Data.SplineReal3();
        }

        public Main.Data.ISplineReal4 CreateSplineReal4()
        {
            return new Data.SplineReal4();
        }

        public Main.Data.ISplineKnotReal CreateSplineKnotReal()
        {
            return new Data.SplineKnotReal();
        }

        public Main.Data.ISplineKnotReal2 CreateSplineKnotReal2()
        {
            return new Data.SplineKnotReal2();
        }

        public Main.Data.ISplineKnotReal3 CreateSplineKnotReal3()
        {
            return new Data.SplineKnotReal3();
        }

        public Main.Data.ISplineKnotReal4 CreateSplineKnotReal4()
        {
            return new Data.SplineKnotReal4();
        }

        public Main.Data.IConvexHull CreateConvexHull()
        {
            return new ConvexHull();
        }

        public IPrincipalComponentAnalysis CreatePrincipalComponentAnalysis()
        {
            return new Algorithm.PrincipalComponentAnalysis();
        }

        #endregion
    }
}
