using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Represents a sphere.
    /// </summary>
    public sealed class Sphere :
        Primitive
    {
        #region Static methods

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="data">Reference to the data instance.</param>
        /// <param name="workspace">Reference to the workspace instance.</param>
        /// <returns>Reference to the newly created instance.</returns>
        public static Sphere Create(ProjectData data, ProjectWorkspace workspace)
        {
            #region Instantiate model

            // The counter is incremented before use, so the first sphere in a project is named
            // "Sphere 1" and names keep counting even after spheres are removed.
            var model = new Sphere(Application.Instance.ModelingKernel.CreatePrimitiveSphereBuilder());
            model.Name = $"{nameof(Sphere)} {++data.PrimitiveSphereCount}";

            // Initialization runs before the model is added to the project data, so the data never
            // holds a model without its workspace link.
            model.Initialize(new EntityList
            {
                workspace
            });

            #endregion

            #region Populate data

            data.AddModel(model);

            #endregion

            return model;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this type for viewport builders.
        /// </summary>
        /// <param name="builder">Reference to the viewport builder.</param>
        private Sphere(SphereBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        /// <summary>
        /// Initializes a new instance of this type.
        /// </summary>
        /// <param name="id">Reference to the unique identifier.</param>
        /// <param name="builder">Reference to the viewport builder.</param>
        private Sphere(UniqueId id, SphereBuilder builder)
            : base(id, builder)
        {
            #region Initialize model

            #region Contour

            // Coercion clamps negative input to zero; a zero radius is kept and yields an empty
            // mesh rather than an error.
            var radiusProperty = new PropertyReal
            {
                Caption = Format.Caption("Radius"),
                Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue),
                Value = 10.0
            };

            var radius = radiusProperty as IPropertyReal;
            RadiusProperty = radiusProperty;

            // The radius is registered as a feature before the first mesh update so the property
            // exists when the mesh is built.
            AddFeature(radius, -1);

            #endregion

            // Both updates run once here because the change handler is attached only afterwards,
            // so setting the default value does not trigger it.
            UpdateModulus();
            UpdateMesh();

            #endregion

            #region Bind properties

            // Subscribing after the initial value is set keeps construction from marking the model
            // as modified.
            RadiusProperty.ValueChanged += HandleParameterChanged;

            #endregion
        }

        #endregion

        #region Land

        /// <summary>
        /// Gets a reference to the icon.
        /// </summary>
        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitiveSphere");

        #endregion

        #region Model

        /// <summary>
        /// Gets or sets a reference to the builder.
        /// </summary>
        public SphereBuilder Builder
        {
            get => BuilderProperty.Value as SphereBuilder;

            set => BuilderProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        public double Radius
        {
            get => RadiusProperty.Value;

            set => RadiusProperty.Value = value;
        }

        /// <summary>
        /// Gets a reference to the radius property.
        /// </summary>
        public IPropertyReal RadiusProperty { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Volume of a sphere, 4/3 pi r cubed; a radius of 10 gives about 4188.79.
        /// </summary>
        public override double FindSolidVolume() => 4 * Math.PI * Function.Pow(Radius, 3) / 3;

        /// <summary>
        /// Surface area of a sphere, 4 pi r squared; a radius of 10 gives about 1256.64.
        /// </summary>
        public override double FindSurfaceArea() => 4 * Math.PI * Function.Pow(Radius, 2);

        #endregion

        #region Methods

        /// <summary>
        /// Copies the values from the source.
        /// </summary>
        /// <param name="source">The source reference.</param>
        public void CopyFrom(Sphere source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The source reference cannot be null.");
            }

            // Copying is delegated to the source so both directions share one implementation.
            source.CopyTo(this);
        }

        /// <summary>
        /// Copies the values to the target.
        /// </summary>
        /// <param name="target">The target reference.</param>
        public void CopyTo(Sphere target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }

            // Base values are copied first, then the radius, whose setter raises the change
            // handler on the target and rebuilds its mesh.
            base.CopyTo(target);

            target.Radius = Radius;
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // Base builder values are applied before the sphere-specific radius.
            Builder.Radius = Radius;
        }

        protected override void UpdateMesh()
        {
            base.UpdateMesh();

            try
            {
                // The mesh is always built at medium tessellation with a basic wireframe,
                // regardless of any other setting.
                SphereMesh.Create(Data.Mesh, Radius, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception exception)
            {
                // A failure while building the mesh is shown to the user instead of propagating,
                // so a bad parameter never aborts the property change.
                var dialog = new DialogFailure(exception.Message);
                dialog.Open();
            }
        }

        #endregion

        #region Private API

        private void HandleParameterChanged(object sender, EventArgs e)
        {
            // Any parameter change flags the model as modified so the project can be saved.
            Modified = true;

            // Order matters: the modulus is refreshed, then the mesh rebuilt, then its alignment
            // applied to the new mesh.
            UpdateModulus();
            UpdateMesh();
            UpdateMeshAlignment();
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Creates an instance of this type.
        /// </summary>
        /// <param name="context">The construction context.</param>
        /// <param name="entity">Reference to the entity.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Instantiate model

            var builder = Application.Instance.ModelingKernel.CreatePrimitiveSphereBuilder();

            // Returns null for any other entity type so the caller can try other constructors.
            entity = context.EntityType == typeof(Sphere) ? new Sphere(context.EntityId, builder) : null;
        }

        /// <summary>
        /// Deserializes the binary representation of an entity.
        /// </summary>
        /// <param name="context">The deserialization context.</param>
        /// <param name="entity">The entity being deserialized.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Sphere model)
            {
                // Files from builds before 2602 store the base fields one by one; newer files use
                // the shared primitive layout. The read order must match what was written.
                if (context.Manifest.Version.Build < 2602)
                {
                    // Deserialize model

                    context.Deserialize(model.LateralAlignmentProperty);
                    context.Deserialize(model.HorizontalAlignmentProperty);
                    context.Deserialize(model.VerticalAlignmentProperty);
                    context.Deserialize(model.DataProperty);
                    context.Deserialize(model.PositionProperty);
                    context.Deserialize(model.RotationProperty);
                    context.Deserialize(model.ScaleProperty);
                    context.Deserialize(model.FilletProperty);

                    // The radius is always read last, after the base fields, in both layouts.
                    context.Deserialize(model.RadiusProperty);
                }
                else
                {
                    // Newer files delegate base fields to the primitive so that layout lives in
                    // one place.
                    Primitive.Deserialize(context, model);

                    context.Deserialize(model.RadiusProperty);
                }
            }
        }

        /// <summary>
        /// Initializes an entity after it has been deserialized.
        /// </summary>
        /// <param name="context">The initialization context.</param>
        /// <param name="entity">The entity being initialized.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Sphere model)
            {
                // Loading can happen without a workspace, so the list may hold a null entry.
                context.Environment.TryFind(out ProjectWorkspace workspace); // may be null

                // Initialize data

                model.Initialize(new EntityList
                {
                    workspace
                });

                // Build shape

                var converter = Application.Instance.ModelingKernel.CreateModelConverter();

                // The display mesh is rebuilt from the stored shape instead of from the
                // parameters.
                converter.Shape = model.Data.Shape;
                converter.Mesh = model.Data.Mesh;

                ITask task = converter.ShapeToMesh();

                // The conversion is awaited so the mesh is complete before loading continues.
                task.Execute();
                task.Await();
            }
        }

        /// <summary>
        /// Serializes the binary representation of an entity.
        /// </summary>
        /// <param name="context">The serialization context.</param>
        /// <param name="entity">The entity being serialized.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // Writing always uses the newer layout, base fields then radius, matching the build
            // 2602 branch of deserialization.
            if (entity is Sphere model)
            {
                // Serialize model

                Primitive.Serialize(context, model);

                context.Serialize(model.RadiusProperty);
            }
        }

        #endregion
    }
}
