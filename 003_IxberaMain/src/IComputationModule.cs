using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents the engineering engine.
    /// </summary>
    public interface IComputationModule
    {
        /// <summary>
        /// Creates a volumetric hotspot detection implementation for the local engineering engine.
        /// </summary>
        /// <returns>Returns a volumetric hotspot detection analysis component</returns>
        IVolumetricHotspotDetection CreateVolumetricHotspotDetection();

        /// <summary>
        /// Creates a feeding-zone computation implementation for the given engineering engine.
        /// </summary>
        /// <returns>Returns a feeding-zone computation analysis component</returns>
        IFeedingZoneComputation CreateFeedingZoneComputation();

        /// <summary>
        /// Creates a volume computation implementation for the given computation module using the
        /// given field data.
        /// </summary>
        /// <param name="displacementMap">displacement field data</param>
        /// <param name="volumeMap">volume field data</param>
        /// <returns>Returns a volume computation instance for the given computation module</returns>
        IVolumeComputation CreateVolumeComputation(
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<double> volumeMap);

        /// <summary>
        /// Creates a domain interface computation implementation for the given computation module
        /// using the given field data.
        /// </summary>
        /// <param name="domainMap">domain field data</param>
        /// <param name="surfaceMap">surface field data</param>
        /// <param name="interfaceMap">interface field data</param>
        /// <returns>Returns a domain interface computation instance for the given computation module</returns>
        IInterfaceComputation CreateInterfaceComputation(
            IDenseDataField<UniqueId> domainMap,
            IDenseScalarField<double> surfaceMap,
            IDenseVectorField<Real3> interfaceMap);

        /// <summary>
        /// Creates a dual scanline algorithm implementation for the given computation module using
        /// the given field data.
        /// </summary>
        /// <param name="domainMap">domain field data</param>
        /// <param name="displacementMap">displacement field data</param>
        /// <param name="parityMap">parity field data</param>
        /// <param name="meshFaces">polygon mesh face tree</param>
        /// <param name="domainId">unique domain identifier</param>
        /// <param name="ignoreOverlappingFaces">flag indicating whether to ignore overlapping faces</param>
        /// <returns>Returns a dual scanline algorithm instance for the given computation module</returns>
        IDualScanline CreateDualScanline(
            IDenseDataField<UniqueId> domainMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<long> parityMap,
            IFaceTree meshFaces,
            UniqueId domainId,
            bool ignoreOverlappingFaces);

        /// <summary>
        /// Creates a dual marching cubes algorithm implementation for the given computation module
        /// using the given field data.
        /// </summary>
        /// <param name="partitionMap">partition field data</param>
        /// <param name="interfaceMap">interface field data</param>
        /// <param name="displacementMap">displacement field data</param>
        /// <param name="dualDisplacementMap">dual displacement field data</param>
        /// <param name="dualDomainMap">dual domain field data</param>
        /// <param name="scalarBuffer">scalar buffer field data</param>
        /// <param name="domainId">unique domain identifier</param>
        /// <returns>Returns a dual marching cubes algorithm instance for the given computation module</returns>
        IDualMarchingCubes CreateDualMarchingCubes(
            IDenseScalarField<ulong> partitionMap,
            IDenseVectorField<Real3> interfaceMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseVectorField<Real3> dualDisplacementMap,
            IDenseDataField<UniqueId> dualDomainMap,
            IDenseScalarField<double> scalarBuffer,
            UniqueId domainId);

        /// <summary>
        /// Creates a modulus computation instance for a diffusive system for the given computation
        /// module using the given field data.
        /// </summary>
        /// <param name="modulusField">modulus field data</param>
        /// <param name="proximityField">proximity field data</param>
        /// <param name="scalarBuffer">scalar buffer field data</param>
        /// <param name="useGraphicsDevice">flag indicating whether to use the graphics processing unit</param>
        /// <returns>Returns a modulus computation instance for the given computation module</returns>
        IModulusComputation CreateModulusComputationDiffusive(
            IDenseScalarField<double> modulusField,
            IDenseScalarField<double> proximityField,
            IDenseScalarField<double> scalarBuffer,
            bool useGraphicsDevice);

        /// <summary>
        /// Creates a modulus computation instance for a thermal system for the given computation
        /// module using the given field data.
        /// </summary>
        /// <param name="displacementField">displacement field data</param>
        /// <param name="interfaceField">interface field data</param>
        /// <param name="domainMap">domain field data</param>
        /// <param name="modulusField">modulus field data</param>
        /// <param name="niyamaField">niyama field data</param>
        /// <param name="temperatureField">temperature field data</param>
        /// <param name="scalarBuffer">scalar buffer field data</param>
        /// <param name="domainList">domain list</param>
        /// <param name="interfaceList">interface list</param>
        /// <param name="logCurveList">log curve list</param>
        /// <param name="timeStepList">time step list</param>
        /// <param name="timeIntervalTable">time interval curve</param>
        /// <param name="defaultCastingMaterial">default casting material</param>
        /// <param name="defaultMoldingMaterial">default molding material</param>
        /// <param name="temporalDiscretization">temporal discretization type</param>
        /// <param name="phaseTransition">phase transition type</param>
        /// <param name="terminationCriterion">termination criterion code</param>
        /// <param name="solverIterationsLimit">linear solver iteration limit</param>
        /// <param name="solverIterationsTarget">linear solver iteration target</param>
        /// <param name="solverAbsoluteTolerance">linear solver absolute tolerance</param>
        /// <param name="initialTimeStep">initial time step</param>
        /// <param name="timeStepLimit">maximum allowed time step</param>
        /// <param name="timeStepRatio">maximum allowed time step ratio</param>
        /// <param name="terminationTime">termination time</param>
        /// <param name="processFactor">process factor</param>
        /// <param name="modulusPower">modulus power</param>
        /// <param name="ambientTemperature">ambient temperature</param>
        /// <param name="boundaryFilmCoefficient">boundary film coefficient</param>
        /// <param name="niyamaEvaluationPoint">niyama evaluation point</param>
        /// <param name="snapshotInterval">snapshot interval</param>
        /// <param name="useGraphicsDevice">flag indicating whether to use the graphics processing unit</param>
        /// <param name="importInitialTemperatures">flag indicating whether to import initial temperatures from mould</param>
        /// <returns>Returns a modulus computation instance for the given computation module</returns>
        IModulusComputation CreateModulusComputationThermal(
            IDenseVectorField<Real3> displacementField,
            IDenseVectorField<Real3> interfaceField,
            IDenseDataField<UniqueId> domainMap,
            IDenseScalarField<double> modulusField,
            IDenseScalarField<double> niyamaField,
            IDenseScalarField<double> temperatureField,
            IDenseScalarField<double> scalarBuffer,
            IEntityList domainList,
            IEntityList interfaceList,
            IEntityList logCurveList,
            IEntityList timeStepList,
            ISplineReal timeIntervalTable,
            ICastingMaterial defaultCastingMaterial,
            IMoldingMaterial defaultMoldingMaterial,
            TemporalDiscretizationType temporalDiscretization,
            PhaseTransitionType phaseTransition,
            TerminationCriterionCode terminationCriterion,
            ulong solverIterationsLimit,
            ulong solverIterationsTarget,
            double solverAbsoluteTolerance,
            double initialTimeStep,
            double timeStepLimit,
            double timeStepRatio,
            double terminationTime,
            double processFactor,
            double modulusPower,
            double ambientTemperature,
            double boundaryFilmCoefficient,
            double niyamaEvaluationPoint,
            double snapshotInterval,
            bool useGraphicsDevice,
            bool importInitialTemperatures);

        /// <summary>
        /// Creates an undercut detection implementation for the local engineering engine.
        /// </summary>
        /// <param name="instances">list of simulation mould half instances</param>
        /// <param name="entityField">entity identifier field</param>
        /// <param name="undercutField">undercut field</param>
        /// <param name="markingDepth">buffer zone depth</param>
        /// <returns>Returns an undercut detection analysis component</returns>
        IUndercutDetection CreateUndercutDetection(
            System.Collections.Generic.IEnumerable<IEntity> instances,
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<double> undercutField,
            ulong markingDepth);

        /// <summary>
        /// Use the local engineering engine to optimize the given triangle mesh for later
        /// processing. A fast vertex welding step will be performed. The face surface area and
        /// normal direction will be computed for each triangle. As a result the tree of
        /// triangles will be initialized with data required for the regular discretization step.
        /// Faces with an zero surface area will be removed.
        /// </summary>
        /// <param name="tree">tree of faces</param>
        /// <param name="mesh">render mesh</param>
        /// <param name="transform">transformation matrix</param>
        void MeshPreprocessing(
            IFaceTree tree,
            IRenderMesh mesh,
            Real4x4 transform);

        /// <summary>
        /// Use the local engineering engine to perform a regular discretization of the given
        /// geometry field. The local discretization error will be subtracted from the value of
        /// each sampling point to account for floating-point finesse.
        /// </summary>
        /// <param name="geometryMap">geometry map</param>
        /// <param name="displacementMap">displacement map</param>
        /// <param name="parityMap">parity map</param>
        /// <param name="meshFaces">polygon mesh faces</param>
        /// <param name="gridRange">grid range to be sampled</param>
        /// <param name="geometryId">unique geometry id, or none</param>
        void RegularDiscretization(
            IDenseDataField<UniqueId> geometryMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<long> parityMap,
            IFaceTree meshFaces,
            RegularRange gridRange,
            UniqueId geometryId);

        /// <summary>
        /// Does an iso-surface extraction at the given projection level. Optionally, the
        /// algorithms does compute surface normal vectors and add them to the output mesh data.
        /// </summary>
        /// <param name="fieldSamplingData">sampling data field</param>
        /// <param name="indexMap">index map</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="surfaceThreshold">surface threshold</param>
        /// <param name="averagedNormals">whether to compute averaged or face normals</param>
        /// <param name="meshExtractedSurface">extracted surface</param>
        void IsoSurfaceExtraction(
            IDenseScalarField<double> fieldSamplingData,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            double surfaceThreshold,
            Logical averagedNormals,
            IRenderMesh meshExtractedSurface);

        /// <summary>
        /// Does a geo-surface extraction for the given geometric selection mask. Optionally,
        /// the algorithms does compute surface normal vectors and add them to the output mesh data.
        /// </summary>
        /// <param name="fieldDisplacementMap">displacement map</param>
        /// <param name="fieldGeometryMap">geometry map</param>
        /// <param name="indexMap">index map</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="geometryMask">geometry mask</param>
        /// <param name="createMeshData">whether to create mesh data</param>
        /// <param name="averagedNormals">whether to set average normals</param>
        /// <param name="displacedVertices">whether to displace vertices</param>
        /// <param name="fieldSurfaceArea">field of face surface area</param>
        /// <param name="fieldCellVolume">field of cell partial volume</param>
        /// <param name="meshExtractedSurface">extracted surface</param>
        void GeoSurfaceExtraction(
            IDenseVectorField<Real3> fieldDisplacementMap,
            IDenseDataField<UniqueId> fieldGeometryMap,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId geometryMask,
            Logical createMeshData,
            Logical averagedNormals,
            Logical displacedVertices,
            IDenseScalarField<double> fieldSurfaceArea,
            IDenseScalarField<double> fieldCellVolume,
            IRenderMesh meshExtractedSurface);

        /// <summary>
        /// Does a joint iso/geo-surface extraction for the given geometric selection mask and
        /// the given iso-surface threshold. Optionally, the algorithms does compute surface
        /// normal vectors and add them to the output mesh data.
        /// </summary>
        /// <param name="fieldSamplingData">sampling data field</param>
        /// <param name="fieldDisplacementMap">displacement map</param>
        /// <param name="fieldGeometryMap">geometry map</param>
        /// <param name="indexMap">index map</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="geometryMask">geometry mask</param>
        /// <param name="surfaceThreshold">surface threshold value</param>
        /// <param name="createMeshData">whether to create mesh data</param>
        /// <param name="averagedNormals">whether to set average normals</param>
        /// <param name="displacedVertices">whether to displace vertices</param>
        /// <param name="fieldSurfaceArea">field of face surface area</param>
        /// <param name="fieldCellVolume">field of cell partial volume</param>
        /// <param name="meshExtractedSurface">extracted surface</param>
        void JointSurfaceExtraction(
            IDenseScalarField<double> fieldSamplingData,
            IDenseVectorField<Real3> fieldDisplacementMap,
            IDenseDataField<UniqueId> fieldGeometryMap,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId geometryMask,
            double surfaceThreshold,
            Logical createMeshData,
            Logical averagedNormals,
            Logical displacedVertices,
            IDenseScalarField<double> fieldSurfaceArea,
            IDenseScalarField<double> fieldCellVolume,
            IRenderMesh meshExtractedSurface);

        /// <summary>
        /// Resample a scalar field, e.g. for decimation.
        /// </summary>
        /// <param name="inputField">input field</param>
        /// <param name="outputField">output field</param>
        /// <param name="gridRange">target grid range</param>
        void Resampling(
            IDenseScalarField<double> inputField,
            IDenseScalarField<double> outputField,
            RegularRange gridRange);

        /// <summary>
        /// Accumulates surface area and cell volume values of detail fields into block fields.
        /// </summary>
        /// <param name="surfaceAreaBlockField">block field of surface area</param>
        /// <param name="surfaceAreaDetailField">detail field of surface area</param>
        /// <param name="cellVolumeBlockField">block field of cell volume</param>
        /// <param name="cellVolumeDetailField">detail field of cell volume</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="blockResolution">block resolution</param>
        void AccumulateValues(
            IDenseScalarField<double> surfaceAreaBlockField,
            IDenseScalarField<double> surfaceAreaDetailField,
            IDenseScalarField<double> cellVolumeBlockField,
            IDenseScalarField<double> cellVolumeDetailField,
            RegularRange gridRange,
            Natural3 blockResolution);

        /// <summary>
        /// Accumulates cell volume, surface area and wall thickness values of detail fields into
        /// block fields.
        /// </summary>
        /// <param name="cellVolumeDetailField">detail field of cell volume</param>
        /// <param name="surfaceAreaDetailField">detail field of surface area</param>
        /// <param name="wallThicknessDetailField">detail field of wall thickness</param>
        /// <param name="cellVolumeBlockField">block field of cell volume</param>
        /// <param name="surfaceAreaBlockField">block field of surface area</param>
        /// <param name="wallThicknessBlockField">block field of wall thickness</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="blockResolution">block resolution</param>
        void AccumulateBlocks(
            IDenseScalarField<double> cellVolumeDetailField,
            IDenseScalarField<double> surfaceAreaDetailField,
            IDenseScalarField<double> wallThicknessDetailField,
            IDenseScalarField<double> cellVolumeBlockField,
            IDenseScalarField<double> surfaceAreaBlockField,
            IDenseScalarField<double> wallThicknessBlockField,
            RegularRange gridRange,
            Natural3 blockResolution);

        /// <summary>
        /// Builds a tree of faces from the given render mesh.
        /// </summary>
        /// <param name="mesh">render mesh</param>
        /// <param name="tree">tree of faces</param>
        void BuildFaceTree(
            IRenderMesh mesh,
            IFaceTree tree);

        /// <summary>
        /// Computes the wall thickness field from the given cell volume field and cavity faces.
        /// </summary>
        /// <param name="cellVolumeField">cell volume field</param>
        /// <param name="cavityFaces">tree of cavity faces</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="thicknessField">thickness field</param>
        void ThicknessComputation(
            IDenseScalarField<double> cellVolumeField,
            IFaceTree cavityFaces,
            RegularRange gridRange,
            IDenseScalarField<double> thicknessField);

        /// <summary>
        /// Computes the proximity field for the given geometry mask from the given geometry field
        /// and cavity faces.
        /// </summary>
        /// <param name="geometryField">geometry field</param>
        /// <param name="cavityFaces">tree of cavity faces</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="profileRadius">profile radius</param>
        /// <param name="geometryMask">geometry mask</param>
        /// <param name="proximityField">proximity field</param>
        void ProximityComputation(
            IDenseDataField<UniqueId> geometryField,
            IFaceTree cavityFaces,
            RegularRange gridRange,
            double profileRadius,
            UniqueId geometryMask,
            IDenseScalarField<double> proximityField);

        /// <summary>
        /// Samples the geometry of the given mesh faces into the given fields.
        /// </summary>
        /// <param name="geometryField">geometry field</param>
        /// <param name="proximityField">proximity field</param>
        /// <param name="displacementField">displacement field</param>
        /// <param name="parityField">parity field</param>
        /// <param name="meshFaces">polygon mesh faces</param>
        /// <param name="ignoreSuperimposingFaces">whether to ignore superimposing faces</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="geometryId">unique geometry id</param>
        /// <param name="profileRadius">profile radius</param>
        void SampleGeometry(
            IDenseDataField<UniqueId> geometryField,
            IDenseScalarField<double> proximityField,
            IDenseVectorField<Real3> displacementField,
            IDenseScalarField<long> parityField,
            IFaceTree meshFaces,
            bool ignoreSuperimposingFaces,
            RegularRange gridRange,
            UniqueId geometryId,
            ulong profileRadius);

        /// <summary>
        /// Samples the proximity to the given mesh faces into the given field.
        /// </summary>
        /// <param name="proximityField">proximity field</param>
        /// <param name="meshFaces">polygon mesh faces</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="profileRadius">profile radius</param>
        void SampleProximity(
            IDenseScalarField<double> proximityField,
            IFaceTree meshFaces,
            RegularRange gridRange,
            ulong profileRadius);

        /// <summary>
        /// Extracts the surface of a sculpted entity.
        /// </summary>
        /// <param name="entityField">entity identifier field</param>
        /// <param name="proximityField">proximity field</param>
        /// <param name="indexMap">index map</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="entityId">unique entity id</param>
        /// <param name="renderMesh">extracted surface</param>
        /// <param name="surfaceAreaField">field of face surface area</param>
        /// <param name="cellVolumeField">field of cell partial volume</param>
        void ExtractSculptingSurface(
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<double> proximityField,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId entityId,
            IRenderMesh renderMesh,
            IDenseScalarField<double> surfaceAreaField,
            IDenseScalarField<double> cellVolumeField);

        /// <summary>
        /// Extracts the iso-surface of a sculpted entity at the given threshold.
        /// </summary>
        /// <param name="samplingField">sampling data field</param>
        /// <param name="entityField">entity identifier field</param>
        /// <param name="proximityField">proximity field</param>
        /// <param name="indexMap">index map</param>
        /// <param name="gridRange">grid range</param>
        /// <param name="entityId">unique entity id</param>
        /// <param name="surfaceThreshold">surface threshold</param>
        /// <param name="renderMesh">extracted surface</param>
        void ExtractSculptingIsoSurface(
            IDenseScalarField<double> samplingField,
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<double> proximityField,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId entityId,
            double surfaceThreshold,
            IRenderMesh renderMesh);

        /// <summary>
        /// Apply a three-dimensional Gaussian smoothing filter to a regular scalar field. The
        /// stencil will have a chosen size. The temporary output will be stored in the given
        /// buffer.
        /// </summary>
        /// <param name="inputField">input field</param>
        /// <param name="outputField">output field</param>
        /// <param name="tempField">temporary field</param>
        /// <param name="kernelRadius">stencil radius</param>
        /// <param name="standardDeviation">standard deviation</param>
        /// <param name="gridRange">regular range in volumetric space</param>
        void GaussianBlur(
            IDenseScalarField<double> inputField,
            IDenseScalarField<double> outputField,
            IDenseScalarField<double> tempField,
            ulong kernelRadius,
            double standardDeviation,
            RegularRange gridRange);

        /// <summary>
        /// Creates a hotspot detection implementation for the local engineering engine.
        /// </summary>
        /// <param name="valueField">value field</param>
        /// <param name="distanceField">distance field</param>
        /// <param name="exclusionField">exclusion field</param>
        /// <param name="kernelRadius">kernel radius</param>
        /// <param name="maximumResults">maximum number of results</param>
        /// <param name="valueThreshold">value threshold</param>
        /// <param name="distanceThreshold">distance threshold</param>
        /// <returns>Returns a hotspot detection analysis component</returns>
        IHotspotDetection CreateHotspotDetection(
            IDenseScalarField<double> valueField,
            IDenseScalarField<double> distanceField,
            IDenseScalarField<double> exclusionField,
            ulong kernelRadius,
            ulong maximumResults,
            double valueThreshold,
            double distanceThreshold);

        /// <summary>
        /// Creates a projected area evaluation for the local engineering engine.
        /// </summary>
        /// <returns>Returns a projected area evaluation analysis component</returns>
        IProjectedAreaEvaluation CreateProjectedAreaEvaluation();

        /// <summary>
        /// Creates a domain implementation for the local engineering engine.
        /// </summary>
        /// <param name="data">project data</param>
        /// <returns>Returns a domain instance</returns>
        IDomain CreateDomain(ProjectData data);

        /// <summary>
        /// Creates an interface condition implementation for the local engineering engine.
        /// </summary>
        /// <param name="data">project data</param>
        /// <returns>Returns an interface condition instance</returns>
        IInterfaceCondition CreateInterfaceCondition(ProjectData data);

        /// <summary>
        /// Creates a material database root instance for the local engineering engine.
        /// </summary>
        /// <returns>Returns a material database root instance</returns>
        IMaterialDatabaseRoot CreateMaterialDatabaseRoot();

        /// <summary>
        /// Creates a material group class instance for the local engineering engine.
        /// </summary>
        /// <returns>Returns a material group class instance</returns>
        IMaterialGroup CreateMaterialGroup();

        /// <summary>
        /// Creates a casting material class instance for the local engineering engine.
        /// </summary>
        /// <returns>Returns a casting material class instance</returns>
        ICastingMaterial CreateCastingMaterial();

        /// <summary>
        /// Creates a molding material class instance for the local engineering engine.
        /// </summary>
        /// <returns>Returns a molding material class instance</returns>
        IMoldingMaterial CreateMoldingMaterial();

        /// <summary>
        /// Creates an exothermic compound class instance for the local engineering engine.
        /// </summary>
        /// <returns>Returns an exothermic compound class instance</returns>
        IExothermicCompound CreateExothermicCompound();

        /// <summary>
        /// Creates a simulation log class instance for the local engineering engine.
        /// </summary>
        /// <returns>Returns a simulation log class instance</returns>
        ISimulationLog CreateSimulationLog();
    }
}
