/*
 * Wraps a native convex hull object from Ixbera.Common.dll as a managed entity whose settings and
 * results live on the native side. Each constructor ends in the IntPtr one, which gives the upcast
 * handle to the Entity base, keeps the original handle, and looks up each named feature once. The
 * public properties read and write through those feature objects. Execute calls the native entry
 * point directly rather than going through ExecuteCommand. The static constructor registers Create
 * under the name "ConvexHull" in SharedTypeRegistry.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Algorithm
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Main.Data;
    using Command = Ixbera.Interop.Common.Binding.Command;

    /// <inheritdoc/>
    /// <summary>
    /// Convex hull algorithm
    /// </summary>
    public sealed class ConvexHull : Entity, IConvexHull
    {
        #region internal

        /// <summary>
        /// Extern.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Each exported symbol name is this prefix plus a suffix; for example, the prefix plus
            /// "Execute" gives the entry point bound below.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Algorithm_ConvexHull_";

            /// <summary>
            /// Creates a native object without arguments; the returned handle goes straight to the
            /// IntPtr constructor.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            /// <summary>
            /// Like Instantiate_A, but passes the given UniqueId to the native side.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            /// <summary>
            /// Turns the type-specific handle into the handle the Entity base constructor expects;
            /// the base keeps this one, while NativeHandle keeps the original.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);

            /// <summary>
            /// Runs the algorithm synchronously on the object given by handleSelf.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute")]
            public static extern void Execute(IntPtr handleSelf);
        }

        /// <summary>
        /// Creates the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        private static SharedObject Create(IntPtr nativeHandle)
            => new ConvexHull(nativeHandle);

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ConvexHull()
            => SharedTypeRegistry.RegisterFactory("ConvexHull", Create);

        #endregion

        #region construction

        /// <summary>
        /// Default copy constructor.
        /// </summary>
        public ConvexHull()
          : this(Native.Instantiate_A()) { }

        /// <summary>
        /// Copy constructor with unique Id.
        /// </summary>
        /// <param name="id">The unique object id of the new object</param>
        public ConvexHull(UniqueId id)
          : this(Native.Instantiate_B(id)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvexHull" /> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        public ConvexHull(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // The original handle is stored because Execute must pass this type-specific handle,
            // not the upcast one, to native code.
            this.NativeHandle = nativeHandle;

            // Feature names are string keys that must match those the native object exposes; the
            // mesh properties below read and write through these two.
            this.SourceProperty = this.FindFeature<PropertyEntity>("SourceMesh");
            this.TargetProperty = this.FindFeature<PropertyEntity>("TargetMesh");

            // AutoTolerance and Tolerance are separate features; this wrapper never links one to
            // the other.
            this.AutoToleranceProperty = this.FindFeature<PropertyLogical>("AutoTolerance");
            this.ToleranceProperty = this.FindFeature<PropertyReal>("Tolerance");

            // Exposed only through a getter, so callers can read the volume but not set it.
            this.SolidVolumeProperty = this.FindFeature<PropertyReal>("SolidVolume");

            this.LastErrorProperty = this.FindFeature<PropertyString>("LastError");

            // Kept as a feature for callers that need a command object, though Execute() below
            // bypasses it.
            this.ExecuteCommand = this.FindFeature<Command>("Execute");
        }

        #endregion

        #region public

        /// <inheritdoc/>
        /// <summary>
        /// Gets the native handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <inheritdoc/>
        public IRenderMesh SourceMesh
        {
            // The "as" cast yields null when the stored entity is not an IRenderMesh or when
            // nothing is stored.
            get { return this.SourceProperty.Value as IRenderMesh; }
            set { this.SourceProperty.Value = value; }
        }

        /// <inheritdoc/>
        public IRenderMesh TargetMesh
        {
            get { return this.TargetProperty.Value as IRenderMesh; }
            set { this.TargetProperty.Value = value; }
        }

        /// <inheritdoc/>
        public Boolean AutoTolerance
        {
            // Goes through the Boolean accessor of the logical property rather than a raw value.
            get { return this.AutoToleranceProperty.Boolean; }
            set { this.AutoToleranceProperty.Boolean = value; }
        }

        /// <inheritdoc/>
        public Double Tolerance
        {
            get { return this.ToleranceProperty.Value; }
            set { this.ToleranceProperty.Value = value; }
        }

        /// <inheritdoc/>
        public Double SolidVolume
        {
            get { return this.SolidVolumeProperty.Value; }
        }

        /// <inheritdoc/>
        public String LastError
        {
            // Read-only; whatever text the native side last stored here is returned unchanged.
            get { return this.LastErrorProperty.Value; }
        }

        /// <inheritdoc/>
        public IPropertyEntity SourceProperty { get; }

        /// <inheritdoc/>
        public IPropertyEntity TargetProperty { get; }

        /// <inheritdoc/>
        public IPropertyLogical AutoToleranceProperty { get; }

        /// <inheritdoc/>
        public IPropertyReal ToleranceProperty { get; }

        /// <inheritdoc/>
        public IPropertyReal SolidVolumeProperty { get; }

        /// <inheritdoc/>
        public IPropertyString LastErrorProperty { get; }

        /// <inheritdoc/>
        public ICommand ExecuteCommand { get; }

        /// <inheritdoc/>
        public void Execute()
            => Native.Execute(this.NativeHandle);

        #endregion
    }
}
