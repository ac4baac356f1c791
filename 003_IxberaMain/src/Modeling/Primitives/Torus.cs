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
using Math = Ixbera.Base.Math.Function;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Represents a torus.
    /// </summary>
    public sealed class Torus :
        Primitive
    {
        #region Static methods

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="data">Reference to the data instance.</param>
        /// <param name="workspace">Reference to the workspace instance.</param>
        /// <returns>Reference to the newly created instance.</returns>
        public static Torus Create(ProjectData data, ProjectWorkspace workspace)
        {
            #region Instantiate model

            // The counter is incremented before use, so the first torus is named "Torus 1".
            var model = new Torus(Application.Instance.ModelingKernel.CreatePrimitiveTorusBuilder());
            model.Name = $"{nameof(Torus)} {++data.PrimitiveTorusCount}";

            // Initialization precedes adding the model to the data, so the data never holds an
            // uninitialized torus.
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
        private Torus(TorusBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        /// <summary>
        /// Initializes a new instance of this type.
        /// </summary>
        /// <param name="id">Reference to the unique identifier.</param>
        /// <param name="builder">Reference to the viewport builder.</param>
        private Torus(UniqueId id, TorusBuilder builder)
            : base(id, builder)
        {
            #region Initialize model

            #region Contour

            // Radius is the distance from the centre to the tube centre; negative input is clamped
            // to zero.
            var radiusProperty = new PropertyReal
            {
                Caption = Format.Caption("Radius"),
                Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue),
                Value = 15.0
            };

            var radius = radiusProperty as IPropertyReal;
            RadiusProperty = radiusProperty;

            AddFeature(radius, -1);

            // Thickness is the tube radius; it is clamped to be non-negative like the radius.
            var thicknessProperty = new PropertyReal
            {
                Caption = Format.Caption("Thickness"),
                Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue),
                Value = 5.0
            };

            // The local variable is reused for the thickness before registering it as a feature.
            radius = thicknessProperty;
            ThicknessProperty = thicknessProperty;

            AddFeature(radius, -1);

            // Both angles wrap into 0 to 360 degrees; the default arc runs from 0 to 270.
            var angleProperty = new PropertyReal2
            {
                Caption = Format.Caption("Angle"),
                Increment = x => x + 1,
                Decrement = x => x - 1,
                Coercion = x => Function.Repeat(x, 0.0, 360.0),
                Value = new Real2(0, 270)
            };

            var angle = angleProperty as IPropertyReal2;
            AngleProperty = angleProperty;

            AddFeature(angle, -1);

            var closedProperty = new PropertyLogical
            {
                Caption = Format.Caption("Closed"),
                Boolean = false
            };

            var logical = closedProperty as IPropertyLogical;
            ClosedProperty = closedProperty;

            AddFeature(logical, -1);

            var invertedProperty = new PropertyLogical
            {
                Caption = Format.Caption("Inverted"),
                Boolean = false
            };

            logical = invertedProperty;
            InvertedProperty = invertedProperty;

            AddFeature(logical, -1);

            #endregion

            // The initial update runs before the handlers are attached, so default values do not
            // mark the model as modified.
            UpdateModulus();
            UpdateMesh();

            #endregion

            #region Bind properties

            RadiusProperty.ValueChanged += HandleParameterChanged;
            ThicknessProperty.ValueChanged += HandleParameterChanged;
            AngleProperty.ValueChanged += HandleParameterChanged;
            ClosedProperty.ValueChanged += HandleParameterChanged;
            InvertedProperty.ValueChanged += HandleParameterChanged;

            #endregion
        }

        #endregion

        #region Land

        /// <summary>
        /// Gets a reference to the icon.
        /// </summary>
        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitiveTorus");

        #endregion

        #region Model

        /// <summary>
        /// Gets or sets a reference to the builder.
        /// </summary>
        public TorusBuilder Builder
        {
            get => BuilderProperty.Value as TorusBuilder;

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
        /// Gets or sets the thickness.
        /// </summary>
        public double Thickness
        {
            get => ThicknessProperty.Value;

            set => ThicknessProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        public Real2 Angle
        {
            get => AngleProperty.Value;

            set => AngleProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets whether to close the contour.
        /// </summary>
        public bool Closed
        {
            get => ClosedProperty.Boolean;

            set => ClosedProperty.Boolean = value;
        }

        /// <summary>
        /// Gets or sets whether to invert the contour.
        /// </summary>
        public bool Inverted
        {
            get => InvertedProperty.Boolean;

            set => InvertedProperty.Boolean = value;
        }

        /// <summary>
        /// Gets a reference to the radius property.
        /// </summary>
        public IPropertyReal RadiusProperty { get; }

        /// <summary>
        /// Gets a reference to the thickness property.
        /// </summary>
        public IPropertyReal ThicknessProperty { get; }

        /// <summary>
        /// Gets a reference to the angle property.
        /// </summary>
        public IPropertyReal2 AngleProperty { get; }

        /// <summary>
        /// Gets a reference to the closed property.
        /// </summary>
        public IPropertyLogical ClosedProperty { get; }

        /// <summary>
        /// Gets a reference to the inverted property.
        /// </summary>
        public IPropertyLogical InvertedProperty { get; }

        #endregion

        #region Properties

        public override double FindSolidVolume()
        {
            var multiplier = 1.0;

            if (!Closed)
            {
                // Arc fraction from start to end angle; when the end is not greater than the
                // start, the arc wraps past 360. 300 to 60 gives (360 - 300 + 60) / 360 = 1/3.
                // Equal angles give a full turn.
                if (Angle.X1 < Angle.X2)
                {
                    multiplier = (Angle.X2 - Angle.X1) / 360;
                }
                else
                {
                    multiplier = (360 - Angle.X1 + Angle.X2) / 360;
                }

                if (Inverted)
                {
                    // Inverting keeps the complementary arc, so 0 to 270 becomes 1/4 of a full
                    // torus.
                    multiplier = 1 - multiplier;
                }
            }

            // Full torus volume is 2 pi squared R r squared; R = 15 and r = 5 give about 7402.2,
            // times the arc fraction.
            return multiplier * 2 * Function.Pow(Constant.Pi, 2) * Radius * Function.Pow(Thickness, 2);
        }

        public override double FindSurfaceArea()
        {
            var multiplier = 1.0;
            var area = 0.0;

            if (!Closed)
            {
                if (Angle.X1 < Angle.X2)
                {
                    multiplier = (Angle.X2 - Angle.X1) / 360;
                }
                else
                {
                    multiplier = (360 - Angle.X1 + Angle.X2) / 360;
                }

                if (Inverted)
                {
                    multiplier = 1 - multiplier;
                }

                // An open arc adds two circular end faces of pi r squared each, 2 pi r squared in
                // total.
                area += Constant.TwoPi * Function.Pow(Thickness, 2);
            }

            // Lateral area is 4 pi squared R r scaled by the arc fraction; R = 15 and r = 5 give
            // about 2960.9 for a full torus.
            area += multiplier * 4 * Function.Pow(Constant.Pi, 2) * Radius * Thickness;

            return area;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the values from the source.
        /// </summary>
        /// <param name="source">The source reference.</param>
        public void CopyFrom(Torus source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The source reference cannot be null.");
            }

            source.CopyTo(this);
        }

        /// <summary>
        /// Copies the values to the target.
        /// </summary>
        /// <param name="target">The target reference.</param>
        public void CopyTo(Torus target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }

            // Each assignment on the target raises its change handler, so the target rebuilds its
            // mesh once per copied value.
            base.CopyTo(target);

            target.Radius = Radius;
            target.Thickness = Thickness;
            target.Angle = Angle;
            target.Closed = Closed;
            target.Inverted = Inverted;
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            Builder.Radius = Radius;
            Builder.Thickness = Thickness;
            Builder.Angle = Angle;
            Builder.Closed = Closed;
            Builder.Inverted = Inverted;
        }

        protected override void UpdateMesh()
        {
            base.UpdateMesh();

            try
            {
                // The mesh is always built at medium tessellation with a basic wireframe.
                TorusMesh.Create(Data.Mesh,
                    Radius, Thickness, Angle, Closed, Inverted, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception exception)
            {
                // Mesh failures are shown to the user and never propagate out of the change
                // handler.
                var dialog = new DialogFailure(exception.Message);
                dialog.Open();
            }
        }

        #endregion

        #region Private API

        private void HandleParameterChanged(object sender, EventArgs e)
        {
            Modified = true;

            // Order matters: the modulus is refreshed, then the mesh rebuilt, then its alignment
            // applied.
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

            var builder = Application.Instance.ModelingKernel.CreatePrimitiveTorusBuilder();

            entity = context.EntityType == typeof(Torus) ? new Torus(context.EntityId, builder) : null;
        }

        /// <summary>
        /// Deserializes the binary representation of an entity.
        /// </summary>
        /// <param name="context">The deserialization context.</param>
        /// <param name="entity">The entity being deserialized.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Torus model)
            {
                // Files before build 2602 list the base fields one by one. The torus fields follow
                // in the same order in both layouts and must match the serialize order.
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

                    context.Deserialize(model.RadiusProperty);
                    context.Deserialize(model.ThicknessProperty);
                    context.Deserialize(model.AngleProperty);
                    context.Deserialize(model.ClosedProperty);
                    context.Deserialize(model.InvertedProperty);
                }
                else
                {
                    Primitive.Deserialize(context, model);

                    context.Deserialize(model.RadiusProperty);
                    context.Deserialize(model.ThicknessProperty);
                    context.Deserialize(model.AngleProperty);
                    context.Deserialize(model.ClosedProperty);
                    context.Deserialize(model.InvertedProperty);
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
            if (entity is Torus model)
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

                converter.Shape = model.Data.Shape;
                converter.Mesh = model.Data.Mesh;

                ITask task = converter.ShapeToMesh();

                // Awaited so the mesh exists before loading continues.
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
            if (entity is Torus model)
            {
                // Serialize model

                Primitive.Serialize(context, model);

                // The write order must stay radius, thickness, angle, closed, inverted to match
                // deserialization.
                context.Serialize(model.RadiusProperty);
                context.Serialize(model.ThicknessProperty);
                context.Serialize(model.AngleProperty);
                context.Serialize(model.ClosedProperty);
                context.Serialize(model.InvertedProperty);
            }
        }

        #endregion
    }
}
