/*
 * Models a cone section with separate end radii, a height and a swept arc between two angles in
 * degrees, and computes its volume and surface area from these. The constructor registers five
 * parameter properties as features, builds the mesh once, and then subscribes
 * HandleParameterChanged so later edits mark the model modified and rebuild modulus, mesh and
 * alignment. The static methods tagged with entity attributes handle construction, loading,
 * post-load tessellation and saving. The other static Create builds a fresh named cone for a
 * project.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Represents a <em>primitive modeling</em> of a cone.
    /// </summary>
    public sealed class Cone : Primitive
    {
        /// <summary>
        /// Gets or sets the builder.
        /// </summary>
        public ConeBuilder Builder
        {
            // The cast uses 'as', so this yields null when the stored builder is not a
            // ConeBuilder.
            get => BuilderProperty.Value as ConeBuilder;
            set => BuilderProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        public Real2 Radius
        {
            // X1 and X2 are the two end radii; the frustum formulas below use both.
            get => RadiusProperty.Value;
            set => RadiusProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Height
        {
            get => HeightProperty.Value;
            set => HeightProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the angle, with a absolute value lower than 360 degrees.
        /// </summary>
        public Real2 Angle
        {
            // X1 is the start and X2 the end of the swept arc, both in degrees, since the arc
            // fraction is divided by 360.
            get => AngleProperty.Value;
            set => AngleProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the closed status.
        /// </summary>
        public bool Closed
        {
            // When true, volume and area use the full revolution and Angle and Inverted are
            // ignored.
            get => ClosedProperty.Boolean;
            set => ClosedProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets the inverted status.
        /// </summary>
        public bool Inverted
        {
            // When set, the swept fraction is replaced by its complement, one minus the fraction.
            get => InvertedProperty.Boolean;
            set => InvertedProperty.Boolean = value;
        }

        /// <summary>
        /// Gets the radius property.
        /// </summary>
        public IPropertyReal2 RadiusProperty { get; }

        /// <summary>
        /// Gets the height property.
        /// </summary>
        public IPropertyReal HeightProperty { get; }

        /// <summary>
        /// Gets the angle property.
        /// </summary>
        public IPropertyReal2 AngleProperty { get; }

        /// <summary>
        /// Gets the closed property.
        /// </summary>
        public IPropertyLogical ClosedProperty { get; }

        /// <summary>
        /// Gets the inverted property.
        /// </summary>
        public IPropertyLogical InvertedProperty { get; }

        /// <inheritdoc/>
        public override double FindSolidVolume()
        {
            // The result is the frustum volume pi*h*(r1²+r1*r2+r2²)/3 times the swept fraction;
            // with defaults r=(10,5), h=30 this is 1750*pi ≈ 5497.8, and at angle (0,270) it is
            // about 4123.3.
            double rangeAngle = 1.0;
            
            if (!Closed)
            {
                // Calculate the angle
                if (Angle.X1 < Angle.X2)
                {
                    // Example: Angle (0,270) gives 270/360 = 0.75.
                    rangeAngle = (Angle.X2 - Angle.X1) / 360.0;
                }
                else
                {
                    // A start at or past the end wraps through 360: (300,60) gives
                    // (360-300+60)/360 ≈ 0.333, and equal angles give a full 1.0.
                    rangeAngle = (360.0 - Angle.X1 + Angle.X2) / 360.0;
                }

                // Calculate the range angle
                if (Inverted)
                {
                    // Example: the inverted (0,270) arc gives 0.25.
                    rangeAngle = 1.0 - rangeAngle;
                }
            }

            // Calculate the volume
            double volume = 1.0 / 3.0 * Math.PI * Height *
                ((Radius.X1 * Radius.X1) + (Radius.X1 * Radius.X2) + (Radius.X2 * Radius.X2));

            // Return
            return rangeAngle * volume;
        }

        /// <inheritdoc/>
        public override double FindSurfaceArea()
        {
            double rangeAngle = 1.0;
            // Starts at zero and collects the flat cut faces first, then the scaled curved surface
            // and end caps.
            double area = 0.0;

            // Cut faces exist only for an open sweep; a closed cone adds nothing here.
            if (!Closed)
            {
                // Calculate the angle
                if (Angle.X1 < Angle.X2)
                {
                    rangeAngle = (Angle.X2 - Angle.X1) / 360.0;
                }
                else
                {
                    rangeAngle = (360.0 - Angle.X1 + Angle.X2) / 360.0;
                }

                // Calculate the range angle
                if (Inverted)
                {
                    rangeAngle = 1.0 - rangeAngle;
                }

                // Calculate the surface top and bottom
                double radiusDelta = Function.Abs(Radius.X1 - Radius.X2);
                // ComponentMax minus the difference leaves the smaller radius, so delta plus twice
                // the minimum equals r1 + r2.
                double minRadius = Radius.ComponentMax - radiusDelta;
                // Adds two planar trapezoids of height h with parallel sides r1 and r2, each
                // h*(r1+r2)/2; for r=(10,5), h=30 this is 450, not scaled by the arc.
                area += Height * (radiusDelta + 2.0 * minRadius);
            }

            // Calculate the area
            double sideArea = Math.PI * (Radius.X1 + Radius.X2) *
                              Function.Sqrt(Function.Pow(Radius.X1 - Radius.X2, 2.0) + Function.Pow(Height, 2.0)) +
                              Math.PI *
                              (Function.Pow(Radius.X1, 2.0) + Function.Pow(Radius.X2, 2.0));

            // The lateral area pi*(r1+r2)*slant plus both caps pi*(r1²+r2²), scaled by the
            // fraction. Defaults: slant sqrt(925) ≈ 30.41, giving 1433.2 + 392.7 ≈ 1825.9, times
            // 0.75 ≈ 1369.4, plus 450 ≈ 1819.4.
            area += rangeAngle * sideArea;

            // Return
            return area;
        }

        /// <summary>
        /// Delegates to source.CopyTo(this), so all copying rules live in CopyTo.
        /// </summary>
        public void CopyFrom(Cone source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The source reference cannot be null.");
            }

            // Copy from
            source.CopyTo(this);
        }

        /// <summary>
        /// The base state is copied first, then the five cone parameters are assigned through the
        /// target's public setters, which write its property objects.
        /// </summary>
        public void CopyTo(Cone target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }

            // Copy to
            base.CopyTo(target);
            target.Radius = Radius;
            target.Height = Height;
            target.Angle = Angle;
            target.Closed = Closed;
            target.Inverted = Inverted;
        }

        /// <inheritdoc/>
        protected override void UpdateBuilder()
        {
            // The base runs first, then the current parameters are pushed into Builder; this
            // relies on Builder holding a ConeBuilder.
            base.UpdateBuilder();
            Builder.Radius = Radius;
            Builder.Height = Height;
            Builder.Angle = Angle;
            Builder.Closed = Closed;
            Builder.Inverted = Inverted;
        }

        /// <inheritdoc/>
        protected override void UpdateMesh()
        {
            // The base update runs first, then ConeMesh.Create writes into Data.Mesh at medium
            // tessellation and basic wireframe detail.
            base.UpdateMesh();
            try
            {
                ConeMesh.Create(Data.Mesh, Radius, Angle, Height, Closed, Inverted, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception ex)
            {
                // Show the failure message
                var dialog = new DialogFailure(ex.Message);
                // Failures are shown in a dialog and not rethrown, so callers such as
                // HandleParameterChanged go on to the alignment update.
                dialog.Open();
            }
        }

        private void HandleParameterChanged(object sender, EventArgs e)
        {
            // The order is modified flag, modulus, mesh rebuild, then alignment, which therefore
            // runs after the new mesh is built.
            Modified = true;
            UpdateModulus();
            UpdateMesh();
            UpdateMeshAlignment();
        }

        #region Factory

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="context">The entity construction context.</param>
        /// <param name="entity">The constructed entity.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A builder is requested from the kernel even when the type check below fails.
            var kernel = Application.Instance.ModelingKernel;
            ConeBuilder builder = kernel.CreatePrimitiveConeBuilder();

            // Create object
            entity = context.EntityType == typeof(Cone) ? new Cone(context.EntityId, builder) : null;
        }

        /// <summary>
        /// Deserializes from persistence.
        /// </summary>
        /// <param name="context">The entity deserialization context.</param>
        /// <param name="entity">The entity.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Cone model)
            {
                // Builds 2602 and later read the shared primitive state through
                // Primitive.Deserialize, then the five cone properties in the order Serialize
                // writes them. Older builds read eight shared properties one by one before the
                // same five.
                if (context.Manifest.Version.Build >= 2602u)
                {
                    Primitive.Deserialize(context, model);

                    // Deserialize
                    context.Deserialize(model.RadiusProperty);
                    context.Deserialize(model.HeightProperty);
                    context.Deserialize(model.AngleProperty);
                    context.Deserialize(model.ClosedProperty);
                    context.Deserialize(model.InvertedProperty);
                }
                else
                {
                    // Deserialize
                    context.Deserialize(model.LateralAlignmentProperty);
                    context.Deserialize(model.HorizontalAlignmentProperty);
                    context.Deserialize(model.VerticalAlignmentProperty);
                    context.Deserialize(model.DataProperty);
                    context.Deserialize(model.PositionProperty);
                    context.Deserialize(model.RotationProperty);
                    context.Deserialize(model.ScaleProperty);
                    context.Deserialize(model.FilletProperty);
                    // The cone parameters come after the eight shared properties, in the same
                    // order as the newer branch.
                    context.Deserialize(model.RadiusProperty);
                    context.Deserialize(model.HeightProperty);
                    context.Deserialize(model.AngleProperty);
                    context.Deserialize(model.ClosedProperty);
                    context.Deserialize(model.InvertedProperty);
                }
            }
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="context">The entity initialization context.</param>
        /// <param name="entity">The initialized entity.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Cone model)
            {
                context.Environment.TryFind(out ProjectWorkspace workspace);

                // Initialize
                model.Initialize(new EntityList { workspace });

                // Tesselate
                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                // The converter tessellates the loaded shape into the model's own mesh.
                converter.Shape = model.Data.Shape;
                converter.Mesh = model.Data.Mesh;

                ITask converterTask = converter.ShapeToMesh();
                converterTask.Execute();

                // Execute is followed by Await, so on return the mesh conversion task has
                // finished.
                converterTask.Await();
            }
        }

        /// <summary>
        /// Serializes to the persistence.
        /// </summary>
        /// <param name="context">The entity serialization context. On success new data records should be added to the manifest.</param>
        /// <param name="entity">The entity.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Cone model)
            {
                // Shared primitive state goes first, then the cone properties in the order the
                // newer Deserialize branch reads them.
                Primitive.Serialize(context, model);

                // Serialize
                context.Serialize(model.RadiusProperty);
                context.Serialize(model.HeightProperty);
                context.Serialize(model.AngleProperty);
                context.Serialize(model.ClosedProperty);
                context.Serialize(model.InvertedProperty);
            }
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="data">The project data.</param>
        /// <param name="workspace">The project workspace.</param>
        public static Cone Create(ProjectData data, ProjectWorkspace workspace)
        {
            var kernel = Application.Instance.ModelingKernel;
            ConeBuilder builder = kernel.CreatePrimitiveConeBuilder();

            var model = new Cone(builder);
            // The pre-increment stores the new count and uses it: a counter at 0 yields "Cone 1".
            model.Name = $"Cone {++data.PrimitiveConeCount}";

            // Initialize
            model.Initialize(new EntityList { workspace });

            // Add
            data.AddModel(model);
            // The model is already initialized and added to the project data when returned.
            return model;
        }

        #endregion Factory

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="builder">The cone builder.</param>
        private Cone(ConeBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="id">The entity identifier.</param>
        /// <param name="builder">The cone builder.</param>
        private Cone(UniqueId id, ConeBuilder builder)
            : base(id, builder)
        {
            // Defaults are end radii 10 and 5, height 30, an arc from 0 to 270, open and not
            // inverted; each property is registered with AddFeature.
            var radiusProperty = new PropertyReal2
            {
                Caption = Format.Caption("Radius"),
                Coercion = x => Function.Clamp(x, 0.0, double.MaxValue),
                Value = new Real2(10.0, 5.0)
            };
            RadiusProperty = radiusProperty;

            AddFeature(radiusProperty);

            var heightProperty = new PropertyReal
            {
                Caption = Format.Caption("Height"),
                Coercion = x => Function.Clamp(x, 0.0, double.MaxValue),
                Value = 30.0
            };
            HeightProperty = heightProperty;

            AddFeature(heightProperty);

            // Increment and Decrement step the angle by one, and coercion passes it through
            // Function.Repeat with bounds 0 and 360.
            var angleProperty = new PropertyReal2
            {
                Caption = Format.Caption("Angle"),
                Increment = x => x+1,
                Decrement = x => x-1,
                Coercion = x => Function.Repeat(x, 0.0, 360.0),
                Value = new Real2(0.0,270.0)
            };
            AngleProperty = angleProperty;

            AddFeature(angleProperty);

            var closedProperty = new PropertyLogical
            {
                Caption = Format.Caption("Closed"),
                Boolean = false,
            };
            ClosedProperty = closedProperty;

            AddFeature(closedProperty);

            var invertedProperty = new PropertyLogical
            {
                Caption = Format.Caption("Inverted"),
                Boolean = false,
            };
            InvertedProperty = invertedProperty;

            AddFeature(invertedProperty);

            // Runs after every property exists, because UpdateMesh reads all five parameters.
            UpdateModulus();
            UpdateMesh();

            // Handlers are attached only after the first mesh build, so the defaults set above do
            // not mark the model modified.
            RadiusProperty.ValueChanged += HandleParameterChanged;
            AngleProperty.ValueChanged += HandleParameterChanged;
            HeightProperty.ValueChanged += HandleParameterChanged;
            ClosedProperty.ValueChanged += HandleParameterChanged;
            InvertedProperty.ValueChanged += HandleParameterChanged;
        }

        /// <summary>
        /// Static, so one icon instance is shared by all cones.
        /// </summary>
        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitiveCone");
    }
}
