using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    ///     A three-dimensional pyramid primitive solid with either a triangular or rectangular plane
    ///     curtain as base.
    /// </summary>
    /// <seealso cref="Ixbera.Main.Cascade.Primitive" />
    public sealed class Pyramid : Primitive
    {
        /// <summary>
        ///     Gets the model builder as the model's source of geometry.
        /// </summary>
        /// <value>
        ///     The model builder that replays the construction of the model.
        /// </value>
        public PyramidBuilder Builder
        {
            get { return BuilderProperty.Value as PyramidBuilder; }
            set { BuilderProperty.Value = value; }
        }


        /// <summary>
        ///     Gets the width.
        /// </summary>
        /// <value>
        ///     The width.
        /// </value>
        public Real2 Width
        {
            get { return WidthProperty.Value; }
            set { WidthProperty.Value = value; }
        }

        /// <summary>
        ///     Gets the height.
        /// </summary>
        /// <value>
        ///     The height.
        /// </value>
        public double Height
        {
            get { return HeightProperty.Value; }
            set { HeightProperty.Value = value; }
        }

        /// <summary>
        ///     Gets the width property.
        /// </summary>
        /// <value>
        ///     The width property.
        /// </value>
        public IPropertyReal2 WidthProperty { get; }

        /// <summary>
        ///     Gets the height property.
        /// </summary>
        /// <value>
        ///     The height property.
        /// </value>
        public IPropertyReal HeightProperty { get; }

        /// <summary>
        ///     Computes the volume enclosed by the coboundary of this
        ///     <see cref="Primitive" />.
        /// </summary>
        /// <para>
        ///     <i>
        ///         The volume computation is only exact when the model
        ///         does not contain any infinitesimal regions.
        ///     </i>
        /// </para>
        /// <returns>
        ///     The double-precision floating-point number denoting the volume
        ///     enclosed by the coboundary of <see cref="Primitive" />. The return value
        ///     is non-negative.
        /// </returns>
        public override double FindSolidVolume()
        {
            // Tan(Pi / 4) is one, so d holds the squares of the two base side lengths; for Width
            // (30, 15) that gives (900, 225).
            var d = (1 * Width * Width) / Function.Tan(Constant.Pi / 4);
            // This is the frustum volume h/3 * (A1 + A2 + sqrt(A1*A2)); for Width (30, 15) and
            // Height 30 it is 10 * (900 + 225 + 450) = 15750. A zero component reduces it to the
            // pyramid formula h/3 * A.
            return 1 / 3.0 * Height * (d.X1 + d.X2 + Function.Sqrt(d.X1 * d.X2));
        }

        /// <summary>
        ///     Computes the area of the coboundary of this <see cref="Primitive" />.
        /// </summary>
        /// <returns>
        ///     The double-precision floating-point number denoting the surface
        ///     area of the <see cref="Primitive" />. The return value is
        ///     non-negative.
        /// </returns>
        public override double FindSurfaceArea()
        {
            // e holds the two half side lengths, because Tan(Pi / 4) is one; for Width (30, 15)
            // that is (15, 7.5).
            var e = Width / (2.0 * Function.Tan(Constant.Pi / 4.0));
            // f is the slant height of a lateral face, the hypotenuse over the half-width
            // difference and the height: sqrt(7.5^2 + 30^2), about 30.92 for the default shape.
            var f = Function.Sqrt(Function.Pow(e.X1 - e.X2, 2) + Function.Pow(Height, 2));

            var d = (1 * Width * Width) / Function.Tan(Constant.Pi / 4);
            // Four trapezoid faces of area (a + b) / 2 * f add up to 2 * (a + b) * f; the two
            // square caps d.X1 + d.X2 are added to that.
            return 2 * (Width.X1 + Width.X2) * f + d.X1 + d.X2;
        }
       
        /// <summary>
        ///     Updates the <see cref="Builder" /> to conform with the modified
        ///     parameterization by replaying its construction commands.
        /// </summary>
        protected override void UpdateBuilder()
        {
            // The base update runs first, and the pyramid's own parameters are then pushed onto
            // the builder.
            base.UpdateBuilder();

            Builder.Width = Width;
            Builder.Height = Height;
        }

        /// <summary>
        ///     Updates the <see cref="Primitive.Data" /> to correctly
        ///     visualize the render mesh of this <see cref="Primitive" />.
        /// </summary>
        protected override void UpdateMesh()
        {
            base.UpdateMesh();
            try
            {
                // Only the medium tesselation and basic wireframe detail are requested here,
                // because the generator reads neither argument.
                PyramidMesh.Create(Data.Mesh, Width, Height, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception exception)
            {
                // A mesh failure is reported in a dialog and not rethrown, so a parameter change
                // never throws out of the change handler or the constructor.
                var dialogFailure = new DialogFailure(exception.Message);
                dialogFailure.Open();
            }
        }

        public void CopyFrom(Pyramid source)
        {
            if (source is null)
            {
                // The string is passed as the parameter name, because
                // ArgumentNullException(string) takes a parameter name and not a message.
                throw new ArgumentNullException("The source reference cannot be null.");
            }

            // Copying goes through CopyTo on the source, so both directions share one code path.
            source.CopyTo(this);
        }

        /// <summary>
        ///     Performs a deep copy of this <see cref="Pyramid" /> to an
        ///     existing <see cref="Pyramid" /> replicating its visual and semantic
        ///     fine structure.
        /// </summary>
        /// <param name="target">
        ///     The <see cref="Pyramid" /> model to target with the copy operation.
        /// </param>
        /// <para>
        ///     The <see cref="Pyramid" /> specified as target for the copy operation shall
        ///     be distinct from this <see cref="Pyramid" />.
        /// </para>
        public void CopyTo(Pyramid target)
        {
            if (target is null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }

            // Base state is copied before width and height, so that each assignment raises that
            // property's change handler on the target.
            base.CopyTo(target);

            target.Width = Width;
            target.Height = Height;
        }

        /// <summary>
        ///     Handles any change to the declarative model parameterization defining the
        ///     <see cref="Pyramid" /> model.
        /// </summary>
        /// <param name="sender">
        ///     The reference to the object providing the event notification;
        ///     <see langword="null" /> denotes that no object information is available or
        ///     relevant in the context.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs" /> instance carrying contextual information.
        /// </param>
        private void HandleParameterChanged(object sender, EventArgs e)
        {
            // Modified is set before the updates, so the entity counts as changed even when the
            // mesh update fails and only opens a dialog.
            Modified = true;

            UpdateModulus();
            UpdateMesh();
            UpdateMeshAlignment();
        }

        /// <summary>
        ///     Creates a new <see cref="IEntity" /> during the staged deserialization process.
        /// </summary>
        /// <param name="context">
        ///     The <see cref="IEntityConstructionContext" /> instance carrying deserialization information.
        /// </param>
        /// <param name="entity">
        ///     The <see cref="IEntity" /> instance to construct.
        /// </param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A builder is created even when the entity type does not match, in which case entity
            // is set to null and the builder is not used.
            var builder = Application.Instance.ModelingKernel.CreatePrimitivePyramidBuilder();

            entity = context.EntityType == typeof(Pyramid) ? new Pyramid(context.EntityId, builder) : null;
        }

        /// <summary>
        ///     Deserializes the properties and child features of an <see cref="IEntity" /> instance during the staged
        ///     deserialization process.
        /// </summary>
        /// <param name="context">
        ///     The <see cref="IEntityDeserializationContext" /> instance carrying deserialization information.
        /// </param>
        /// <param name="entity">
        ///     The <see cref="IEntity" /> instance to deserialize.
        /// </param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (!(entity is Pyramid)) return;

            // Files from builds before 2602 store each property individually, in this exact order;
            // changing the order would misread older files.
            if (context.Manifest.Version.Build < 2602)
            {
                var pyramid = (Pyramid)entity;

                context.Deserialize(pyramid.LateralAlignmentProperty);
                context.Deserialize(pyramid.HorizontalAlignmentProperty);
                context.Deserialize(pyramid.VerticalAlignmentProperty);
                context.Deserialize(pyramid.DataProperty);
                context.Deserialize(pyramid.PositionProperty);
                context.Deserialize(pyramid.RotationProperty);
                context.Deserialize(pyramid.ScaleProperty);
                context.Deserialize(pyramid.FilletProperty);
                context.Deserialize(pyramid.WidthProperty);
                context.Deserialize(pyramid.HeightProperty);
            }
            else
            {
                var pyramid = (Pyramid)entity;
                // Newer files rely on the shared Primitive layout, which must stay in step with
                // Primitive.Serialize.
                Primitive.Deserialize(context, pyramid);
                // Width must come before Height, matching the order in Serialize.
                context.Deserialize(pyramid.WidthProperty);
                context.Deserialize(pyramid.HeightProperty);
            }
        }

        /// <summary>
        ///     Initializes the features of an <see cref="IEntity" /> instance during the staged
        ///     deserialization process.
        /// </summary>
        /// <param name="context">
        ///     The <see cref="IEntityInitializationContext" /> instance carrying deserialization information.
        /// </param>
        /// <param name="entity">
        ///     The <see cref="IEntity" /> instance holding the features to initialize.
        /// </param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (!(entity is Pyramid)) return;

            var instance = (Pyramid)entity;
            // When no workspace is found, TryFind leaves workspace at its default, so the
            // reference list may hold a null entry.
            context.Environment.TryFind(out ProjectWorkspace workspace);

            var reference = new EntityList
            {
                workspace
            };

            instance.Initialize(reference);
            // The display mesh is rebuilt from the stored shape once loading finishes, and the
            // call blocks until the conversion task completes.
            var converter = Application.Instance.ModelingKernel.CreateModelConverter();
            converter.Shape = instance.Data.Shape;
            converter.Mesh = instance.Data.Mesh;
            ITask task = converter.ShapeToMesh();
            task.Execute();
            task.Await();
        }

        /// <summary>
        ///     Serializes the properties and child features of an <see cref="IEntity" /> instance during the staged
        ///     serialization process.
        /// </summary>
        /// <param name="context">
        ///     The <see cref="IEntitySerializationContext" /> instance carrying serialization information.
        /// </param>
        /// <param name="entity">
        ///     The <see cref="IEntity" /> instance to serialize.
        /// </param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (!(entity is Pyramid)) return;

            var pyramid = (Pyramid)entity;
            Primitive.Serialize(context, pyramid);
            context.Serialize(pyramid.WidthProperty);
            context.Serialize(pyramid.HeightProperty);

        }

        /// <summary>
        ///     Creates a new <see cref="Pyramid" /> within the specified data
        ///     association.
        /// </summary>
        /// <param name="data">
        ///     The <see cref="ProjectData" /> instance holding the model data
        ///     association.
        /// </param>
        /// <param name="workspace">
        ///     The <see cref="ProjectWorkspace" /> instance under which the new
        ///     <see cref="Pyramid" /> is to be created.
        /// </param>
        /// <returns>
        ///     The new <see cref="Pyramid" />.
        /// </returns>
        public static Pyramid Create(ProjectData data, ProjectWorkspace workspace)
        {
            var builder = Application.Instance.ModelingKernel.CreatePrimitivePyramidBuilder();
            // The counter is increased before it is used, so the first pyramid in a project is
            // named "Pyramid 1".
            var instance = new Pyramid(builder) {Name = $"{"Pyramid"} {++data.PrimitivePyramidCount}"};
            var reference = new EntityList
            {
                workspace
            };

            instance.Initialize(reference);
            // The instance is initialised within the workspace before it is added to the project
            // data.
            data.AddModel(instance);

            return instance;
        }

        /// <summary>
        ///     Initializes a new instance with a new identifier and the given model builder.
        /// </summary>
        /// <param name="builder">
        ///     The <see cref="PyramidBuilder" /> instance to to be assigned as the
        ///     <see cref="Builder" />.
        /// </param>
        private Pyramid(PyramidBuilder builder) : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        /// <summary>
        ///     Initializes a new instance with the given identifier and model builder.
        /// </summary>
        /// <param name="id">
        ///     The new <see cref="UniqueId" /> value to assign to the <see cref="IEntity" />.
        /// </param>
        /// <param name="builder">
        ///     The <see cref="PyramidBuilder" /> instance to to be assigned as the
        ///     <see cref="Builder" />.
        /// </param>
        private Pyramid(UniqueId id, PyramidBuilder builder) : base(id, builder)
        {
            IPropertyReal2 widthProperty = new PropertyReal2
            {
                Caption = Format.Caption("Width"),
                Coercion = x => Function.Clamp(x, 0, double.MaxValue),
                Value = new Real2(30.0, 15.0)
            };

            WidthProperty = widthProperty;
            AddFeature(widthProperty);


            IPropertyReal heightProperty = new PropertyReal
            {
                Caption = Format.Caption("Height"),
                Coercion = x => Function.Clamp(x, 0, double.MaxValue),
                Value = 30.0
            };

            HeightProperty = heightProperty;
            AddFeature(heightProperty);

            // The initial mesh is built before the handlers are attached, so setting the starting
            // values does not fire HandleParameterChanged.
            UpdateModulus();
            UpdateMesh();

            // The handlers are attached last, after both properties exist, because the handler
            // reads both.
            WidthProperty.ValueChanged += HandleParameterChanged;
            HeightProperty.ValueChanged += HandleParameterChanged;
        }

        #region Iconography

        /// <summary>
        ///     Gets the icon visually representing the item or data.
        /// </summary>
        /// <value>
        ///     The <see cref="InteractiveIcon" /> instance.
        /// </value>
        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitivePyramid");

        #endregion
    }
}
