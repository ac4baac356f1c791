namespace Ixbera.Interop.Common.Algorithm
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Interop.Common.Threading;
    using Ixbera.Main;
    using Ixbera.Main.Data;

    /// <summary>
    /// Fast marching method algorithm.
    /// </summary>
    public sealed class FastMarchingMethod : SharedObject
    {
        #region internal

        /// <summary>
        /// Extern.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// All five overloads share this prefix, with suffixes A to E picking the native
            /// overload.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Algorithm_FastMarchingMethod_";

            /// <summary>
            /// Each overload binds to its own suffixed symbol, because the native exports cannot be
            /// overloaded by name.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute_A")]
            public static extern void Execute(
                IntPtr handleDistanceField, RegularRange gridRange, double surfaceThreshold, double profileDepth, Logical highAccuracy);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute_B")]
            public static extern void Execute(
                IntPtr handleDistanceField,
                IntPtr handleIdField,
                RegularRange gridRange,
                UniqueId insideId,
                double profileDepth,
                Logical highAccuracy);

            /// <summary>
            /// The three task-based overloads take a TaskInfo handle first so the native side can
            /// report progress.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute_C")]
            public static extern void Execute(
                IntPtr taskInfo,
                IntPtr handleDistanceField,
                IntPtr handleIdField,
                UniqueId insideId,
                Logical highAccuracy);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute_D")]
            public static extern void Execute(
                IntPtr taskInfo,
                IntPtr handleDistanceField,
                IntPtr handleGeometryField,
                Logical highAccuracy);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute_E")]
            public static extern void Execute(
                IntPtr taskInfo,
                IntPtr handleGlobalProximityField,
                IntPtr handleDomainField,
                IntPtr domainProximityField,
                UniqueId domainId,
                Logical highAccuracy);

            /// <summary>
            /// This hides the base class Upcast; the new keyword is needed because SharedObject
            /// exposes a member of the same name.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static new extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="FastMarchingMethod" /> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        public FastMarchingMethod(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // This class has no instance constructor without a handle and no factory registration;
            // it is used through its static Execute methods.
            this.NativeHandle = nativeHandle;
        }

        #endregion

        #region public

        /// <summary>
        /// Gets the native handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Calculates the distance field
        /// </summary>
        /// <param name="distanceField">The field with 0 on the output surface and a value less than 0 outside or inside</param>
        /// <param name="gridRange">No areas below outer boundary + grid, starts above inner boundary - grid</param>
        /// <param name="profileDepth">Profile depth, depending on the projection the field starts down (negative) or upwards (positive). 0 is block -1 is the gridBottom of sphere</param>
        /// <param name="highAccuracy">If true, computing time is doubled but high accuracy result is returned</param>
        public static void Execute(IDenseScalarField<double> distanceField, RegularRange gridRange, double surfaceThreshold, double profileDepth, bool highAccuracy)
            => Native.Execute(
                distanceField.NativeHandle,
                gridRange,
                surfaceThreshold,
                profileDepth,
                Conversion.ToLogical(highAccuracy));

        /// <summary>
        /// Calculates the distance field
        /// </summary>
        /// <param name="fieldDistance">The field with 0 on the output surface and a value less than 0 outside or inside</param>
        /// <param name="fieldId">The field containing the shape id for each point (corresponds to distance field)</param>
        /// <param name="gridRange">No areas below outer boundary + grid, starts above inner boundary - grid</param>
        /// <param name="insideId">The id value of grid points inside the closed surface (id zero is used for points outside) </param>
        /// <param name="highAccuracy">If true, computing time is doubled but high accuracy result is returned</param>
        public static void Execute(IDenseScalarField<double> fieldDistance, IDenseDataField<UniqueId> fieldId, RegularRange gridRange, UniqueId insideId, double profileDepth, bool highAccuracy)
            => Native.Execute(
                fieldDistance.NativeHandle,
                fieldId.NativeHandle,
                gridRange,
                insideId,
                profileDepth,
                Conversion.ToLogical(highAccuracy));

        /// <summary>
        /// Executes the FMM to compute closed and profiles using the masterProfileDepth that is currently set.
        /// </summary>
        /// <param name="fieldDistance">The field containing the output.</param>
        /// <param name="fieldId">The id field that defines inside and outside defined by insideId.</param>
        /// <param name="insideId">The inside id.</param>
        /// <param name="highAccuracy">if set to <c>true</c> [high accuracy].</param>
        public static ITask Execute(IDenseScalarField<double> fieldDistance, IDenseDataField<UniqueId> fieldId, UniqueId insideId, bool highAccuracy)
        {
            // The TaskInfo is captured by the closure, and its handle is what the native side
            // updates, not the info argument passed into the lambda.
            var taskInfo = new TaskInfo();
            // Nothing is computed until the returned task is run; the field arguments are
            // dereferenced only then, so they must stay alive until it finishes.
            return new ParallelTask(
                "Compute Distance Field",
                taskInfo,
                info =>
                {
                    Native.Execute(
                      taskInfo.NativeHandle,
                      fieldDistance.NativeHandle,
                      fieldId.NativeHandle,
                      insideId,
                      Conversion.ToLogical(highAccuracy));
                });
        }

        /// <summary>
        /// Executes the FMM to compute closed and profiles using the masterProfileDepth that is currently set.
        /// </summary>
        public static ITask Execute(IDenseScalarField<double> fieldDistance, IDenseDataField<UniqueId> fieldGeometry, bool highAccuracy)
        {
            // Same deferred pattern: the native call runs only when the task executes.
            var taskInfo = new TaskInfo();
            return new ParallelTask(
                "Compute Distance Field",
                taskInfo,
                info =>
                {
                    Native.Execute(
                        taskInfo.NativeHandle,
                        fieldDistance.NativeHandle,
                        fieldGeometry.NativeHandle,
                        Conversion.ToLogical(highAccuracy));
                });
        }

        /// <summary>
        /// Computes the distance field from the proximity field, the field describing the domain and the domain proximity field
        /// </summary>
        public static ITask Execute(IDenseScalarField<double> fieldGlobalProximity, IDenseDataField<UniqueId> fieldDomain, IDenseScalarField<double> fieldDomainProximity, UniqueId domainId, bool highAccuracy)
        {
            // Four handles go in after taskInfo, in the order the native export declares them.
            var taskInfo = new TaskInfo();
            return new ParallelTask(
                "Compute Distance Field",
                taskInfo,
                info =>
                {
                    Native.Execute(
                        taskInfo.NativeHandle,
                        fieldGlobalProximity.NativeHandle,
                        fieldDomain.NativeHandle,
                        fieldDomainProximity.NativeHandle,
                        domainId,
                        Conversion.ToLogical(highAccuracy));
                });
        }
        #endregion
    }
}
