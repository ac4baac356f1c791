using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Protection;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents the data provider.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// Creates a license dongle instance.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ILicenseDongle CreateLicenseDongle();

        /// <summary>
        /// Creates a license uplink instance.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ILicenseUplink CreateLicenseUplink();

        /// <summary>
        /// Creates a mesh filter instance.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IMeshFilter CreateMeshFilter();

        /// <summary>
        /// Uses the local data provider to apply the fast marching method in connection with the
        /// signed distance map; optionally, the high-accuracy method and an iso-surface flag.
        /// </summary>
        /// <param name="distanceField">distance field</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="surfaceThreshold">threshold of iso-surface</param>
        /// <param name="profileDepth">profile depth</param>
        /// <param name="highAccuracy">whether to use the high accuracy method</param>
        void FastMarchingMethod(
            IDenseScalarField<double> distanceField,
            RegularRange gridRange,
            double surfaceThreshold,
            double profileDepth,
            bool highAccuracy);

        /// <summary>
        /// Uses the local data provider to apply the fast marching method in connection with the
        /// signed distance map and corresponding unique identifier; optionally, the high-accuracy
        /// method and an iso-surface flag.
        /// </summary>
        /// <param name="distanceField">distance field</param>
        /// <param name="incidenceField">incidence field</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="incidenceId">geometry id</param>
        /// <param name="profileDepth">profile depth</param>
        /// <param name="highAccuracy">whether to use the high accuracy method</param>
        void FastMarchingMethod(
            IDenseScalarField<double> distanceField,
            IDenseDataField<UniqueId> incidenceField,
            RegularRange gridRange,
            UniqueId incidenceId,
            double profileDepth,
            bool highAccuracy);

        /// <summary>
        /// Uses the local data provider to apply the parallelized fast marching method in
        /// connection with the signed distance map and corresponding identifier; optionally, the
        /// high-accuracy method. If the output spaces for the signed distances and identifiers
        /// are of the sampe dimensions the parallelization will be facilitated effectively. A
        /// completion event will be invoked when the algorithm has been applied to the fields.
        /// </summary>
        /// <param name="fieldDistance">distance field</param>
        /// <param name="fieldId">identifier field</param>
        /// <param name="insideId">geometry id</param>
        /// <param name="highAccuracy">whether to use the high accuracy method</param>
        /// <returns>Returns a coroutine task</returns>
        ITask ParallelFastMarchingMethod(
            IDenseScalarField<double> fieldDistance,
            IDenseDataField<UniqueId> fieldId,
            UniqueId insideId,
            bool highAccuracy);

        /// <summary>
        /// Uses the local data provider to apply the parallelized fast marching method in
        /// connection with the signed distance and corresponding geometric domain map;
        /// optionally, the high-accuracy method. If the output spaces for the signed distances
        /// and identifiers are of the same dimensions the parallelization will be facilitated
        /// effectively. A completion event will be invoked when the algorithm has been applied to
        /// the fields.
        /// </summary>
        /// <param name="fieldDistance">distance field</param>
        /// <param name="fieldGeometry">geometry map</param>
        /// <param name="highAccuracy">whether to use the high accuracy method</param>
        /// <returns>Returns a coroutine task</returns>
        ITask ParallelFastMarchingMethod(
            IDenseScalarField<double> fieldDistance,
            IDenseDataField<UniqueId> fieldGeometry,
            bool highAccuracy);

        /// <summary>
        /// Uses the local data provider to apply the parallelized fast marching method in
        /// connection with a global signed distance field, target domain geometry field and a
        /// target domain identifier, a signed distance field in the target domain; optionally,
        /// the high-accuracy method. If the output spaces for the signed distances and
        /// identifiers are of the same dimensions the parallelization will be facilitated
        /// effectively. A completion event will be invoked when the algorithm has been applied to
        /// the fields.
        /// </summary>
        /// <param name="fieldGlobalProximity">global distance field</param>
        /// <param name="fieldDomain">domain geometry map</param>
        /// <param name="fieldDomainProximity">domain distance field</param>
        /// <param name="domainId">domain shape entity</param>
        /// <param name="highAccuracy">whether to use the high accuracy method</param>
        /// <returns>Returns a coroutine task</returns>
        ITask ParallelFastMarchingMethod(
            IDenseScalarField<double> fieldGlobalProximity,
            IDenseDataField<UniqueId> fieldDomain,
            IDenseScalarField<double> fieldDomainProximity,
            UniqueId domainId,
            bool highAccuracy);

        /// <summary>
        /// Creates a volumetric mesh instance for rendering.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IRenderMesh CreateRenderMesh();

        /// <summary>
        /// Creates a volumetric mesh instance for algorithmic purposes.
        /// </summary>
        /// <param name="worldBounds">bounding box in volume space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <returns>Returns a new object instance.</returns>
        ICompositeMesh CreateCompositeMesh(
            AlignedBox worldBounds,
            Natural3 gridResolution);

        /// <summary>
        /// Creates a tree instance for faces instance for the simulation engine.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IFaceTree CreateFaceTree();

        /// <summary>
        /// Creates a texture instance with the given width, height, and single color.
        /// </summary>
        /// <param name="resolution">texture width and height</param>
        /// <param name="defaultValue">default color</param>
        /// <returns>Returns a new object instance.</returns>
        ITexture2d CreateTexture2d(
            Natural2 resolution,
            Color defaultValue);

        /// <summary>
        /// Creates a texture instance with the given width, height, and four differently
        /// colored corners, interpolated to a gradient between the corners.
        /// </summary>
        /// <param name="resolution">texture width and height</param>
        /// <param name="colorTopLeft">color of top left corner</param>
        /// <param name="colorTopRight">color of top right corner</param>
        /// <param name="colorBottomLeft">color of bottom left corner</param>
        /// <param name="colorBottomRight">color of bottom right corner</param>
        /// <returns>Returns a new object instance.</returns>
        ITexture2d CreateGradientTexture2d(
            Natural2 resolution,
            Color colorTopLeft,
            Color colorTopRight,
            Color colorBottomLeft,
            Color colorBottomRight);

        /// <summary>
        /// Creates a dense data field instance for arbitrary ids in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default data</param>
        /// <returns>Returns a new object instance.</returns>
        IDenseDataField<UniqueId> CreateDenseDataFieldUniqueId(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            UniqueId defaultValue);

        /// <summary>
        /// Creates a dense scalar field instance for integers in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>Returns a new object instance.</returns>
        IDenseScalarField<long> CreateDenseScalarFieldInteger(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            long defaultValue);

        /// <summary>
        /// Creates a dense scalar field instance for natural numbers in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>Returns a new object instance.</returns>
        IDenseScalarField<ulong> CreateDenseScalarFieldNatural(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            ulong defaultValue);

        /// <summary>
        /// Creates a dense scalar field instance for real numbers in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>Returns a new object instance.</returns>
        IDenseScalarField<double> CreateDenseScalarFieldReal(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            double defaultValue);

        /// <summary>
        /// Creates a dense vector field instance for integer 3D vectors in three-dimensional
        /// space, located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default vector</param>
        /// <returns>Returns a new object instance.</returns>
        IDenseVectorField<Integer3> CreateDenseVectorFieldInteger3(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            Integer3 defaultValue);

        /// <summary>
        /// Creates a dense vector field instance for real 3D vectors in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default vector</param>
        /// <returns>Returns a new object instance.</returns>
        IDenseVectorField<Real3> CreateDenseVectorFieldReal3(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            Real3 defaultValue);

        /// <summary>
        /// Creates a sparse data field with unique ids, of a three-dimensional domain and a given
        /// cell size; optionally, a default data identifier.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default data</param>
        /// <returns>Returns a new object instance.</returns>
        ISparseDataField<UniqueId> CreateSparseDataFieldUniqueId(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            UniqueId defaultValue);

        /// <summary>
        /// Creates a sparse scalar field instance for real numbers in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>Returns a new object instance.</returns>
        ISparseScalarField<double> CreateSparseScalarFieldReal(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            double defaultValue);

        /// <summary>
        /// Creates a sparse vector field instance for real 3D vectors in three-dimensional space,
        /// located in world space and sampled at the given grid resolution.
        /// </summary>
        /// <param name="worldBounds">bounding box in world space</param>
        /// <param name="gridResolution">grid resolution</param>
        /// <param name="defaultValue">default vector</param>
        /// <returns>Returns a new object instance.</returns>
        ISparseVectorField<Real3> CreateSparseVectorFieldReal3(
            AlignedBox worldBounds,
            Natural3 gridResolution,
            Real3 defaultValue);

        /// <summary>
        /// Creates a regular field helper object with data provider functionality.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IRegularFieldHelper CreateRegularFieldHelper();

        /// <summary>
        /// Creates a sortable list of entities, which are hosted as object unser management.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IEntityList CreateEntityList();

        /// <summary>
        /// Creates a spline with real valued data.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineReal CreateSplineReal();

        /// <summary>
        /// Creates a spline with two-dimensional real valued data.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineReal2 CreateSplineReal2();

        /// <summary>
        /// Creates a spline with three-dimensional real valued data.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineReal3 CreateSplineReal3();

        /// <summary>
        /// Creates a spline with four-dimensional real valued data.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineReal4 CreateSplineReal4();

        /// <summary>
        /// Creates a spline knot class instance for real-valued spline knots.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineKnotReal CreateSplineKnotReal();

        /// <summary>
        /// Creates a spline knot class instance for two-dimensional real-valued spline knots.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineKnotReal2 CreateSplineKnotReal2();

        /// <summary>
        /// Creates a spline knot class instance for three-dimensional real-valued spline knots.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineKnotReal3 CreateSplineKnotReal3();

        /// <summary>
        /// Creates a spline knot class instance for four-dimensional real-valued spline knots.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        ISplineKnotReal4 CreateSplineKnotReal4();

        /// <summary>
        /// Creates a convex hull instance.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IConvexHull CreateConvexHull();
    }
}
