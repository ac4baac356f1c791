/*
 * Creates a native thermal modulus computation and runs it through the Execute inherited from
 * ModulusComputationBase. Its inputs are seven fields, four entity lists, a time-interval spline,
 * two default materials, and solver, time-stepping and process settings. The constructor flattens
 * every argument into a raw handle, UInt64, Double or Logical, in the exact order of the native
 * Instantiate signature. The resulting handle goes through this class's Upcast and then the base's
 * before it reaches SharedObject.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;

using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class ModulusComputationThermal : ModulusComputationBase
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			public const string TypePrefix = NativeNamespace.AnalysisAlgorithm + "_ModulusComputationThermal_";

			/// <summary>
			/// P/Invoke binds these thirty-two parameters by position, so the constructor call and
			/// this declaration must list them in the same order. Many neighbouring parameters
			/// share a type, so a swapped pair still compiles but sends values to the wrong native
			/// slot.
			/// </summary>
			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Instantiate))] public static extern IntPtr Instantiate(IntPtr handleDisplacementField, IntPtr handleInterfaceField, IntPtr handleDomainMap, IntPtr handleModulusField, IntPtr handleNiyamaField, IntPtr handleTemperatureField, IntPtr handleScalarBuffer, IntPtr handleDomainList, IntPtr handleInterfaceList, IntPtr handleLogCurveList, IntPtr handleTimeStepList, IntPtr handleTimeIntervalTable, IntPtr handleDefaultCastingMaterial, IntPtr handleDefaultMoldingMaterial, UInt64 temporalDiscretization, UInt64 phaseTransition, UInt64 terminationCriterion, UInt64 solverIterationsLimit, UInt64 solverIterationsTarget, Double solverAbsoluteTolerance, Double initialTimeStep, Double timeStepLimit, Double timeStepRatio, Double terminationTime, Double processFactor, Double modulusPower, Double ambientTemperature, Double boundaryFilmCoefficient, Double niyamaEvaluationPoint, Double snapshotInterval, Logical useGraphicsDevice, Logical importInitialTemperatures);

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================
		
		public new IntPtr NativeHandle { get; }

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Constructor ================================================================

		public ModulusComputationThermal(IDenseVectorField<Real3> displacementField, IDenseVectorField<Real3> interfaceField,
			IDenseDataField<UniqueId> domainMap, IDenseScalarField<double> modulusField, IDenseScalarField<double> niyamaField,
			IDenseScalarField<double> temperatureField, IDenseScalarField<double> scalarBuffer, EntityList domainList,
			EntityList interfaceList, EntityList logCurveList, EntityList timeStepList, ISplineReal timeIntervalTable,
			ICastingMaterial defaultCastingMaterial, IMoldingMaterial defaultMoldingMaterial, TemporalDiscretizationType temporalDiscretization,
			PhaseTransitionType phaseTransition, TerminationCriterionCode terminationCriterion, ulong solverIterationsLimit,
			ulong solverIterationsTarget, double solverAbsoluteTolerance, double initialTimeStep, double timeStepLimit, double timeStepRatio,
			double terminationTime, double processFactor, double modulusPower, double ambientTemperature, double boundaryFilmCoefficient,
			double niyamaEvaluationPoint, double snapshotInterval, bool useGraphicsDevice, bool importInitialTemperatures) : this(Native.Instantiate(
			displacementField.NativeHandle, interfaceField.NativeHandle, domainMap.NativeHandle, modulusField.NativeHandle,
			niyamaField.NativeHandle, temperatureField.NativeHandle, scalarBuffer.NativeHandle, domainList.NativeHandle, interfaceList.NativeHandle, 
			logCurveList.NativeHandle, timeStepList.NativeHandle, timeIntervalTable.NativeHandle, 
			defaultCastingMaterial != null ? defaultCastingMaterial.NativeHandle : IntPtr.Zero, 
			defaultMoldingMaterial != null ? defaultMoldingMaterial.NativeHandle : IntPtr.Zero,
			(UInt64) temporalDiscretization, (UInt64) phaseTransition, (UInt64) terminationCriterion, 
			solverIterationsLimit, solverIterationsTarget, solverAbsoluteTolerance, initialTimeStep, 
			timeStepLimit, timeStepRatio, terminationTime, processFactor, modulusPower, ambientTemperature, 
			boundaryFilmCoefficient, niyamaEvaluationPoint, snapshotInterval, useGraphicsDevice.ToLogical(), importInitialTemperatures.ToLogical()))
		{
		}

		// Internal ===================================================================

		public ModulusComputationThermal(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// Only the two default materials may be null; each becomes IntPtr.Zero. Every other
			// reference argument is read for its handle and throws NullReferenceException if null.
			// The three enums are cast to UInt64, so the native side receives their underlying
			// numbers, and renumbering an enum member changes the value sent. The two bools go
			// through ToLogical. This property keeps the original handle, while the inherited one
			// holds the upcast handle used by Execute.
			this.NativeHandle = nativeHandle;
		}
	}
}
