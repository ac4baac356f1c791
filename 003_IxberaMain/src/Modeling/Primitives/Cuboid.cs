/*
 * Defines a box primitive whose shape comes from one per-axis Diameter property, which defaults to
 * (30, 20, 10). A change to that property marks the model modified and rebuilds its modulus, its
 * render mesh (built by CuboidMesh) and its mesh alignment. Static methods tagged with entity
 * attributes let the entity system construct, deserialize, initialize and serialize cuboids.
 * Create(data, workspace) makes a new numbered cuboid inside a project. Both paths go through the
 * private constructor, which registers the property as a feature and builds the first mesh.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Base.Async;

using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Cascade;
using Ixbera.Main.Modeling;

namespace Ixbera.Main.Modeling.Primitives
{
    public sealed class Cuboid : Primitive
    {
        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitiveCuboid");

        public CuboidBuilder Builder
        {
            // Returns null when the stored builder is not a CuboidBuilder.
            get { return BuilderProperty.Value as CuboidBuilder; }
            set { BuilderProperty.Value = value; }
        }

        public Real3 Diameter
        {
            get { return DiameterProperty.Value; }
            set { DiameterProperty.Value = value; }
        }

        public IPropertyReal3 DiameterProperty { get; }

        public override double FindSolidVolume()
        {
            return Diameter.ComponentProduct;
        }

        public override double FindSurfaceArea()
        {
            // This is twice the sum of the three distinct face areas. For the default (30, 20, 10)
            // it is (600 + 300 + 200) × 2 = 2200.
            return (Diameter.X1 * Diameter.X2 + Diameter.X1 * Diameter.X3 + Diameter.X2 * Diameter.X3) * 2;
        }

        public void CopyFrom(Cuboid source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The source reference cannot be null.");
            }
            // Delegates to CopyTo, so the copying rules live in one method.
            source.CopyTo(this);
        }

        public void CopyTo(Cuboid target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }
            // Primitive state is copied first and the diameter second. The assignment goes through
            // the target's DiameterProperty, so the target's coercion applies to the copied value.
            base.CopyTo(target);
            target.Diameter = Diameter;
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();
            // Sends the current diameter to the builder after the inherited update has run.
            Builder.Diameter = Diameter;
        }

        protected override void UpdateMesh()
        {
            base.UpdateMesh();
            // A failure while building the mesh is shown in a dialog and not rethrown. Callers
            // such as HandleParameterChanged therefore still go on to update the alignment.
            try
            {
                CuboidMesh.Create(Data.Mesh, Diameter, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception e)
            {
                DialogFailure dialog = new DialogFailure(e.Message);
                dialog.Open();
            }
        }

        private void HandleParameterChanged(object sender, EventArgs e)
        {
            // The mesh is rebuilt before its alignment is updated, so the alignment step runs on
            // the new geometry.
            Modified = true;
            UpdateModulus();
            UpdateMesh();
            UpdateMeshAlignment();
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // The builder is created in every case, but an entity is produced only for the exact
            // Cuboid type; any other requested type gets null.
            CuboidBuilder builder = Application.Instance.ModelingKernel.CreatePrimitiveCuboidBuilder();
            entity = context.EntityType == typeof(Cuboid) ? new Cuboid(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Cuboid model)
            {
                // Files from builds before 2602 are read one property at a time, in the order
                // listed here. Later files read the shared Primitive properties through
                // Primitive.Deserialize. In both branches DiameterProperty is read last, which
                // matches where Serialize writes it.
                if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(model.LateralAlignmentProperty);
                    context.Deserialize(model.HorizontalAlignmentProperty);
                    context.Deserialize(model.VerticalAlignmentProperty);
                    context.Deserialize(model.DataProperty);
                    context.Deserialize(model.PositionProperty);
                    context.Deserialize(model.RotationProperty);
                    context.Deserialize(model.ScaleProperty);
                    context.Deserialize(model.FilletProperty);
                    context.Deserialize(model.DiameterProperty);
                }
                else
                {
                    Primitive.Deserialize(context, model);
                    context.Deserialize(model.DiameterProperty);
                }
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Cuboid model)
            {
                // The model is set up against a list that holds the environment's workspace, in
                // the same way as Create(data, workspace).
                context.Environment.TryFind<ProjectWorkspace>(out ProjectWorkspace workspace);
                EntityList phantomModelList = new EntityList
                {
                    workspace
                };

                model.Initialize(phantomModelList);

                // Converts the loaded shape into the render mesh. The task is started and then
                // awaited before Initialize returns.
                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = model.Data.Shape;
                converter.Mesh = model.Data.Mesh;

                ITask conversion = converter.ShapeToMesh();
                conversion.Execute();
                conversion.Await();
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Cuboid model)
            {
                // Writes the shared Primitive data and then the diameter, in the order the newer
                // branch of Deserialize reads them back.
                Primitive.Serialize(context, model);
                context.Serialize(model.DiameterProperty);
            }
        }

        public static Cuboid Create(ProjectData data, ProjectWorkspace workspace)
        {
            Cuboid model = new Cuboid(Application.Instance.ModelingKernel.CreatePrimitiveCuboidBuilder());
            // The counter is incremented before formatting, so a project whose count is 3 stores 4
            // and names the model "Cuboid 4".
            model.Name = string.Format("{0} {1}", "Cuboid", ++data.PrimitiveCuboidCount);

            EntityList phantomModelList = new EntityList
            {
                workspace
            };
            // The model is initialized before it is added to the project data.
            model.Initialize(phantomModelList);
            data.AddModel(model);
            return model;
        }

        /// <summary>
        /// A new cuboid gets a freshly generated id, while the entity system passes its own id
        /// through the other constructor.
        /// </summary>
        private Cuboid(CuboidBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {

        }

        private Cuboid(UniqueId id, CuboidBuilder builder)
            : base(id, builder)
        {
            // Coercion clamps assigned values to the range 0 to double.MaxValue. A diameter with a
            // zero component then makes CuboidMesh clear the mesh.
            PropertyReal3 diameterProperty = new PropertyReal3()
            {
                Caption = Format.Caption("Diameter"),
                Coercion = x => Function.Clamp(x, 0, double.MaxValue),
                Value = new Real3(30, 20, 10)
            };

            IFeature model = diameterProperty;
            DiameterProperty = diameterProperty;

            // Registers the diameter property as one of the model's features through its IFeature
            // view.
            AddFeature(model);

            // The modulus and the mesh are built once here, directly. The change handler is
            // attached only afterwards, so setting the default value does not trigger it.
            UpdateModulus();
            UpdateMesh();

            DiameterProperty.ValueChanged += HandleParameterChanged;
        }
    }
}
