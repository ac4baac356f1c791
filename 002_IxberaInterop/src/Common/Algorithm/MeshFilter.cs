using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Algorithm
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Text;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Interop.Common.Threading;
    using Ixbera.Main;
    using Ixbera.Main.Binding;
    using Ixbera.Main.Data;
    using Command = Ixbera.Base.Binding.Command;

    /// <summary>
    /// Computes wireframe- and surface meshes (zero-planes) from a source mesh (e.g. signed distance field)
    /// </summary>
    public sealed class MeshFilter : Entity, IMeshFilter
    {
        #region internal

        /// <summary>
        /// Extern.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// NativeType is declared on the outer class, and nested classes can use its private
            /// constants.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = NativeType + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [DllImport("Ixbera.Common.dll", EntryPoint = NativeType + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [DllImport("Ixbera.Common.dll", EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);

            [DllImport("Ixbera.Common.dll", EntryPoint = NativeType + "Apply")]
            public static extern void Apply(IntPtr handleSelf, IntPtr handleTaskInfo);
        }

        /// <summary>
        /// The backing store for the Precision property.
        /// </summary>
        public IPropertyReal PrecisionProperty;

        /// <summary>
        /// The backing store for the Surface Feature Angle property.
        /// </summary>
        public IPropertyReal SurfaceFeatureAngleProperty;

        /// <summary>
        /// The backing store for the Wireframe Feature Angle property.
        /// </summary>
        public IPropertyReal WireframeFeatureAngleProperty;

        /// <summary>
        /// The backing store for the Surface Extraction property.
        /// </summary>
        public IPropertyLogical SurfaceExtractionProperty;

        /// <summary>
        /// The backing store for the Wireframe Extraction property.
        /// </summary>
        public IPropertyLogical WireframeExtractionProperty;

        /// <summary>
        /// The backing store for the SourceMesh property.
        /// </summary>
        public IPropertyEntity SourceMeshProperty;

        /// <summary>
        /// The backing store for the TargetMesh property.
        /// </summary>
        public IPropertyEntity TargetMeshProperty;

        /// <summary>
        /// The prefix of the native entry points.
        /// </summary>
        private const string NativeType = "Ixbera_Common_Algorithm_MeshFilter_";

        #endregion

        #region public

        /// <summary>
        /// Gets the native handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Gets or sets the Precision property which describes how exact the meshing results are.
        /// </summary>
        public Double Precision
        {
            // Every property here reads and writes the native feature directly, with no local
            // copy.
            get { return this.PrecisionProperty.Value; }
            set { this.PrecisionProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Surface Feature Angle property which describes the angle at which the new triangle is regarded "new".
        /// </summary>
        public Double SurfaceFeatureAngle
        {
            get { return this.SurfaceFeatureAngleProperty.Value; }
            set { this.SurfaceFeatureAngleProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Wireframe Feature Angle property which describes the angle at which the new triangle is regarded "new".
        /// </summary>
        public Double WireframeFeatureAngle
        {
            get { return this.WireframeFeatureAngleProperty.Value; }
            set { this.WireframeFeatureAngleProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets a logical property which describes if a surface should be computed.
        /// </summary>
        public Boolean SurfaceExtraction
        {
            get { return this.SurfaceExtractionProperty.Boolean; }
            set { this.SurfaceExtractionProperty.Boolean = value; }
        }

        /// <summary>
        /// Gets or sets a logical property which describes if a wireframe should be computed.
        /// </summary>
        public Boolean WireframeExtraction
        {
            get { return this.WireframeExtractionProperty.Boolean; }
            set { this.WireframeExtractionProperty.Boolean = value; }
        }

        /// <summary>
        /// Gets or sets the source mesh.
        /// </summary>
        public IRenderMesh SourceMesh
        {
            // Returns null when the stored entity is not a render mesh.
            get { return this.SourceMeshProperty.Value as IRenderMesh; }
            set { this.SourceMeshProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the target mesh.
        /// </summary>
        public IRenderMesh TargetMesh
        {
            get { return this.TargetMeshProperty.Value as IRenderMesh; }
            set { this.TargetMeshProperty.Value = value; }
        }

        /// <summary>
        /// Gets the Apply command.
        /// </summary>
        public ICommand ApplyCommand { get; }

        #endregion
        #region implementation

        /// <summary>
        /// Applies modifications from this instance to the entity it was created for.
        /// </summary>
        public ITask Apply()
        {
            // The native Apply reports progress through this TaskInfo handle, not through the
            // lambda's info argument.
            var taskInfo = new TaskInfo();
            return new ParallelTask(
                "Apply",
                taskInfo,
                info =>
                {
                    // Runs only when the task executes, and needs both handles to stay valid until
                    // then.
                    Native.Apply(this.NativeHandle, taskInfo.NativeHandle);
                });
        }

        /// <summary>
        /// Runs the apply task and shows it in a dialog.
        /// </summary>
        public void Apply_WORKAROUND()
        {
            // The task runs to completion first, and the dialog opens only afterwards.
            var task = this.Apply();
            task.Execute();
            // Opened after execution, so the dialog shows a task that has already finished.
            new DialogTask(task).Open();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeshFilter" /> class.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
            => entity = context.EntityType == typeof(MeshFilter) ? new MeshFilter(context.EntityId) : null;

        /// <summary>
        /// Deserializes an entity's properties.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // The read order here must match the write order in Serialize, property by property.
            if (entity is MeshFilter derived)
            {
                // Adding or reordering a property means changing Serialize and Deserialize
                // together, or existing data will load into the wrong fields.
                context.Deserialize(derived.PrecisionProperty);
                context.Deserialize(derived.SurfaceFeatureAngleProperty);
                context.Deserialize(derived.WireframeFeatureAngleProperty);
                context.Deserialize(derived.SurfaceExtractionProperty);
                context.Deserialize(derived.WireframeExtractionProperty);
                context.Deserialize(derived.SourceMeshProperty);
                context.Deserialize(derived.TargetMeshProperty);
            }
        }

        /// <summary>
        /// Runs entity initialization.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }

        /// <summary>
        /// Serializes an entity's properties.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // The write order here must match the read order in Deserialize.
            if (entity is MeshFilter derived)
            {
                context.Serialize(derived.PrecisionProperty);
                context.Serialize(derived.SurfaceFeatureAngleProperty);
                context.Serialize(derived.WireframeFeatureAngleProperty);
                context.Serialize(derived.SurfaceExtractionProperty);
                context.Serialize(derived.WireframeExtractionProperty);
                context.Serialize(derived.SourceMeshProperty);
                context.Serialize(derived.TargetMeshProperty);
            }
        }

        /// <summary>
        /// Creates the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        private static SharedObject Create(IntPtr nativeHandle)
            => new MeshFilter(nativeHandle);

        /// <summary>
        /// Default copy constructor.
        /// </summary>
        public MeshFilter()
          : this(Native.Instantiate_A()) { }

        /// <summary>
        /// Copy constructor with unique Id.
        /// </summary>
        /// <param name="id">The unique object id of the new object</param>
        public MeshFilter(UniqueId id)
          : this(Native.Instantiate_B(id)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeshFilter" /> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        public MeshFilter(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // Properties are bound in the lines below; the command is added after them.
            this.NativeHandle = nativeHandle;

            // Query properties.
            this.PrecisionProperty = this.FindFeature<PropertyReal>("Precision");
            // These strings name native features, so they must stay in step with the native type.
            this.SurfaceFeatureAngleProperty = this.FindFeature<PropertyReal>("SurfaceFeatureAngle");
            this.WireframeFeatureAngleProperty = this.FindFeature<PropertyReal>("WireframeFeatureAngle");
            this.SurfaceExtractionProperty = this.FindFeature<PropertyLogical>("SurfaceExtraction");
            this.WireframeExtractionProperty = this.FindFeature<PropertyLogical>("WireframeExtraction");
            this.SourceMeshProperty = this.FindFeature<PropertyEntity>("SourceMesh");
            this.TargetMeshProperty = this.FindFeature<PropertyEntity>("TargetMesh");

            // Add custom commands.
            var commandApply = new Command();
            // The Apply command is built here rather than looked up, unlike the properties above.
            commandApply.Caption = Format.Caption("Apply");
            commandApply.Glyph = GlyphType.ItemApply;
            // The button runs Apply_WORKAROUND, which executes synchronously and then shows a
            // dialog.
            commandApply.Action = this.Apply_WORKAROUND;

            this.ApplyCommand = commandApply;
            // The command must be added to Features so that it is exposed alongside the native
            // features.
            this.Features.Add(this.ApplyCommand);
        }

        /// <summary>
        /// Static Constructor.
        /// </summary>
        static MeshFilter()
            => SharedTypeRegistry.RegisterFactory("MeshFilter", Create);

        #endregion
    }
}
