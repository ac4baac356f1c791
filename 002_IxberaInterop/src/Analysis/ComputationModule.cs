/*
 * Builds analysis objects and runs geometry and field routines on behalf of callers of
 * IComputationModule. Each Create method passes its arguments straight to a constructor or static
 * Create and returns a new object, and each void method forwards its arguments to a static routine
 * such as Scanline, MarchingCubes, BlockAccumulation or SurfaceSampling. The module keeps no
 * fields, so calls don't depend on each other and nothing is cached between them.
 * CreateUndercutDetection is the only method with logic of its own: it turns a mixed sequence of
 * entities into DemoldingInfo records before building the detector.
 */
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Math;
using Ixbera.Interop.Analysis.Algorithm;
using Ixbera.Interop.Analysis.Data;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using IEntity = Ixbera.Base.Binding.IEntity;
using IEntityList = Ixbera.Base.Binding.IEntityList;

namespace Ixbera.Interop.Analysis
{
    public sealed class ComputationModule : IComputationModule
    {
        /// <summary>
        /// Each call returns a new detector, and the module keeps no reference to it, so the caller
        /// owns its lifetime.
        /// </summary>
        public IVolumetricHotspotDetection CreateVolumetricHotspotDetection()
        {
            return new Algorithm.VolumetricHotspotDetection();
        }

        public IFeedingZoneComputation CreateFeedingZoneComputation()
        {
            return new FeedingZoneComputation();
        }

        /// <summary>
        /// The two fields are handed to the constructor as they are; nothing is checked here, so a
        /// null field only fails inside VolumeComputation, if at all.
        /// </summary>
        public IVolumeComputation CreateVolumeComputation(
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<double> volumeMap)
        {
            return new VolumeComputation(displacementMap, volumeMap);
        }

        public IInterfaceComputation CreateInterfaceComputation(
            IDenseDataField<UniqueId> domainMap,
            IDenseScalarField<double> surfaceMap,
            IDenseVectorField<Real3> interfaceMap)
        {
            return new InterfaceComputation(domainMap, surfaceMap, interfaceMap);
        }

        public IDualScanline CreateDualScanline(
            IDenseDataField<UniqueId> domainMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<long> parityMap,
            IFaceTree meshFaces,
            UniqueId domainId,
            bool ignoreOverlappingFaces)
        {
            // ignoreOverlappingFaces is passed through as a bool here, while SampleGeometry has to
            // convert its equivalent flag to Logical.
            return new DualScanline(domainMap, displacementMap, parityMap, meshFaces, domainId, ignoreOverlappingFaces);
        }

        public IDualMarchingCubes CreateDualMarchingCubes(
            IDenseScalarField<ulong> partitionMap,
            IDenseVectorField<Real3> interfaceMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseVectorField<Real3> dualDisplacementMap,
            IDenseDataField<UniqueId> dualDomainMap,
            IDenseScalarField<double> scalarBuffer,
            UniqueId domainId)
        {
            // Several parameters share the same type, such as interfaceMap, displacementMap and
            // dualDisplacementMap, so a wrong order would still compile but would send the wrong
            // field to each role; the order must match the constructor.
            return new DualMarchingCubes(partitionMap, interfaceMap, displacementMap, dualDisplacementMap, dualDomainMap, scalarBuffer, domainId);
        }

        public IModulusComputation CreateModulusComputationDiffusive(
            IDenseScalarField<double> modulusField,
            IDenseScalarField<double> proximityField,
            IDenseScalarField<double> scalarBuffer,
            bool useGraphicsDevice)
        {
            // useGraphicsDevice only selects how the diffusive solver runs; this method does
            // nothing with it beyond passing it on.
            return new ModulusComputationDiffusive(modulusField, proximityField, scalarBuffer, useGraphicsDevice);
        }

        public IModulusComputation CreateModulusComputationThermal(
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
            bool importInitialTemperatures)
        {
            // The four entity lists are cast with `as EntityList`, so any list that is not an
            // EntityList reaches the constructor as null instead of throwing. The many double and
            // ulong arguments are matched by position only, so their order here has to stay in
            // step with the ModulusComputationThermal constructor.
            return new ModulusComputationThermal(
                displacementField,
                interfaceField,
                domainMap,
                modulusField,
                niyamaField,
                temperatureField,
                scalarBuffer,
                domainList as EntityList,
                interfaceList as EntityList,
                logCurveList as EntityList,
                timeStepList as EntityList,
                timeIntervalTable,
                defaultCastingMaterial,
                defaultMoldingMaterial,
                temporalDiscretization,
                phaseTransition,
                terminationCriterion,
                solverIterationsLimit,
                solverIterationsTarget,
                solverAbsoluteTolerance,
                initialTimeStep,
                timeStepLimit,
                timeStepRatio,
                terminationTime,
                processFactor,
                modulusPower,
                ambientTemperature,
                boundaryFilmCoefficient,
                niyamaEvaluationPoint,
                snapshotInterval,
                useGraphicsDevice,
                importInitialTemperatures);
        }

        /// <summary>
        /// Entities that match neither pattern below are dropped without error, so an empty or
        /// unrelated sequence yields a detector with an empty part list. An entity that appears
        /// twice in the sequence produces two records.
        /// </summary>
        public IUndercutDetection CreateUndercutDetection(
            IEnumerable<IEntity> instances,
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<double> undercutField,
            ulong markingDepth)
        {
            // The list is built fresh on each call and handed to the new detector, which becomes
            // its only holder.
            var entityList = new EntityList();

            foreach (var entity in instances)
            {
                if (entity is LegacyInstance instance)
                {
                    // A LegacyInstance with no Domain or no Material is skipped here rather than
                    // throwing, and so is one whose material is neither a casting nor a molding
                    // material.
                    if (instance.Domain != null && instance.Domain.Material != null)
                    {
                        // The casting test comes first, so a material that implements both
                        // interfaces is classed as Cast, never as Mold. Swapping the two
                        // branches would flip that outcome.
                        if (instance.Domain.Material is ICastingMaterial)
                        {
                            // A casting material marks the part as Cast, and its own
                            // demolding direction is carried over.
                            var info = new DemoldingInfo
                            {
                                Part = instance.Id,
                                Category = PartCategory.Cast,
                                Direction = instance.DemoldingDirection
                            };

                            entityList.Add(info);
                        }
                        else if (instance.Domain.Material is IMoldingMaterial)
                        {
                            // A molding material marks the part as Mold, again with the
                            // instance's demolding direction.
                            var info = new DemoldingInfo
                            {
                                Part = instance.Id,
                                Category = PartCategory.Mold,
                                Direction = instance.DemoldingDirection
                            };

                            entityList.Add(info);
                        }
                    }
                }
                else if (entity is Subdomain subdomain)
                {
                    // A Subdomain is always classed as Cast and gets Real3.Zero as its direction,
                    // because it carries no demolding direction in this code.
                    var info = new DemoldingInfo
                    {
                        Part = subdomain.Id,
                        Category = PartCategory.Cast,
                        Direction = Real3.Zero
                    };

                    entityList.Add(info);
                }
            }

            // markingDepth and both fields are passed through unchanged; only the part list is
            // derived here.
            return new UndercutDetection(entityList, entityField, undercutField, markingDepth);
        }

        public void MeshPreprocessing(IFaceTree tree, IRenderMesh mesh, Real4x4 transform)
        {
            // The type name needs the Algorithm qualifier because inside this class the bare name
            // MeshPreprocessing resolves to this method, not to the type.
            Algorithm.MeshPreprocessing.Create(tree, mesh, transform);
        }

        public void RegularDiscretization(
            IDenseDataField<UniqueId> geometryMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<long> parityMap,
            IFaceTree meshFaces,
            RegularRange gridRange,
            UniqueId geometryId)
        {
            // No argument is checked here, so null fields or an empty gridRange go straight
            // through to the scanline routine.
            Scanline.RegularDiscretization(geometryMap, displacementMap, parityMap, meshFaces, gridRange, geometryId);
        }

        public void IsoSurfaceExtraction(
            IDenseScalarField<double> fieldSamplingData,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            double surfaceThreshold,
            Logical averagedNormals,
            IRenderMesh meshExtractedSurface)
        {
            // Unlike SampleGeometry, this method and the other surface extraction methods already
            // take Logical flags, so no conversion is needed before forwarding.
            MarchingCubes.IsoSurfaceExtraction(fieldSamplingData, indexMap, gridRange, surfaceThreshold, averagedNormals, meshExtractedSurface);
        }

        public void GeoSurfaceExtraction(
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
            IRenderMesh meshExtractedSurface)
        {
            MarchingCubes.GeoSurfaceExtraction(fieldDisplacementMap, fieldGeometryMap, indexMap, gridRange, geometryMask, createMeshData, averagedNormals, displacedVertices, fieldSurfaceArea, fieldCellVolume, meshExtractedSurface);
        }

        public void JointSurfaceExtraction(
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
            IRenderMesh meshExtractedSurface)
        {
            // This call combines the inputs of the two methods above: it takes both the sampled
            // scalar field with its threshold and the displacement and geometry fields with their
            // mask.
            MarchingCubes.JointSurfaceExtraction(fieldSamplingData, fieldDisplacementMap, fieldGeometryMap, indexMap, gridRange, geometryMask, surfaceThreshold, createMeshData, averagedNormals, displacedVertices, fieldSurfaceArea, fieldCellVolume, meshExtractedSurface);
        }

        public void Resampling(IDenseScalarField<double> inputField, IDenseScalarField<double> outputField, RegularRange gridRange)
        {
            // inputField and outputField share one gridRange here, so any change in resolution
            // between them rests on how the fields themselves are set up.
            TricubicInterpolation.Resampling(inputField, outputField, gridRange);
        }

        public void AccumulateValues(
            IDenseScalarField<double> surfaceAreaBlockField,
            IDenseScalarField<double> surfaceAreaDetailField,
            IDenseScalarField<double> cellVolumeBlockField,
            IDenseScalarField<double> cellVolumeDetailField,
            RegularRange gridRange,
            Natural3 blockResolution)
        {
            // The block fields come before the detail fields here, but AccumulateBlocks below
            // passes the detail fields first. Each call must match the parameter order of its own
            // BlockAccumulation routine.
            BlockAccumulation.UpdateValues(surfaceAreaBlockField, surfaceAreaDetailField, cellVolumeBlockField, cellVolumeDetailField, gridRange, blockResolution);
        }

        public void AccumulateBlocks(
            IDenseScalarField<double> cellVolumeDetailField,
            IDenseScalarField<double> surfaceAreaDetailField,
            IDenseScalarField<double> wallThicknessDetailField,
            IDenseScalarField<double> cellVolumeBlockField,
            IDenseScalarField<double> surfaceAreaBlockField,
            IDenseScalarField<double> wallThicknessBlockField,
            RegularRange gridRange,
            Natural3 blockResolution)
        {
            // The arguments follow this method's parameter order, with the three detail fields
            // first and then the three block fields, and end with the shared range and
            // blockResolution.
            BlockAccumulation.Execute(cellVolumeDetailField, surfaceAreaDetailField, wallThicknessDetailField, cellVolumeBlockField, surfaceAreaBlockField, wallThicknessBlockField, gridRange, blockResolution);
        }

        public void BuildFaceTree(IRenderMesh mesh, IFaceTree tree)
        {
            // The IFaceTree filled here is the same type that the scanline, sampling, thickness
            // and proximity methods take as meshFaces or cavityFaces.
            FaceTree.ParseMesh(mesh, tree);
        }

        public void ThicknessComputation(
            IDenseScalarField<double> cellVolumeField,
            IFaceTree cavityFaces,
            RegularRange gridRange,
            IDenseScalarField<double> thicknessField)
        {
            // Algorithm.ThicknessComputation must be qualified, because the bare name would bind
            // to this method of the same name.
            Algorithm.ThicknessComputation.Execute(cellVolumeField, cavityFaces, gridRange, thicknessField);
        }

        public void ProximityComputation(
            IDenseDataField<UniqueId> geometryField,
            IFaceTree cavityFaces,
            RegularRange gridRange,
            double profileRadius,
            UniqueId geometryMask,
            IDenseScalarField<double> proximityField)
        {
            // The Algorithm qualifier is needed for the same reason: the method named
            // ProximityComputation hides the type of that name within this class.
            Algorithm.ProximityComputation.Execute(geometryField, cavityFaces, gridRange, profileRadius, geometryMask, proximityField);
        }

        public void SampleGeometry(
            IDenseDataField<UniqueId> geometryField,
            IDenseScalarField<double> proximityField,
            IDenseVectorField<Real3> displacementField,
            IDenseScalarField<long> parityField,
            IFaceTree meshFaces,
            bool ignoreSuperimposingFaces,
            RegularRange gridRange,
            UniqueId geometryId,
            ulong profileRadius)
        {
            // The bool flag is mapped to the Logical type that SurfaceSampling expects; true
            // becomes Logical.True and false becomes Logical.False.
            SurfaceSampling.SampleGeometry(geometryField, proximityField, displacementField, parityField, meshFaces, ignoreSuperimposingFaces ? Logical.True : Logical.False, gridRange, geometryId, profileRadius);
        }

        public void SampleProximity(
            IDenseScalarField<double> proximityField,
            IFaceTree meshFaces,
            RegularRange gridRange,
            ulong profileRadius)
        {
            // profileRadius stays a ulong here, while ProximityComputation takes its profileRadius
            // as a double.
            SurfaceSampling.SampleProximity(proximityField, meshFaces, gridRange, profileRadius);
        }

        public void ExtractSculptingSurface(
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<double> proximityField,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId entityId,
            IRenderMesh renderMesh,
            IDenseScalarField<double> surfaceAreaField,
            IDenseScalarField<double> cellVolumeField)
        {
            // The sculpting extraction writes into the renderMesh and the two output fields it is
            // given, for the single entity selected by entityId.
            SurfaceExtraction.ExtractSculptingSurface(entityField, proximityField, indexMap, gridRange, entityId, renderMesh, surfaceAreaField, cellVolumeField);
        }

        public void ExtractSculptingIsoSurface(
            IDenseScalarField<double> samplingField,
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<double> proximityField,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId entityId,
            double surfaceThreshold,
            IRenderMesh renderMesh)
        {
            SurfaceExtraction.ExtractSculptingIsoSurface(samplingField, entityField, proximityField, indexMap, gridRange, entityId, surfaceThreshold, renderMesh);
        }

        public void GaussianBlur(
            IDenseScalarField<double> inputField,
            IDenseScalarField<double> outputField,
            IDenseScalarField<double> tempField,
            ulong kernelRadius,
            double standardDeviation,
            RegularRange gridRange)
        {
            // The method name GaussianBlur hides the type name here, so the Algorithm qualifier is
            // required. tempField serves as a scratch buffer for the routine.
            Algorithm.GaussianBlur.Execute(inputField, outputField, tempField, kernelRadius, standardDeviation, gridRange);
        }

        public IHotspotDetection CreateHotspotDetection(IDenseScalarField<double> modulusField, IDenseScalarField<double> distanceField, IDenseScalarField<double> exclusionField, ulong kernelRadius, ulong maximumResults, double valueThreshold, double proximityThreshold)
        {
            // The seven arguments are forwarded in declaration order; the two thresholds and the
            // two ulong limits must keep their positions to match the constructor.
            return new Algorithm.HotspotDetection(modulusField, distanceField, exclusionField, kernelRadius, maximumResults, valueThreshold, proximityThreshold);
        }

        public IProjectedAreaEvaluation CreateProjectedAreaEvaluation()
        {
            return new ProjectedAreaEvaluation();
        }

        public IDomain CreateDomain(ProjectData data)
        {
            // The Data qualifier selects the Domain type in the Ixbera.Interop.Analysis.Data
            // namespace, which builds the domain from the given project data.
            return Data.Domain.Create(data);
        }

        public IInterfaceCondition CreateInterfaceCondition(ProjectData data)
        {
            return Data.InterfaceCondition.Create(data);
        }

        public IMaterialDatabaseRoot CreateMaterialDatabaseRoot()
        {
            // This and the Create methods below take no arguments and return a new default
            // instance on each call.
            return new MaterialDatabaseRoot();
        }

        public IMaterialGroup CreateMaterialGroup()
        {
            return new MaterialGroup();
        }

        public ICastingMaterial CreateCastingMaterial()
        {
            return new CastingMaterial();
        }

        public IMoldingMaterial CreateMoldingMaterial()
        {
            return new MoldingMaterial();
        }

        public IExothermicCompound CreateExothermicCompound()
        {
            return new ExothermicCompound();
        }

        public ISimulationLog CreateSimulationLog()
        {
            return new SimulationLog();
        }
    }
}
