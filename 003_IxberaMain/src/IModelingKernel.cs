using Ixbera.Base;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Modeling.Operations;
using Ixbera.Main.Modeling.Primitives;
using Ixbera.Main.Sculpting;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents the modeling kernel.
    /// </summary>
    public interface IModelingKernel
    {
        /// <summary>
        /// Creates a shape analysis component for the local modeling kernel.
        /// </summary>
        /// <returns>Returns a shape analysis component</returns>
        IShapeAnalyzer CreateShapeAnalyzer();

        /// <summary>
        /// Creates a shape healing component for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a shape healing component</returns>
        IShapeHealer CreateShapeHealer();

        /// <summary>
        /// Creates a shape simplifying component for the local modeling kernel.
        /// </summary>
        /// <returns>Returns a shape simplifying component</returns>
        IShapeSimplifier CreateShapeSimplifier();

        /// <summary>
        /// Creates a shape and mesh convertion component for the local modeling kernel.
        /// </summary>
        /// <returns>Returns a model converting component</returns>
        IModelConverter CreateModelConverter();

        /// <summary>
        /// Creates a model data component for the local modeling kernel.
        /// </summary>
        /// <returns>Returns a model data component</returns>
        IModelData CreateModelData();

        /// <summary>
        /// Creates a generic shape component for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a generic shape component</returns>
        IDesignShape CreateDesignShape();

        /// <summary>
        /// Creates a model exporter component for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a model exporter component</returns>
        IModelExporter CreateModelExporter();

        /// <summary>
        /// Creates a model exporter item component for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a model exporter item component</returns>
        IModelExporterItem CreateModelExporterItem();

        /// <summary>
        /// Creates a generic profile data instance.
        /// </summary>
        /// <returns>Returns a generic profile data instance</returns>
        IProfileData CreateProfileData();

        /// <summary>
        /// Creates a generic profile builder instance.
        /// </summary>
        /// <returns>Returns a generic profile builder instance</returns>
        IProfileBuilder CreateProfileBuilder();

        /// <summary>
        /// Creates a downsprue profile builder instance.
        /// </summary>
        /// <returns>Returns a downsprue profile builder instance</returns>
        IDownsprueBuilder CreateDownsprueBuilder();

        /// <summary>
        /// Creates a filter profile builder instance.
        /// </summary>
        /// <returns>Returns a filter profile builder instance</returns>
        IFilterBuilder CreateFilterBuilder();

        /// <summary>
        /// Creates a straight profile builder instance.
        /// </summary>
        /// <returns>Returns a straight profile builder instance</returns>
        IStraightBuilder CreateStraightBuilder();

        /// <summary>
        /// Creates an end profile builder instance.
        /// </summary>
        /// <returns>Returns an end profile builder instance</returns>
        IEndBuilder CreateEndBuilder();

        /// <summary>
        /// Creates a funnel profile builder instance.
        /// </summary>
        /// <returns>Returns a funnel profile builder instance</returns>
        IFunnelBuilder CreateFunnelBuilder();

        /// <summary>
        /// Creates a joint profile builder instance.
        /// </summary>
        /// <returns>Returns a joint profile builder instance</returns>
        IJointBuilder CreateJointBuilder();

        /// <summary>
        /// Creates a slope profile builder instance.
        /// </summary>
        /// <returns>Returns a slope profile builder instance</returns>
        ISlopeBuilder CreateSlopeBuilder();

        /// <summary>
        /// Creates a conical feeder head profile builder instance.
        /// </summary>
        /// <returns>Returns a conical feeder head profile builder instance</returns>
        IFeederConeBuilder CreateFeederConeBuilder();

        /// <summary>
        /// Creates a vertical feeder head profile builder instance.
        /// </summary>
        /// <returns>Returns a vertical feeder head profile builder instance</returns>
        IFeederVerticalBuilder CreateFeederVerticalBuilder();

        /// <summary>
        /// Creates a boolean operation for the local modeling kernel.
        /// </summary>
        /// <param name="firstIncidenceField">incidence field of first geometry</param>
        /// <param name="firstProximityField">proximity field of first geometry</param>
        /// <param name="secondIncidenceField">incidence field of second geometry</param>
        /// <param name="secondProximityField">proximity field of second geometry</param>
        /// <param name="outputIncidenceField">incidence field of result geometry</param>
        /// <param name="outputProximityField">proximity field of result geometry</param>
        /// <returns>Returns a boolean operation component</returns>
        IBooleanOperation CreateBooleanOperation(
            IDenseDataField<UniqueId> firstIncidenceField,
            IDenseScalarField<double> firstProximityField,
            IDenseDataField<UniqueId> secondIncidenceField,
            IDenseScalarField<double> secondProximityField,
            IDenseDataField<UniqueId> outputIncidenceField,
            IDenseScalarField<double> outputProximityField);

        /// <summary>
        /// Creates a sculpting brush for the local modeling kernel.
        /// </summary>
        /// <param name="fieldGeometry">geometry field</param>
        /// <param name="fieldProximity">proximity field</param>
        /// <param name="modifiedGeometry">modified geometry field</param>
        /// <param name="modifiedProximity">modified proximity field</param>
        /// <returns>Returns a sculpting toolbox instance</returns>
        ISculptingToolbox CreateSculptingToolbox(
            IDenseDataField<UniqueId> fieldGeometry,
            IDenseScalarField<double> fieldProximity,
            ISparseDataField<UniqueId> modifiedGeometry,
            ISparseScalarField<double> modifiedProximity);

        /// <summary>
        /// Creates a model importer component for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a model importer component</returns>
        IModelImporter CreateModelImporter();

        /// <summary>
        /// Creates a model importer component for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a model importer component</returns>
        IImporter CreateImporter();

        /// <summary>
        /// Creates a triangle mesh instance for the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        IRenderMesh CreateRenderMesh();

        /// <summary>
        /// Creates an operation builder for decomposition of entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        DecompositionBuilder CreateOperationDecompositionBuilder();

        /// <summary>
        /// Creates an operation builder for difference of entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        DifferenceBuilder CreateOperationDifferenceBuilder();

        /// <summary>
        /// Creates an operation builder for intersection of entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        IntersectionBuilder CreateOperationIntersectionBuilder();

        /// <summary>
        /// Creates an operation builder for subtraction of entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        SubtractionBuilder CreateOperationSubtractionBuilder();

        /// <summary>
        /// Creates an operation builder for union of entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        UnionBuilder CreateOperationUnionBuilder();

        /// <summary>
        /// Creates a primitive builder for cone entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        ConeBuilder CreatePrimitiveConeBuilder();

        /// <summary>
        /// Creates a primitive builder for cube entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        CubeBuilder CreatePrimitiveCubeBuilder();

        /// <summary>
        /// Creates a primitive builder for cuboid entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        CuboidBuilder CreatePrimitiveCuboidBuilder();

        /// <summary>
        /// Creates a primitive builder for cylinder entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        CylinderBuilder CreatePrimitiveCylinderBuilder();

        /// <summary>
        /// Creates a primitive builder for ellipsoid entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        EllipsoidBuilder CreatePrimitiveEllipsoidBuilder();

        /// <summary>
        /// Creates a primitive builder for frustum entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        FrustumBuilder CreatePrimitiveFrustumBuilder();

        /// <summary>
        /// Creates a primitive builder for prism entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        PrismBuilder CreatePrimitivePrismBuilder();

        /// <summary>
        /// Creates a primitive builder for pyramid entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        PyramidBuilder CreatePrimitivePyramidBuilder();

        /// <summary>
        /// Creates a primitive builder for sphere entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        SphereBuilder CreatePrimitiveSphereBuilder();

        /// <summary>
        /// Creates a primitive builder for torus entities with the given modeling kernel.
        /// </summary>
        /// <returns>Returns a new instance object</returns>
        TorusBuilder CreatePrimitiveTorusBuilder();
    }
}
