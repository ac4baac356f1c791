/*
 * Defines a regular prism primitive whose side count, circumradius and height live in property
 * objects registered as features. A change to any of them marks the entity modified and rebuilds
 * the modulus, the render mesh through PrismMesh and the mesh alignment. UpdateBuilder pushes the
 * same values into the kernel's builder. Static methods with persistence attributes construct,
 * read, initialize and write the entity, and reading must follow the order of writing. New
 * instances come from Create, which names them, parents them and adds them to the project data.
 */
using System;
using Ixbera.Base.Async;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Represents sealed class that defines a primitive prism in 3D space.
    /// </summary>
    public sealed class Prism : Primitive
    {
        public new PrismBuilder Builder
        {
            // Yields null when the builder held by the base property is not a PrismBuilder.
            get { return BuilderProperty.Value as PrismBuilder; }
            set { BuilderProperty.Value = value; }
        }

        public ulong Sides
        {
            get { return SidesProperty.Value; }
            set { SidesProperty.Value = value; }
        }

        public double Radius
        {
            get { return RadiusProperty.Value; }
            set { RadiusProperty.Value = value; }
        }

        public double Height
        {
            get { return HeightProperty.Value; }
            set { HeightProperty.Value = value; }
        }

        public IPropertyNatural SidesProperty { get; }

        public IPropertyReal RadiusProperty { get; }

        public IPropertyReal HeightProperty { get; }

        public override double FindSolidVolume()
        {
            // The base area is that of a regular polygon with circumradius R: edge e = 2R·sin(π/n)
            // and area n·e²/(4·tan(π/n)). For 4 sides, radius 10 and height 30, e ≈ 14.142, the
            // area is 200 and the volume is 6000.
            var edgeLength = 2 * Radius * Function.Sin(Math.PI / Sides);
            var area = 0.25 * Sides * edgeLength * edgeLength / Function.Tan(Math.PI / Sides);
            return Height * area;
        }

        public override double FindSurfaceArea()
        {
            var edgeLength = 2 * Radius * Function.Sin(Math.PI / Sides);
            var area = 0.25 * Sides * edgeLength * edgeLength / Function.Tan(Math.PI / Sides);
            // The lateral faces add n·e·height to the two bases; with the same numbers this gives
            // 4·14.142·30 + 400 ≈ 2097.1.
            return Sides * edgeLength * Height + 2 * area;
        }

        public void CopyFrom(Prism source)
        {
            if (source == null)
                throw new ArgumentNullException("The source reference cannot be null.");

            // The copy logic lives only in CopyTo, so this runs it in the other direction.
            source.CopyTo(this);
        }

        public void CopyTo(Prism target)
        {
            if (target == null)
                throw new ArgumentNullException("The target reference cannot be null.");

            // Inherited state is copied before the prism parameters.
            base.CopyTo(target);
            target.Sides = Sides;
            target.Radius = Radius;
            target.Height = Height;
        }

        // : protected operations
        protected override void UpdateBuilder()
        {
            // Base builder state is updated first, and then the prism parameters are passed on.
            base.UpdateBuilder();
            Builder.Sides = Sides;
            Builder.Radius = Radius;
            Builder.Height = Height;
        }

        protected override void UpdateMesh()
        {
            base.UpdateMesh();

            // Failures during mesh generation are shown in a failure dialog rather than thrown to
            // the caller.
            try
            {
                PrismMesh.Create(Data.Mesh, Sides, Radius, Height, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception e)
            {
                var alert = new DialogFailure(e.Message);
                alert.Open();
            }
        }

        // : private operations
        private void HandleParameterChanged(object sender, EventArgs e)
        {
            // The modulus and mesh are rebuilt first, and the alignment is updated last, after the
            // new mesh exists.
            Modified = true;
            UpdateModulus();
            UpdateMesh();
            UpdateMeshAlignment();
        }

        // : persistence
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A fresh builder is requested from the kernel on every call, and entity is null for
            // any requested type other than Prism.
            var builder = Application.Instance.ModelingKernel.CreatePrimitivePrismBuilder();
            entity = (context.EntityType == typeof(Prism) ? new Prism(context.EntityId, builder) : null);
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Prism prism)
            {
                // Files from older builds, judged by the manifest build number, store each
                // inherited property one by one in this fixed order; newer files use
                // Primitive.Deserialize. In both cases the prism parameters come last, as
                // Serialize writes them.
                if (context.Manifest.Version.Build < 2602UL)
                {
                    context.Deserialize(prism.LateralAlignmentProperty);
                    context.Deserialize(prism.HorizontalAlignmentProperty);
                    context.Deserialize(prism.VerticalAlignmentProperty);
                    context.Deserialize(prism.DataProperty);
                    context.Deserialize(prism.PositionProperty);
                    context.Deserialize(prism.RotationProperty);
                    context.Deserialize(prism.ScaleProperty);
                    context.Deserialize(prism.FilletProperty);
                    context.Deserialize(prism.SidesProperty);
                    context.Deserialize(prism.RadiusProperty);
                    context.Deserialize(prism.HeightProperty);
                }
                else
                {
                    Primitive.Deserialize(context, prism);
                    context.Deserialize(prism.SidesProperty);
                    context.Deserialize(prism.RadiusProperty);
                    context.Deserialize(prism.HeightProperty);
                }
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Prism prism)
            {
                // The workspace from the environment becomes the sole parent entity.
                context.Environment.TryFind(out ProjectWorkspace workspace);

                var parents = new EntityList
                {
                    workspace,
                };
                prism.Initialize(parents);

                // The shape-to-mesh conversion is started and then awaited, so Initialize returns
                // only once the mesh is rebuilt from the stored shape.
                var modelConverter = Application.Instance.ModelingKernel.CreateModelConverter();
                modelConverter.Shape = prism.Data.Shape;
                modelConverter.Mesh = prism.Data.Mesh;
                var task = modelConverter.ShapeToMesh();
                task.Execute();
                task.Await();
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Prism prism)
            {
                // This write order must match the newer branch of Deserialize: inherited
                // properties first, then sides, radius and height.
                Primitive.Serialize(context, prism);
                context.Serialize(prism.SidesProperty);
                context.Serialize(prism.RadiusProperty);
                context.Serialize(prism.HeightProperty);
            }
        }

        // : creation
        private Prism(PrismBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        private Prism(UniqueId id, PrismBuilder builder)
            : base(id, builder)
        {
            // The coercion clamps the side count to 3 through 8. The defaults are 3 sides, radius
            // 10 and height 30.
            var sides = new PropertyNatural
            {
                Caption = Format.Caption("Sides"),
                Coercion = (n) => { return Function.Clamp(n, 3, 8); },
                Value = 3,
            };
            SidesProperty = sides;
            AddFeature(sides);

            // Radius and height are clamped below at zero, and a zero value makes PrismMesh clear
            // the mesh.
            var radius = new PropertyReal
            {
                Caption = Format.Caption("Radius"),
                Coercion = (x) => { return Function.Clamp(x, 0.0, Double.MaxValue); },
                Value = 10,
            };
            RadiusProperty = radius;
            AddFeature(radius);

            var height = new PropertyReal
            {
                Caption = Format.Caption("Height"),
                Coercion = (x) => { return Function.Clamp(x, 0.0, Double.MaxValue); },
                Value = 30,
            };
            HeightProperty = height;
            AddFeature(height);

            // The first modulus and mesh are built directly here; the change handlers are attached
            // only afterwards.
            UpdateModulus();
            UpdateMesh();

            // : adding event handlers
            SidesProperty.ValueChanged += HandleParameterChanged;
            RadiusProperty.ValueChanged += HandleParameterChanged;
            HeightProperty.ValueChanged += HandleParameterChanged;
        }

        public static Prism Create(ProjectData data, ProjectWorkspace workspace)
        {
            var builder = Application.Instance.ModelingKernel.CreatePrimitivePrismBuilder();

            // The counter is pre-incremented, so with a count of 0 the first prism is named "Prism
            // 1" and the count becomes 1.
            var entity = new Prism(builder)
            {
                Name = $"Prism {++data.PrimitivePrismCount}",
            };

            var parents = new EntityList
            {
                workspace,
            };
            // The entity is parented to the workspace before it is added to the project data.
            entity.Initialize(parents);

            data.AddModel(entity);

            return entity;
        }

        // : inherited properties
        public new static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitivePrism");
    }
}
