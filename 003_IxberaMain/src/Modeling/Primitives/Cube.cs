/*
 * Defines a cube modelling primitive with a single Diameter parameter, which serves as its edge
 * length. The constructor registers the parameter and builds the modulus and mesh, and only then
 * subscribes to value changes. From that point on, each edit marks the cube modified and rebuilds
 * modulus, mesh and alignment. Attribute-marked static methods let the persistence layer
 * construct, deserialize, initialize and serialize instances, and the factory Create names a new
 * cube from a counter in the project data and registers it there.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;


namespace Ixbera.Main.Modeling.Primitives
{
    public sealed class Cube : Primitive
    {
        #region == Properties ==

        public static InteractiveIcon Icon
        {
            get;
        } = new RenderIcon("DesignPrimitiveCube");

        public CubeBuilder Builder
        {
            // Casts the base builder value, yielding null when the stored builder is not a
            // CubeBuilder.
            get => BuilderProperty.Value as CubeBuilder;
            set => BuilderProperty.Value = value;
        }

        public double Diameter
        {
            get => DiameterProperty.Value;
            set => DiameterProperty.Value = value;
        }

        public IPropertyReal DiameterProperty
        {
            get;
        }
        #endregion


        #region == Methods ==

        /// <summary>
        /// Diameter is used as the edge length: the default of 20 gives a volume of 8000 and,
        /// below, a surface area of 6 × 400 = 2400.
        /// </summary>
        public override double FindSolidVolume() => Function.Pow(Diameter, 3);

        public override double FindSurfaceArea() => Function.Pow(Diameter, 2) * 6;

        public void CopyFrom(Cube source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The source reference cannot be null.");
            }

            // Delegates to source.CopyTo so that the base state and Diameter are copied in one
            // place.
            source.CopyTo(this);
        }

        public void CopyTo(Cube target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }

            base.CopyTo(target);

            // Base state is copied first. Diameter is then assigned through the target's
            // DiameterProperty, which carries the target's own rebuild handler.
            target.Diameter = Diameter;
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // Pushes the current Diameter into the kernel builder after the base class has updated
            // its own settings.
            Builder.Diameter = Diameter;
        }

        protected override void UpdateMesh()
        {
            base.UpdateMesh();

            // Failures while building the display mesh are shown in a failure dialog instead of
            // propagating to the caller. The mesh is built with Medium tessellation and Basic
            // wireframe.
            try
            {
                CubeMesh.Create(
                    Data.Mesh, Diameter, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic
                );
            }
            catch (Exception ex)
            {
                DialogFailure dialog = new DialogFailure(ex.Message);
                dialog.Open();
            }
        }
        #endregion


        #region == Event Handling Methods ==

        private void HandleParameterChanged(object sender, EventArgs e)
        {
            // Handler hooked to DiameterProperty.ValueChanged in the constructor.
            Modified = true;

            UpdateModulus();
            UpdateMesh();
            UpdateMeshAlignment();
        }
        #endregion


        #region == Serialization Methods ==

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            CubeBuilder builder = Application.Instance.ModelingKernel.CreatePrimitiveCubeBuilder();

            // Yields a null entity when the requested type is not exactly Cube; the kernel builder
            // is created in either case.
            entity = context.EntityType == typeof(Cube) ?
                new Cube(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Cube instance)
            {
                // Older manifests stored each base property individually in this order, ending
                // with Diameter. Newer ones use the shared Primitive layout followed by Diameter,
                // which matches Serialize.
                if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(instance.LateralAlignmentProperty);
                    context.Deserialize(instance.HorizontalAlignmentProperty);
                    context.Deserialize(instance.VerticalAlignmentProperty);

                    context.Deserialize(instance.DataProperty);

                    context.Deserialize(instance.PositionProperty);
                    context.Deserialize(instance.RotationProperty);
                    context.Deserialize(instance.ScaleProperty);

                    context.Deserialize(instance.FilletProperty);

                    context.Deserialize(instance.DiameterProperty);
                }
                else
                {
                    Primitive.Deserialize(context, instance as Primitive);

                    context.Deserialize(instance.DiameterProperty);
                }
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Cube instance)
            {
                context.Environment.TryFind(out ProjectWorkspace workspace);

                // The workspace found in the environment is the only entry of the list passed to
                // Initialize.
                instance.Initialize(new EntityList { workspace });

                // Convert shape to crude mesh.
                Cascade.IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = instance.Data.Shape;
                converter.Mesh = instance.Data.Mesh;

                // Await is called right after Execute, so Initialize waits for the stored shape to
                // be converted into the cube's mesh before returning.
                var process = converter.ShapeToMesh();
                process.Execute();
                process.Await();
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Cube instance)
            {
                // Writes in the same order that the newer Deserialize branch reads: base Primitive
                // data first, then Diameter.
                Primitive.Serialize(context, instance as Primitive);

                context.Serialize(instance.DiameterProperty);
            }
        }
        #endregion


        #region == Factory Methods ==

        public static Cube Create(ProjectData data, ProjectWorkspace workspace)
        {
            // The counter is post-incremented: with PrimitiveCubeCount at 0 the name becomes "Cube
            // 1" and the counter becomes 1.
            Cube instance = new Cube(Application.Instance.ModelingKernel.CreatePrimitiveCubeBuilder())
            {
                Name = $"Cube {data.PrimitiveCubeCount++ + 1}"
            };

            instance.Initialize(new EntityList { workspace });

            data.AddModel(instance);

            return instance;
        }
        #endregion


        #region == Constructors ==

        /// <summary>
        /// A new cube gets a fresh id from UniqueId.CreateFromPRNG, while the second constructor
        /// keeps a given id, as the construction method above does.
        /// </summary>
        private Cube(CubeBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }

        private Cube(UniqueId id, CubeBuilder builder) : base(id, builder)
        {
            // Feature definitions go here.

            // Define patameter: Diameter
            PropertyReal diameter = new PropertyReal()
            {
                Caption = Format.Caption("Diameter"),
                Coercion = x => Function.Clamp(x, 0.0, double.MaxValue),
                Value = 20.0
            };

            // Assign parameter definitions to class properties.
            DiameterProperty = diameter;

            // Add feature to entity.
            AddFeature(diameter);

            // The coercion clamps Diameter to zero or more. The default of 20 is set before the
            // handler is hooked, so setting up the modulus and mesh here does not mark the new
            // cube modified.
            UpdateModulus();
            UpdateMesh();

            // Hook parameter changed events.
            DiameterProperty.ValueChanged += HandleParameterChanged;
        }
        #endregion
    }
}
