/*
 * Runs and configures a thermal modulus analysis for the project. The constructor registers every
 * user setting as a feature property, and the public properties read and write those property
 * objects. An update starts UpdateCoroutine, which first validates the domain setup and takes
 * snapshots of the domain and interface lists. It then makes sure the design thickness solution is
 * Ready and, if asked, runs CalibrationCoroutine on a synthetic sphere to derive ProcessFactor and
 * ModulusPower. Finally it runs the main thermal modulus computation into the project's analysis
 * fields and sets Unit and State from the outcome. State lives in a project data property whose
 * changes re-run UpdateTint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Plotting;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// The SolutionBase overrides bind this solution to the project's analysis discretization and
    /// its ThermalModulus field, so the viewer shows whatever the last computation wrote there.
    /// </summary>
    public sealed class SolutionThermalModulus : SolutionBase
    {
        public override String                 Title          { get { return "Thermal Modulus"; } }
        /// <summary>
        /// This starts as "cm" but is overwritten at the end of every update, to "°C", "cm" or "cs"
        /// depending on the termination criterion, the calibration setting and the result.
        /// </summary>
        public override String                 Unit           { get; protected set; } = "cm";
        public override IWorkspaceDiscretization Discretization { get { return Project.Data.Analysis; } }
        public override IDenseScalarField<Double> Field       { get { return Project.Data.Analysis.ThermalModulus; } }

        /// <summary>
        /// The state is kept as an unsigned integer in project data rather than in this object, so
        /// the cast in each direction must match the SolutionState enum values.
        /// </summary>
        public override SolutionState State
        {
            get { return (SolutionState)Project.Data.Analysis.ThermalModulusStateProperty.Value; }
            set { Project.Data.Analysis.ThermalModulusStateProperty.Value = (ulong)value; }
        }

        public override Boolean        Interpolation  { get { return true; } }
        public override ITexture2d     Gradient       { get { return ModulusGradient; } }

        /// <summary>
        /// The solution counts as licensed only when a license session exists and its product
        /// features include the thermal simulation flag; a null session gives false instead of
        /// throwing.
        /// </summary>
        public override Boolean Licensed
        {
            get
            {
                var session = Ixbera.Main.Application.Instance.LicenseSession;
                return session != null && session.ProductFeatures.HasFlag(Protection.ProductFeatureCode.ThermalSimulation);
            }
        }
        public Boolean UseGraphicsDevice
        {
            get { return UseGraphicsDeviceProperty.Boolean; }
            set { UseGraphicsDeviceProperty.Boolean = value; }
        }
        public Boolean ImportInitialTemperatures
        {
            get { return ImportInitialTemperaturesProperty.Boolean; }
            set { ImportInitialTemperaturesProperty.Boolean = value; }
        }
        public TemporalDiscretizationType TemporalDiscretization
        {
            get { return (TemporalDiscretizationType)TemporalDiscretizationProperty.Value; }
            set { TemporalDiscretizationProperty.Value = (UInt64)value; }
        }
        public PhaseTransitionType PhaseTransition
        {
            get { return (PhaseTransitionType)PhaseTransitionProperty.Value; }
            set { PhaseTransitionProperty.Value = (UInt64)value; }
        }
        public TerminationCriterionCode TerminationCriterion
        {
            get { return (TerminationCriterionCode)TerminationCriterionProperty.Value; }
            set { TerminationCriterionProperty.Value = (UInt64)value; }
        }
        public Double TerminationTime
        {
            get { return TerminationTimeProperty.Value; }
            set { TerminationTimeProperty.Value = value; }
        }
        public UInt64 SolverIterationsLimit
        {
            get { return SolverIterationsLimitProperty.Value; }
            set { SolverIterationsLimitProperty.Value = value; }
        }
        public UInt64 SolverIterationsTarget
        {
            get { return SolverIterationsTargetProperty.Value; }
            set { SolverIterationsTargetProperty.Value = value; }
        }
        public Double SolverAbsoluteTolerance
        {
            get { return SolverAbsoluteToleranceProperty.Value; }
            set { SolverAbsoluteToleranceProperty.Value = value; }
        }
        public Double InitialTimeStep
        {
            get { return InitialTimeStepProperty.Value; }
            set { InitialTimeStepProperty.Value = value; }
        }
        public Double TimeStepLimit
        {
            get { return TimeStepLimitProperty.Value; }
            set { TimeStepLimitProperty.Value = value; }
        }
        public Double TimeStepRatio
        {
            get { return TimeStepRatioProperty.Value; }
            set { TimeStepRatioProperty.Value = value; }
        }
        /// <summary>
        /// The property holds a general entity, so the getter returns null if the stored value is
        /// not an ISplineReal.
        /// </summary>
        public ISplineReal TimeIntervalTable
        {
            get { return TimeIntervalTableProperty.Value as ISplineReal; }
            set { TimeIntervalTableProperty.Value = value; }
        }
        public Double AmbientTemperature
        {
            get { return AmbientTemperatureProperty.Value; }
            set { AmbientTemperatureProperty.Value = value; }
        }
        public Double BoundaryFilmCoefficient
        {
            get { return BoundaryFilmCoefficientProperty.Value; }
            set { BoundaryFilmCoefficientProperty.Value = value; }
        }
        public Double NiyamaEvaluationPoint
        {
            get { return NiyamaEvaluationPointProperty.Value; }
            set { NiyamaEvaluationPointProperty.Value = value; }
        }
        public Double SnapshotInterval
        {
            get { return SnapshotIntervalProperty.Value; }
            set { SnapshotIntervalProperty.Value = value; }
        }
        public Boolean CalibrateModulus
        {
            get { return CalibrateModulusProperty.Boolean; }
            set { CalibrateModulusProperty.Boolean = value; }
        }
        public Double CalibrationBoundsMargin
        {
            get { return CalibrationBoundsMarginProperty.Value; }
            set { CalibrationBoundsMarginProperty.Value = value; }
        }

        /// <summary>
        /// These are snapshots of the project's domains and interface conditions, rebuilt at the
        /// start of each update. Both the calibration run and the main computation receive them,
        /// and they are cleared and set to null only after a successful main computation.
        /// </summary>
        private IEntityList DomainList { get; set; }
        private IEntityList InterfaceList { get; set; }
        /// <summary>
        /// It is created in the constructor so it is never null when it is cleared or shown. It is
        /// passed to the main computation as its protocol curve list, and the same entities are
        /// reused across updates.
        /// </summary>
        public IEntityList ProtocolCurveList { get; set; }
        public IEntityList TimeStepList { get; set; }

        /// <summary>
        /// These scaling inputs go to the main computation. Each update resets them to 1, and only
        /// a successful calibration replaces them.
        /// </summary>
        private Double ProcessFactor { get; set; }
        private Double ModulusPower { get; set; }

        public IPropertyLogical UseGraphicsDeviceProperty { get; }
        public IPropertyLogical ImportInitialTemperaturesProperty { get; }
        public IPropertyEnumeration TemporalDiscretizationProperty { get; }
        public IPropertyEnumeration PhaseTransitionProperty { get; }
        public IPropertyEnumeration TerminationCriterionProperty { get; }
        public IPropertyReal TerminationTimeProperty { get; }
        public IPropertyNatural SolverIterationsLimitProperty { get; }
        public IPropertyNatural SolverIterationsTargetProperty { get; }
        public IPropertyReal SolverAbsoluteToleranceProperty { get; }
        public IPropertyReal InitialTimeStepProperty { get; }
        public IPropertyReal TimeStepLimitProperty { get; }
        public IPropertyReal TimeStepRatioProperty { get; }
        public IPropertyEntity TimeIntervalTableProperty { get; }
        public IPropertyReal AmbientTemperatureProperty { get; }
        public IPropertyReal BoundaryFilmCoefficientProperty { get; }
        public IPropertyReal NiyamaEvaluationPointProperty { get; }
        public IPropertyReal SnapshotIntervalProperty { get; }
        public IPropertyLogical CalibrateModulusProperty { get; }
        public IPropertyReal CalibrationBoundsMarginProperty { get; }

        public ICommand EditPredefinedTimeIntervalsCommand { get; }
        public ICommand ShowProtocolCurvesCommand { get; }

        private SolidificationSimulation Simulation { get; set; }

        /// <summary>
        /// The update runs as a coroutine on the user interface's default clock. It is started here
        /// and the task is returned, so callers can wait for it or read its result.
        /// </summary>
        protected override CoroutineTask OnUpdate(Boolean quiet)
        {
            var task = new CoroutineTask(ex => UpdateCoroutine(ex, quiet), nameof(UpdateCoroutine), Ixbera.Main.Application.Instance.UserInterface.DefaultClock);
            task.Execute();
            return task;
        }

        /// <summary>
        /// Turns on color and data interpolation for the view mapping and leaves the field
        /// inspector mode off whenever the solution is shown.
        /// </summary>
        protected override void OnShow()
        {
            View.Mapping.InterpolateColor = Logical.True;
            View.Mapping.InterpolateData  = Logical.True;

            ToggleFieldInspectorMode(false);
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, which returns false. In
        /// quiet mode the message goes to the log; otherwise a failure dialog opens. A project with
        /// no domains passes the first loop, but it still needs default casting and molding domains
        /// with materials of the matching types.
        /// </summary>
        private Boolean CheckDomains(Boolean quiet)
        {
            // Check whether all domains are assigned a valid material.
            foreach (IDomain domain in Project.Data.Domains)
            {
                // A single domain without a material fails the whole check, even if it is neither
                // the default casting domain nor the default molding domain.
                if (domain.Material == null)
                {
                    if (quiet)
                    {
                        Log.Failure("Valid materials must be assigned to all domains.");
                    }
                    else
                    {
                        var dialog = new DialogFailure("Valid materials must be assigned to all domains.");
                        dialog.Open();
                    }
                    return false;
                }
            }

            // A default casting domain must be defined in the project.
            if (Project.Data.DefaultCastingDomain == null)
            {
                if (quiet)
                {
                    Log.Failure("The project has no default casting domain.");
                }
                else
                {
                    var dialog = new DialogFailure("The project has no default casting domain.");
                    dialog.Open();
                }
                return false;
            }

            // The default casting domain must have a casting material assigned.
            if (Project.Data.DefaultCastingDomain.Material == null)
            {
                if (quiet)
                {
                    Log.Failure("The default casting domain has no material.");
                }
                else
                {
                    var dialog = new DialogFailure("The default casting domain has no material.");
                    dialog.Open();
                }
                return false;
            }
            // The material must be set and must also be an ICastingMaterial. Both computations
            // cast it with "as", and a wrong type would quietly become null there.
            if (!(Project.Data.DefaultCastingDomain.Material is ICastingMaterial))
            {
                if (quiet)
                {
                    Log.Failure("The currently assigned material of the default casting domain is not a casting material.");
                }
                else
                {
                    var dialog = new DialogFailure("The currently assigned material of the default casting domain is not a casting material.");
                    dialog.Open();
                }
                return false;
            }

            // A default molding domain must be defined in the project.
            if (Project.Data.DefaultMoldingDomain == null)
            {
                if (quiet)
                {
                    Log.Failure("The project has no default molding domain.");
                }
                else
                {
                    var dialog = new DialogFailure("The project has no default molding domain.");
                    dialog.Open();
                }
                return false;
            }

            // The default molding domain must have a molding material assigned.
            if (Project.Data.DefaultMoldingDomain.Material == null)
            {
                if (quiet)
                {
                    Log.Failure("The default molding domain has no material.");
                }
                else
                {
                    var dialog = new DialogFailure("The default molding domain has no material.");
                    dialog.Open();
                }
                return false;
            }
            // As with casting, the molding material type is checked here because the computations
            // receive it through an "as IMoldingMaterial" cast.
            if (!(Project.Data.DefaultMoldingDomain.Material is IMoldingMaterial))
            {
                if (quiet)
                {
                    Log.Failure("The currently assigned material of the default molding domain is not a molding material.");
                }
                else
                {
                    var dialog = new DialogFailure("The currently assigned material of the default molding domain is not a molding material.");
                    dialog.Open();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// The editor works on the spline object held by the property, so the edits reach the next
        /// computation without any reassignment.
        /// </summary>
        public void EditPredefinedTimeIntervals()
        {
            var dialog = new DialogSplineEditor(TimeIntervalTable, null);
            dialog.Open();
        }

        public void ShowProtocolCurves()
        {
            // Only the entries of the protocol list that are ISimulationLog are shown in the
            // dialog.
            var dialog = new DialogProtocolCurves(ProtocolCurveList.Filter<ISimulationLog>());
            dialog.Open();
        }

        private void CreateProtocolCurves()
        {
            ProtocolCurveList = Ixbera.Main.Application.Instance.DataProvider.CreateEntityList();
        }
        /// <summary>
        /// Only the knots of each curve are removed; the log entities stay in the list. The cast in
        /// the foreach assumes every entry is an ISimulationLog.
        /// </summary>
        private void ClearProtocolCurves()
        {
            foreach (ISimulationLog curveEntity in ProtocolCurveList)
            {
                curveEntity.Curve.KnotList.Clear();
            }
        }

        /// <summary>
        /// Simulates a sphere whose radius is half the largest analysed thickness, on its own grid,
        /// with local output lists. It reads the modulus at the sphere's centre and derives
        /// ProcessFactor and ModulusPower from it. The project's analysis fields, protocol curves
        /// and time steps are not touched. On failure it resets State and reports Failure.
        /// </summary>
        private IEnumerator CalibrationCoroutine(ICoroutineExecution execution, Boolean quiet)
        {
            IDomain castingDomain = Project.Data.DefaultCastingDomain;
            IDomain moldingDomain = Project.Data.DefaultMoldingDomain;

            // Compute the maximum radius of the geometry.
            Double radius = Project.Data.Analysis.Thickness.MaxValue / 2.0;

            // Compute the total bounds of the sphere with radius equal to the maximum thickness, 
            // then increase the bounds by the user defined margin percentage in all directions.
            AlignedBox sphereBounds = AlignedBox.CentralUnitCube * 2.0 * radius;
            // The margin is a percentage of the diagonal, added to every side. For example, a
            // margin of 10 with a diagonal of 100 adds 10 to each coordinate of the maximum and
            // subtracts 10 from each coordinate of the minimum.
            Double margin = CalibrationBoundsMargin;
            Double size = sphereBounds.Diagonal * margin / 100;
            Real3 min = sphereBounds.Min - Real3.One * size;
            Real3 max = sphereBounds.Max + Real3.One * size;
            AlignedBox bounds = AlignedBox.FromLimits(min, max);

            // Create a layout for spatial sampling.
            RegularGridLayout layout = RegularGridLayout.Create(bounds, bounds.Diagonal / 80.0);
            // The grid cell size is one eightieth of the enlarged bounds' diagonal, so the cell
            // count depends only on the box's proportions and not on the thickness value.
            Log.Report(String.Format("Starting modulus calibration with {0} cells.", layout.CellCount));
            execution.Progress = 0;
            // Progress is reset to zero and the coroutine pauses before allocating, then yields
            // after each allocation so the clock can keep the interface responsive.
            yield return Coroutine.Wait(500);

            // Allocate displacements data.
            IDenseVectorField<Real3> displacementMap = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(layout.Bounds, layout.Resolution, Real3.Zero);
            // Each preparation step adds 0.02 to the progress. The fifteen steps before the
            // calibration solve bring it to 0.30, which is the offset the solve's progress mapping
            // starts from.
            execution.Progress += 0.02;
            yield return null;
            IDenseVectorField<Real3> interfaceMap = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(layout.Bounds, layout.Resolution, Real3.Zero);
            execution.Progress += 0.02;
            yield return null;
            // Every cell starts out assigned to the molding domain, so anything outside the
            // sampled sphere is treated as mold.
            IDenseDataField<UniqueId> domainMap = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(layout.Bounds, layout.Resolution, moldingDomain.Id);
            execution.Progress += 0.02;
            yield return null;
            IDenseVectorField<Integer3> indexMap = Application.Instance.DataProvider.CreateDenseVectorFieldInteger3(layout.Bounds, layout.Resolution, Integer3.Zero);
            execution.Progress += 0.02;
            yield return null;
            IDenseScalarField<Int64> parityMap = Application.Instance.DataProvider.CreateDenseScalarFieldInteger(layout.Bounds, layout.Resolution, 0);
            execution.Progress += 0.02;
            yield return null;
            IDenseScalarField<Double> modulusField = Application.Instance.DataProvider.CreateDenseScalarFieldReal(layout.Bounds, layout.Resolution, 0);
            execution.Progress += 0.02;
            yield return null;
            IDenseScalarField<Double> proximityField = Application.Instance.DataProvider.CreateDenseScalarFieldReal(layout.Bounds, layout.Resolution, 0);
            execution.Progress += 0.02;
            yield return null;
            IDenseScalarField<Double> volumeField = Application.Instance.DataProvider.CreateDenseScalarFieldReal(layout.Bounds, layout.Resolution, 0);
            execution.Progress += 0.02;
            yield return null;
            IDenseScalarField<Double> scalarBuffer = Application.Instance.DataProvider.CreateDenseScalarFieldReal(layout.Bounds, layout.Resolution, 0);
            execution.Progress += 0.02;
            yield return null;

            // Create a triangle mesh for the sphere.
            IRenderMesh sphereMesh = Application.Instance.DataProvider.CreateRenderMesh();
            // The sphere is built around the origin and preprocessed with the identity transform,
            // so its centre is Real3.Zero, the point read after the solve.
            MeshBuilder.CreateSphere(sphereMesh, radius, 64, 128);
            IFaceTree sphereTree = Application.Instance.DataProvider.CreateFaceTree();
            Application.Instance.ComputationModule.MeshPreprocessing(sphereTree, sphereMesh, Real4x4.Identity);
            execution.Progress += 0.02;
            yield return null;

            // Rasterize the sphere.
            Application.Instance.ComputationModule.SampleGeometry(domainMap, proximityField, displacementMap, parityMap, sphereTree, true, layout.Range, castingDomain.Id, 5UL);
            // The casting domain id is passed here, so the sphere is sampled as the casting region
            // inside the mold-filled grid.
            execution.Progress += 0.02;
            yield return null;

            // Extract the geometry boundaries.
            Application.Instance.ComputationModule.GeoSurfaceExtraction(displacementMap, domainMap, indexMap, layout.Range, castingDomain.Id, Logical.False, Logical.True, Logical.True, scalarBuffer, null, null);
            // Surface extraction runs once for each domain id, first casting and then molding, and
            // both passes write into the same maps and buffer.
            execution.Progress += 0.02;
            yield return null;
            Application.Instance.ComputationModule.GeoSurfaceExtraction(displacementMap, domainMap, indexMap, layout.Range, moldingDomain.Id, Logical.False, Logical.True, Logical.True, scalarBuffer, null, null);
            execution.Progress += 0.02;
            yield return null;

            // Compute interfaces.
            ITask interfaceTask = Application.Instance.ComputationModule.CreateInterfaceComputation(domainMap, scalarBuffer, interfaceMap).Execute();
            // Each task is awaited before the coroutine yields, so the interface map is complete
            // before volumes and modulus are computed.
            interfaceTask.Execute();
            interfaceTask.Await();
            execution.Progress += 0.02;
            yield return null;

            // Compute volumes.
            ITask volumeTask = Application.Instance.ComputationModule.CreateVolumeComputation(displacementMap, volumeField).Execute();
            volumeTask.Execute();
            volumeTask.Await();
            execution.Progress += 0.02;
            yield return null;

            // Compute modulus.
            IEntityList domainList = Application.Instance.DataProvider.CreateEntityList();
            IEntityList interfaceList = Application.Instance.DataProvider.CreateEntityList();
            ISplineReal timeIntervalTable = Application.Instance.DataProvider.CreateSplineReal();
            // This call takes the same parameters as the main computation, but with local lists
            // and a fresh spline. It uses the solidification criterion, an unlimited termination
            // time, a factor and power of 1, no Niyama point, an unlimited snapshot interval, and
            // no imported initial temperatures. TimeStepRatio is a percentage, so the default of
            // 105 becomes 1.05.
            IModulusComputation calibratonComputation = Application.Instance.ComputationModule.CreateModulusComputationThermal(
                displacementMap,
                interfaceMap,
                domainMap,
                modulusField,
                scalarBuffer,
                scalarBuffer,
                scalarBuffer,
                DomainList,
                InterfaceList,
                domainList,
                interfaceList,
                timeIntervalTable,
                castingDomain.Material as ICastingMaterial,
                moldingDomain.Material as IMoldingMaterial,
                TemporalDiscretization,
                PhaseTransition,
                TerminationCriterionCode.Solidification,
                SolverIterationsLimit,
                SolverIterationsTarget,
                SolverAbsoluteTolerance,
                InitialTimeStep,
                TimeStepLimit,
                TimeStepRatio * 0.01,
                Double.MaxValue,
                1.0,
                1.0,
                AmbientTemperature,
                BoundaryFilmCoefficient,
                0.0,
                Double.MaxValue,
                UseGraphicsDevice,
                false);

            ITask calibrationTask = calibratonComputation.Execute();
            calibrationTask.Execute();
            while (calibrationTask.Status != TaskStatus.Terminated)
            {
                // The remaining 70 percent of the bar follows the solve. For example, a solve
                // progress of 0.5 shows as 0.3 + 0.35 = 0.65.
                execution.Progress = 0.3 + 0.7 * calibrationTask.Progress;
                yield return null;
            }
            // A failed calibration sets Failure on this coroutine's execution, and UpdateCoroutine
            // checks that result before it starts the main computation.
            if (calibrationTask.Result != TaskResult.Success)
            {
                if (quiet)
                {
                    Log.Failure("Failed to complete the modulus calibration.");
                }
                else
                {
                    var dialog = new DialogFailure("Failed to complete the modulus calibration.");
                    yield return dialog.Begin();
                }
                // A failed calibration resets the state and reports failure, so the caller stops
                // before the main computation.
                State = SolutionState.Uninitialized;
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // Determine parameters for modulus calculation.
            Double maxModulus = modulusField[Real3.Zero] / 100;
            // radius/3 is the volume-to-surface ratio of a sphere, scaled here by 0.001. For
            // example, a radius of 30 gives 0.01, squared to 1e-4, so ProcessFactor becomes
            // maxModulus × 10000, where maxModulus is the centre value divided by 100.
            ModulusPower = 2.0;
            ProcessFactor = maxModulus / Function.Pow(radius * 0.001 / 3, ModulusPower);
            execution.Result = TaskResult.Success;
            yield return null;
        }

        /// <summary>
        /// The steps must run in this order. The domain check comes first, then the list snapshots
        /// that the calibration also needs, then the thickness solution that supplies the sphere
        /// radius, and then the calibration, which sets the scaling passed to the main computation.
        /// </summary>
        private IEnumerator UpdateCoroutine(ICoroutineExecution execution, Boolean quiet)
        {
            // A failed domain check only sets State to Uninitialized; the execution result is left
            // unchanged.
            if (!CheckDomains(quiet))
            {
                State = SolutionState.Uninitialized;
                yield break;
            }

            // The domains and interface conditions are copied into fresh lists, so the
            // computations work from the project's contents as they are at the start of this
            // update.
            DomainList = Application.Instance.DataProvider.CreateEntityList();
            foreach (IDomain entity in Project.Data.Domains)
            {
                DomainList.Add(entity);
            }
            InterfaceList = Application.Instance.DataProvider.CreateEntityList();
            foreach (IInterfaceCondition entity in Project.Data.InterfaceConditions)
            {
                InterfaceList.Add(entity);
            }
            TimeStepList = Application.Instance.DataProvider.CreateEntityList();
            yield return null;

            // The thickness solution is updated first, without quiet mode, whenever it is not
            // Ready. If its task fails, or it is still not Ready afterwards, this update ends with
            // Failure and its own State is left unchanged.
            if (Project.Solution.DesignThickness.State != SolutionState.Ready)
            {
                var thicknessTask = Project.Solution.DesignThickness.Update(false);
                yield return thicknessTask;
                if ((thicknessTask.Result != TaskResult.Success) ||
                    (Project.Solution.DesignThickness.State != SolutionState.Ready))
                {
                    execution.Result = TaskResult.Failure;
                    yield break;
                }
            }
            yield return null;

            // Earlier protocol data is removed from the existing curve entities before the new
            // computation fills them again.
            ClearProtocolCurves();

            // Without these resets, a ProcessFactor and ModulusPower left over from an earlier
            // calibration would scale a computation that was not calibrated.
            ModulusPower = 1;
            ProcessFactor = 1;

            // Calibration runs only for the solidification criterion, the same criterion the
            // calibration solve itself uses.
            if (CalibrateModulus && (TerminationCriterion == TerminationCriterionCode.Solidification))
            {
                var calibrationCoroutine = new CoroutineTask(ex => CalibrationCoroutine(ex, quiet), nameof(CalibrationCoroutine));
                calibrationCoroutine.Name = "Modulus Calibration";
                calibrationCoroutine.Execute();
                // In quiet mode the coroutine waits on the task directly. Otherwise a task dialog
                // shows its progress until it ends.
                if (quiet)
                {
                    yield return calibrationCoroutine;
                }
                else
                {
                    calibrationCoroutine.Execute();
                    var calibrationDialog = new DialogTask(calibrationCoroutine);
                    yield return calibrationDialog.Begin();
                }
                if (calibrationCoroutine.Result != TaskResult.Success)
                {
                    State = SolutionState.Uninitialized;
                    execution.Result = TaskResult.Failure;
                    yield break;
                }
            }

            // Execute main computation.
            IModulusComputation computation = Ixbera.Main.Application.Instance.ComputationModule.CreateModulusComputationThermal(
                Discretization.Displacement,
                Project.Data.Analysis.Interfaces,
                Discretization.Domains,
                Project.Data.Analysis.ThermalModulus,
                Project.Data.Analysis.TempScalars,
                Project.Data.Analysis.Temperature,
                Discretization.TempScalars,
                DomainList,
                InterfaceList,
                ProtocolCurveList,
                TimeStepList,
                TimeIntervalTable,
                Project.Data.DefaultCastingDomain.Material as ICastingMaterial,
                Project.Data.DefaultMoldingDomain.Material as IMoldingMaterial,
                TemporalDiscretization,
                PhaseTransition,
                TerminationCriterion,
                SolverIterationsLimit,
                SolverIterationsTarget,
                SolverAbsoluteTolerance,
                InitialTimeStep,
                TimeStepLimit,
                TimeStepRatio * 0.01,
                TerminationTime,
                ProcessFactor,
                ModulusPower,
                AmbientTemperature,
                BoundaryFilmCoefficient,
                NiyamaEvaluationPoint,
                SnapshotInterval,
                UseGraphicsDevice,
                ImportInitialTemperatures);

            ITask task = computation.Execute();
            task.Name = "Modulus Computation";
            task.Execute();

            // In quiet mode this execution's progress mirrors the computation task's progress on
            // each clock tick. Otherwise the task dialog shows it.
            if (quiet)
            {
                while (task.Status != TaskStatus.Terminated)
                {
                    execution.Progress = task.Progress;
                    yield return null;
                }
            }
            else
            {
                var dialog = new DialogTask(task);
                yield return dialog.Begin();
            }

            // After a failed computation the unit is set to "°C" and the state to Outdated rather
            // than Uninitialized. The domain and interface snapshots are kept.
            if (task.Result != TaskResult.Success)
            {
                if (quiet)
                {
                    Log.Failure("Failed to complete the modulus computation.\nPlease save your progress and restart the application.");
                }
                else
                {
                    var dialog = new DialogFailure("Failed to complete the modulus computation.\nPlease save your progress and restart the application.");
                    yield return dialog.Begin();
                }
                Unit = "°C";
                State = SolutionState.Outdated;
                yield break;
            }

            DomainList.Clear();
            DomainList = null;
            InterfaceList.Clear();
            InterfaceList = null;

            // The unit follows the result. A time criterion gives "°C", a calibrated
            // solidification run gives "cm", and an uncalibrated one gives "cs".
            if (TerminationCriterion == TerminationCriterionCode.Time)
            {
                Unit = "°C";
            }
            else if (CalibrateModulus)
            {
                Unit = "cm";
            }
            else
            {
                Unit = "cs";
            }
            State = SolutionState.Ready;
            // The isosurface threshold is placed halfway through the field's range. For example, a
            // range of 2 to 10 gives 2 + 8/2 = 6.
            IsosurfaceThreshold = Field.MinValue + (Field.MaxValue - Field.MinValue) / 2.0;
            Show();
        }

        /// <summary>
        /// Any change of the stored state value, from this class or elsewhere, refreshes the tint.
        /// </summary>
        private void HandleStateChanged(Object sender, ValueChangedArgs<UInt64> e)
        {
            UpdateTint();
        }

        /// <summary>
        /// Each property is created with its default and limits and registered as a feature in the
        /// same statement. The assignment fills the get-only property, and AddFeature receives the
        /// same instance.
        /// </summary>
        public SolutionThermalModulus(Project project, WorkspaceView view) : base(project, view)
        {
            AddFeature(UseGraphicsDeviceProperty                = new PropertyLogical() { Caption = Text.Format.Caption("UseGraphicsDevice"), Boolean = true }, index: -1);
            AddFeature(ImportInitialTemperaturesProperty        = new PropertyLogical() { Caption = Text.Format.Caption("ImportInitialTemperatures"), Boolean = false }, index: -1);
            AddFeature(TemporalDiscretizationProperty           = new PropertyEnumeration()   { Caption = Text.Format.Caption("TemporalDiscretization"), Type = typeof(TemporalDiscretizationType), Value = 0 }, index: -1);
            AddFeature(PhaseTransitionProperty                  = new PropertyEnumeration()   { Caption = Text.Format.Caption("PhaseTransition"), Type = typeof(PhaseTransitionType), Value = 0 }, index: -1);
            AddFeature(TerminationCriterionProperty             = new PropertyEnumeration()   { Caption = Text.Format.Caption("TerminationCriterion"), Type = typeof(TerminationCriterionCode), Value = 0 }, index: -1);
            // The default of Double.MaxValue means no time limit, and the coercion keeps the value
            // at 1 second or more.
            AddFeature(TerminationTimeProperty                  = new PropertyReal()          { Caption = Text.Format.Caption("TerminationTime"), Unit = "s", Precision = 0, Coercion = x => Function.Clamp(x, 1.0, Double.MaxValue), Increment = x => x + 10.0, Decrement = x => x - 10.0, Value = Double.MaxValue }, index: -1);
            // Both iteration counts are limited to 1 through 100000 and step by 10. The target
            // defaults to 50, below the limit of 100.
            AddFeature(SolverIterationsLimitProperty            = new PropertyNatural()       { Caption = Text.Format.Caption("SolverIterationsLimit"), Coercion = n => Function.Clamp(n, 1, 100_000), Increment = n => n + 10, Decrement = n => n - 10, Value = 100 }, index: -1);
            AddFeature(SolverIterationsTargetProperty           = new PropertyNatural()       { Caption = Text.Format.Caption("SolverIterationsTarget"), Coercion = n => Function.Clamp(n, 1, 100_000), Increment = n => n + 10, Decrement = n => n - 10, Value = 50 }, index: -1);
            // The tolerance steps by a factor of ten and is kept between 1e-10 and 0.1, with a
            // default of 1e-5.
            AddFeature(SolverAbsoluteToleranceProperty          = new PropertyReal()          { Caption = Text.Format.Caption("SolverAbsoluteTolerance"), Format = NumericFormat.Scientific, Precision = 1, Coercion = x => Function.Clamp(x, 1.0E-10, 1.0E-01), Increment = x => x * 10, Decrement = x => x / 10, Value = 1.0E-05 }, index: -1);
            AddFeature(InitialTimeStepProperty                  = new PropertyReal()          { Caption = Text.Format.Caption("InitialTimeStep"), Unit = "s", Precision = 4, Coercion = x => Function.Clamp(x, 1.0E-04, 1.0E+02), Value = 0.05 }, index: -1);
            AddFeature(TimeStepLimitProperty                    = new PropertyReal()          { Caption = Text.Format.Caption("TimeStepLimit"), Unit = "s", Precision = 3, Coercion = x => Function.Clamp(x, 1.0E-03, 1.0E+02), Value = 1 }, index: -1);
            // This is a percentage limited to 100 through 200. Both computations divide it by 100
            // before use.
            AddFeature(TimeStepRatioProperty                    = new PropertyReal()          { Caption = Text.Format.Caption("TimeStepRatio"), Unit = "%", Precision = 1, Coercion = x => Function.Clamp(x, 1.0E+02, 2.0E+02), Decrement = x => x - 1, Increment = x => x + 1, Value = 105 }, index: -1);
            AddFeature(TimeIntervalTableProperty                = new PropertyEntity()        { Caption = Text.Format.Caption("TimeIntervalTable"), Value = Application.Instance.DataProvider.CreateSplineReal() }, index: -1);
            AddFeature(AmbientTemperatureProperty               = new PropertyReal()          { Caption = Text.Format.Caption("AmbientTemperature"), Unit = "°C", Value = 25 }, index: -1);
            AddFeature(BoundaryFilmCoefficientProperty          = new PropertyReal()          { Caption = Text.Format.Caption("BoundaryFilmCoefficient"), Unit = "W/(m²·K)", Value = 5 }, index: -1);
            // Although its unit is shown as "%", the value is clamped to 0 through 1, and the
            // default is 0.9.
            AddFeature(NiyamaEvaluationPointProperty            = new PropertyReal()          { Caption = Text.Format.Caption("NiyamaEvaluationPoint"), Unit = "%", Coercion = x => Function.Clamp(x, 0, 1), Value = 0.9 }, index: -1);
            // The default of Double.MaxValue is passed to the main computation as the snapshot
            // interval; the coercion only rejects negative values.
            AddFeature(SnapshotIntervalProperty                 = new PropertyReal()          { Caption = Text.Format.Caption("SnapshotInterval"), Unit = "s", Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue), Value = Double.MaxValue }, index: -1);
            AddFeature(CalibrateModulusProperty                 = new PropertyLogical() { Caption = Text.Format.Caption("CalibrateModulus"), Boolean = true }, index: -1);
            // This margin is not clamped. It is applied as a percentage of the calibration
            // sphere's bounding diagonal.
            AddFeature(CalibrationBoundsMarginProperty          = new PropertyReal() { Caption = Text.Format.Caption("CalibrationBoundsMargin"), Unit = "%", Value = 10 }, index: -1);
            AddFeature(EditPredefinedTimeIntervalsCommand       = new Command() { Caption = Text.Format.Caption("EditPredefinedTimeIntervals"), Action = EditPredefinedTimeIntervals }, index: -1);
            AddFeature(ShowProtocolCurvesCommand                = new Command() { Caption = Text.Format.Caption("ShowProtocolCurves"), Action = ShowProtocolCurves }, index: -1);

            // The tint is set once here and afterwards only through the state-change handler.
            UpdateTint();
            // The protocol list must exist before any update, because UpdateCoroutine clears its
            // curves and passes it to the main computation.
            CreateProtocolCurves();
            // The handler is attached to the project data property, so state changes made directly
            // on the project data also refresh the tint.
            Project.Data.Analysis.ThermalModulusStateProperty.ValueChanged += HandleStateChanged;
        }
    }
}
