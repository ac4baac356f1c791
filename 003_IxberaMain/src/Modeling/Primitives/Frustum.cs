/*
 * Models a frustum of a regular polygonal pyramid as an editable primitive with three parameters:
 * side count, two end radii and height. Each parameter is a clamped property. A change to any of
 * them marks the entity modified and rebuilds its modulus, display mesh and mesh alignment, and
 * the builder receives the same values on update. Static methods tagged with entity attributes
 * construct, read, write and initialize instances, while the factory Create names a new frustum,
 * attaches it to a workspace and adds it to the project data.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;
using Ixbera.Base.Async;
using Ixbera.Main.Cascade;

using Ixbera.Main.Data;

namespace Ixbera.Main.Modeling.Primitives
{
    public sealed class Frustum : Primitive
    {
        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitiveFrustum");
        public FrustumBuilder Builder { get { return BuilderProperty.Value as FrustumBuilder; } set { BuilderProperty.Value = value; } }
        public IPropertyNatural SidesProperty { get; }
        public UInt64 Sides { get { return SidesProperty.Value; } set { SidesProperty.Value = value; } }
        
        public IPropertyReal2 RadiusProperty { get; }
        public Real2 Radius { get { return RadiusProperty.Value; } set { RadiusProperty.Value = value; } }
        
        public IPropertyReal HeightProperty { get; }
        public Double Height { get { return HeightProperty.Value; } set { HeightProperty.Value = value; } }
        
        /// <summary>
        /// Treats each radius as the circumradius of a regular n-gon: 2R·sin(π/n) is the edge
        /// length and n·s²/(4·tan(π/n)) the area, and h/3·(A1 + A2 + √(A1·A2)) gives the volume.
        /// With the defaults n = 3, R = (10, 5) and h = 30, A1 ≈ 129.90, A2 ≈ 32.48 and the volume
        /// ≈ 2273.3.
        /// </summary>
        public override Double FindSolidVolume()
        {
            Real2 radiusOuter = 2 * Radius * Function.Sin(Constant.Pi / Sides);
            Real2 areaD = (0.25 * Sides * radiusOuter * radiusOuter / Function.Tan(Constant.Pi / Sides));
            double volume = (1.0 / 3.0) * Height * (areaD.X1 + areaD.X2 
                + Function.Sqrt(areaD.X1 * areaD.X2));
            return volume;
        }

        /// <summary>
        /// Uses the same edge lengths and areas as the volume. Each end's apothem s/(2·tan(π/n))
        /// gives the face slant height √((a1 - a2)² + h²), and the n trapezoid faces add n·(s1 +
        /// s2)/2·slant. Defaults: apothems 5 and 2.5, slant ≈ 30.10, lateral area ≈ 1173.2, total ≈
        /// 1335.6.
        /// </summary>
        public override Double FindSurfaceArea()
        {
            Real2 radiusOuter = 2 * Radius * Function.Sin(Constant.Pi / Sides);
            Real2 radiusInner = radiusOuter / (2 * Function.Tan(Constant.Pi / Sides));
            double slantHeight = Function.Sqrt(Function.Pow(radiusInner.X1-radiusInner.X2,2) 
                + Function.Pow(Height,2));
            double lateralArea = 0.5 * Sides * (radiusOuter.X1 + radiusOuter.X2) * slantHeight;
            Real2 baseArea = (0.25*Sides * radiusOuter * radiusOuter / Function.Tan(Constant.Pi / Sides));
            double surfaceArea = lateralArea + baseArea.X1 + baseArea.X2;
            return surfaceArea;
        }

        /// <summary>
        /// Works by calling CopyTo on the source, so the copy order is the one CopyTo uses.
        /// </summary>
        public void CopyFrom(Frustum source)
        {
            if (object.ReferenceEquals(source, null))
            {
                throw new ArgumentNullException(@"The source reference cannot be null.");
            }
            source.CopyTo(this);
        }

        public void CopyTo(Frustum target)
        {
            if (object.ReferenceEquals(target, null))
            {
                throw new ArgumentNullException(@"The target reference cannot be null.");
            }
            // Base state is copied first, then the three parameters through their public setters.
            base.CopyTo(target);
            target.Sides = this.Sides;
            target.Radius = this.Radius;
            target.Height = this.Height;
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();
            Builder.Sides = Sides;
            Builder.Radius = Radius;
            Builder.Height = Height;
        }

        /// <summary>
        /// The mesh is always generated at Medium tessellation with a basic wireframe; any
        /// exception is shown in a failure dialog and not rethrown.
        /// </summary>
        protected override void UpdateMesh()
        {
            base.UpdateMesh();

            try
            {
                FrustumMesh.Create(this.Data.Mesh, Sides, Radius, Height, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
            }
            catch (Exception exception)
            {
                {
                    var fail = new DialogFailure(exception.Message);
                    fail.Open();
                    return;
                }
            }
        }
        /// <summary>
        /// Runs on every parameter change: marks the entity modified, then refreshes modulus, mesh
        /// and mesh alignment in that order.
        /// </summary>
        private void HandleParameterChanged(Object sender, EventArgs e)
        {
            Modified = true;

            this.UpdateModulus();
            this.UpdateMesh();
            this.UpdateMeshAlignment();
        }
        /// <summary>
        /// Builds a frustum with the given entity id only when the requested type is exactly
        /// Frustum, and yields null otherwise.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            var builder = Application.Instance.ModelingKernel.CreatePrimitiveFrustumBuilder();
            entity = (context.EntityType == typeof(Frustum)) ? new Frustum(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Frustum frustum)
            {
                // Manifests with a build below 2602 are read property by property in this fixed
                // order; later ones read the shared Primitive part first, then the three frustum
                // parameters, which is the order Serialize writes.
                if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(frustum.LateralAlignmentProperty);
                    context.Deserialize(frustum.HorizontalAlignmentProperty);
                    context.Deserialize(frustum.VerticalAlignmentProperty);
                    context.Deserialize(frustum.DataProperty);
                    context.Deserialize(frustum.PositionProperty);
                    context.Deserialize(frustum.RotationProperty);
                    context.Deserialize(frustum.ScaleProperty);
                    context.Deserialize(frustum.FilletProperty);
                    context.Deserialize(frustum.SidesProperty);
                    context.Deserialize(frustum.RadiusProperty);
                    context.Deserialize(frustum.HeightProperty);
                }
                else
                {
                    Primitive.Deserialize(context, frustum);
                    context.Deserialize(frustum.SidesProperty);
                    context.Deserialize(frustum.RadiusProperty);
                    context.Deserialize(frustum.HeightProperty);
                }

            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            // Attaches the frustum to the workspace found in the environment, then converts its
            // shape into its mesh and blocks until the conversion task finishes.
            if (entity is Frustum frustum)
            {
                context.Environment.TryFind<ProjectWorkspace>(out var workspace);
                var workspaceList = new EntityList() { workspace };
                frustum.Initialize(workspaceList);

                IModelConverter conv = Application.Instance.ModelingKernel.CreateModelConverter();
                conv.Shape = frustum.Data.Shape;
                conv.Mesh = frustum.Data.Mesh;
                var task = conv.ShapeToMesh();
                task.Execute();
                task.Await();
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Frustum frustum)
            {
                // The write order must stay in step with the newer branch of Deserialize.
                Primitive.Serialize(context, frustum);
                context.Serialize(frustum.SidesProperty);
                context.Serialize(frustum.RadiusProperty);
                context.Serialize(frustum.HeightProperty);
            }
        }

        public static Frustum Create(ProjectData data, ProjectWorkspace workspace)
        {
            var builder = Application.Instance.ModelingKernel.CreatePrimitiveFrustumBuilder();
            var frustum = new Frustum(builder);

            // The project's frustum counter is incremented before use, so a counter at 2 yields
            // the name "Frustum 3".
            frustum.Name = string.Format("{0} {1}", "Frustum", ++data.PrimitiveFrustumCount);

            var workspaceList = new EntityList() { workspace };
            frustum.Initialize(workspaceList);

            data.AddModel(frustum);
            return frustum;
        }

        /// <summary>
        /// New frustums get a fresh id, while the other constructor takes a given id during entity
        /// construction.
        /// </summary>
        private Frustum(FrustumBuilder builder)
                : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        private Frustum(UniqueId id, FrustumBuilder builder)
                : base(id, builder)
        {
            // Sides is clamped to 3..8, so 12 becomes 8, and radius and height are clamped to be
            // non-negative; the defaults are 3 sides, radii 10 and 5, and height 30.
            SidesProperty = new PropertyNatural() { Caption = Format.Caption("Sides"), Coercion = n => Function.Clamp(n, 3, 8) };
            SidesProperty.Value = 3;
            this.AddFeature(SidesProperty);

            RadiusProperty = new PropertyReal2() { Caption = Format.Caption("Radius"), Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue) };
            RadiusProperty.Value = new Real2(10.0, 5);
            this.AddFeature(RadiusProperty);

            HeightProperty = new PropertyReal() { Caption = Format.Caption("Height"), Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue) };
            HeightProperty.Value = 30.0;
            this.AddFeature(HeightProperty);

            // The first mesh is built directly, before the change handlers are attached, so
            // assigning the defaults above does not trigger HandleParameterChanged.
            this.UpdateModulus();
            this.UpdateMesh();

            SidesProperty.ValueChanged += HandleParameterChanged;
            RadiusProperty.ValueChanged += HandleParameterChanged;
            HeightProperty.ValueChanged += HandleParameterChanged;
        }
    }
}
