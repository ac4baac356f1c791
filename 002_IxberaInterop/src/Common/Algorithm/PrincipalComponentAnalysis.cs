/*
 * Wraps a native principal component analysis object from Ixbera.Common.dll as a managed entity.
 * Construction upcasts the native handle for the Entity base and then looks up features by name:
 * the input mesh, the centroid, eigenvalue and eigenvector results, a computation mode, the last
 * error and the Execute command. The mode feature is given the PCAComputationMode type before use.
 * Execute runs through that command. The results are exposed through getters only. The static
 * constructor registers Create as the factory for "PrincipalComponentAnalysis".
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Algorithm
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Math;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Main.Data;
    using Command = Ixbera.Interop.Common.Binding.Command;

    /// <inheritdoc/>
    /// <summary>
    /// Principal component analysis algorithm.
    /// </summary>
    public sealed class PrincipalComponentAnalysis : Entity, IPrincipalComponentAnalysis
    {
        #region internal

        /// <summary>
        /// Extern.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Entry point names are this prefix joined with a suffix such as "Upcast".
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Algorithm_PrincipalComponentAnalysis_";

            /// <summary>
            /// Returns a new native object's handle, which is passed to the IntPtr constructor.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            /// <summary>
            /// Same as Instantiate_A, but with the caller's UniqueId passed to native code.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            /// <summary>
            /// Produces the base entity handle; the original handle is still kept in NativeHandle.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// Creates the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        private static SharedObject Create(IntPtr nativeHandle)
            => new PrincipalComponentAnalysis(nativeHandle);

        /// <summary>
        /// Static constructor.
        /// </summary>
        static PrincipalComponentAnalysis()
            => SharedTypeRegistry.RegisterFactory("PrincipalComponentAnalysis", Create);

        #endregion

        #region construction

        /// <summary>
        /// Default copy constructor.
        /// </summary>
        public PrincipalComponentAnalysis()
          : this(Native.Instantiate_A()) { }

        /// <summary>
        /// Copy constructor with unique Id.
        /// </summary>
        /// <param name="id">The unique object id of the new object</param>
        public PrincipalComponentAnalysis(UniqueId id)
          : this(Native.Instantiate_B(id)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrincipalComponentAnalysis" /> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        public PrincipalComponentAnalysis(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // Kept so callers holding this wrapper can reach the type-specific native object.
            this.NativeHandle = nativeHandle;

            // The string keys here must match the feature names on the native object.
            this.MeshProperty = this.FindFeature<PropertyEntity>("Mesh");

            // The centroid and eigenvalues are three-component reals, and the eigenvectors are a
            // 3x3 real matrix.
            this.CentroidProperty = this.FindFeature<PropertyReal3>("Centroid");
            this.EigenvaluesProperty = this.FindFeature<PropertyReal3>("Eigenvalues");
            this.EigenvectorsProperty = this.FindFeature<PropertyReal3x3>("Eigenvectors");

            this.ComputationModeProperty = this.FindFeature<PropertyEnumeration>("ComputationMode");
            // Setting Type ties the enumeration feature to PCAComputationMode before
            // ComputationMode is read or written.
            this.ComputationModeProperty.Type = typeof(PCAComputationMode);

            this.LastErrorProperty = this.FindFeature<PropertyString>("LastError");

            // Execute() below forwards to this command, unlike ConvexHull, which calls native code
            // directly.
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
        public IRenderMesh Mesh
        {
            // Returns null if the stored entity is not an IRenderMesh.
            get { return this.MeshProperty.Value as IRenderMesh; }
            set { this.MeshProperty.Value = value; }
        }

        /// <inheritdoc/>
        public Real3 Centroid
        {
            get { return this.CentroidProperty.Value; }
        }

        /// <inheritdoc/>
        public Real3 Eigenvalues
        {
            get { return this.EigenvaluesProperty.Value; }
        }

        /// <inheritdoc/>
        public Real3x3 Eigenvectors
        {
            get { return this.EigenvectorsProperty.Value; }
        }

        /// <inheritdoc/>
        public PCAComputationMode ComputationMode
        {
            // The feature stores a ulong, and the cast maps it to the enum member of the same
            // number; a number with no named member still casts without error.
            get { return (PCAComputationMode)this.ComputationModeProperty.Value; }
            // Writes the enum's underlying number as a ulong.
            set { this.ComputationModeProperty.Value = (ulong)value; }
        }

        /// <inheritdoc/>
        public String LastError
        {
            // Read-only text stored by the native side.
            get { return this.LastErrorProperty.Value; }
        }

        /// <inheritdoc/>
        public ICommand ExecuteCommand { get; }

        /// <inheritdoc/>
        public void Execute()
            => this.ExecuteCommand.Execute();

        #endregion
        #region internal

        /// <summary>
        /// Public fields, each assigned once in the constructor, holding the feature objects that
        /// the properties above wrap.
        /// </summary>
        public IPropertyEntity MeshProperty;

        public IPropertyReal3 CentroidProperty;

        public IPropertyReal3 EigenvaluesProperty;

        public IPropertyReal3x3 EigenvectorsProperty;

        /// <summary>
        /// Holds the mode as a ulong; its Type is set in the constructor.
        /// </summary>
        public IPropertyEnumeration ComputationModeProperty;

        public IPropertyString LastErrorProperty;

        #endregion
    }
}
