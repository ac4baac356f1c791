/*
 * Abstract base for casting pattern subdomains; an IPatternBuilder generates the geometry. The
 * model, sketch and dummy outputs are each rebuilt only while their Modified flag is set, and the
 * flag is cleared afterwards. UpdateModel and UpdateSketch have the builder rebuild, convert its
 * shape into the shared mesh synchronously, then refresh the face list or the sketch collider.
 * Changing the gravity vector or fillet increment only marks the pattern modified, and
 * UpdateProperties later lets subclasses refresh the builder. OnInitialize links the builder's
 * meshes and subscribes to those changes; OnDestroy undoes the subscriptions.
 */
namespace Ixbera.Main.Design
{
    using System.Collections.Generic;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Base.Physics;
    using static Ixbera.Base.Physics.ColliderMesh;
    using Ixbera.Base.Text;
    using Ixbera.Main.Cascade;
    using Ixbera.Main.Data;

    public abstract class Pattern : Subdomain
    {

        public IPatternBuilder Builder
        {
            get => BuilderProperty.Value as IPatternBuilder;
            protected set => BuilderProperty.Value = value;
        }

        public IPropertyEntity BuilderProperty { get; }

        public Real3 GravityVector
        {
            get => GravityVectorProperty.Value;
            set => GravityVectorProperty.Value = value;
        }

        public IPropertyReal3 GravityVectorProperty { get; }

        public double FilletIncrement
        {
            get => FilletIncrementProperty.Value;
            set => FilletIncrementProperty.Value = value;
        }

        public IPropertyReal FilletIncrementProperty { get; }

        public override bool IsCasting => true;

        public override bool IsMolding => false;

        public void UpdateModel()
        {
            // Does nothing unless the model was marked modified.
            if (this.Model.Modified)
            {
                // The builder rebuilds first so its shape is current before conversion.
                this.Builder.UpdateModel();
                if (this.Model.Mesh != null)
                {
                    IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                    converter.Shape = this.Builder.Model.Shape;
                    converter.Mesh = this.Model.Mesh;
                    // Execute followed by Await makes the conversion synchronous, so preprocessing
                    // below always reads a finished mesh.
                    ITask task = converter.ShapeToMesh();
                    task.Execute();
                    task.Await();

                    // Cleared first so faces from earlier builds do not pile up.
                    this.Faces.Clear();
                    Application.Instance.ComputationModule.MeshPreprocessing(this.Faces, this.Model.Mesh, this.Model.Transform.Matrix);
                }

                // Cleared only after every step succeeds; if one throws, the flag stays set and
                // the next call retries.
                this.Model.Modified = false;

                // For feeders, the builder's modulus and head volume are copied after each
                // rebuild, but only when the builder implements IFeederBuilder.
                if (this as Patterns.Feeder is Patterns.Feeder feeder)
                {
                    if (this.Builder as IFeederBuilder is IFeederBuilder feederBuilder)
                    {
                        feeder.ActualModulus = feederBuilder.ActualModulus;
                        feeder.HeadVolume = feederBuilder.HeadVolume;
                    }
                }
            }
        }

        public void UpdateSketch()
        {
            if (this.Sketch.Modified)
            {
                this.Builder.UpdateSketch();
                if (this.Sketch.Mesh != null)
                {
                    IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                    converter.Shape = this.Builder.Sketch.Shape;
                    converter.Mesh = this.Sketch.Mesh;
                    ITask task = converter.ShapeToMesh();
                    task.Execute();
                    task.Await();
                }

                // Runs even without a mesh; in that case the collider becomes empty.
                this.UpdateColliderMesh(false);

                this.Sketch.Modified = false;
            }
        }

        public void UpdateDummy()
        {
            if (this.Dummy.Modified)
            {
                // Empty in this class; subclasses supply the dummy geometry, and
                // UpdateColliderMesh(true) does nothing in this class.
                this.BuildDummy();

                this.UpdateColliderMesh(true);

                this.Dummy.Modified = false;
            }
        }

        public void UpdateProperties()
        {
            if (this.Modified)
            {
                // The subclass pushes its settings into the builder before the builder recomputes
                // its properties.
                this.UpdateBuilder();
                this.Builder.UpdateProperties();
                this.Modified = false;
            }
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // The model and sketch share the builder's mesh objects, so converters writing to
            // these meshes fill the builder's meshes too.
            this.Model.Mesh = this.Builder.Model.Mesh;
            this.Sketch.Mesh = this.Builder.Sketch.Mesh;

            this.SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            this.UnsubscribeEvents();

            this.Builder = null;

            base.OnDestroy();
        }

        protected virtual void UpdateBuilder()
        {

        }

        protected virtual void BuildDummy()
        {

        }

        /// <summary>
        /// Only the sketch collider is handled here; a dummy request is ignored unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual void UpdateColliderMesh(bool dummy)
        {
            if (!dummy)
            {
                if (this.Sketch.Mesh != null)
                {
                    // One facet per surface triangle, with each corner looked up by vertex index;
                    // the count is narrowed to int only for the list capacity.
                    ulong n = this.Sketch.Mesh.SurfaceTriangleCount;
                    var facets = new List<Facet>((int)n);
                    for (ulong i = 0; i < n; i++)
                    {
                        Natural3 triangle = this.Sketch.Mesh.GetSurfaceTriangle(i);
                        Real3 v1 = this.Sketch.Mesh.GetVertexPosition(triangle.N1);
                        Real3 v2 = this.Sketch.Mesh.GetVertexPosition(triangle.N2);
                        Real3 v3 = this.Sketch.Mesh.GetVertexPosition(triangle.N3);
                        var facet = new Facet(v1, v2, v3);
                        facets.Add(facet);
                    }

                    this.Sketch.Collider = new ColliderMesh(facets);
                }
                else
                {
                    // An empty collider replaces any old one, so a removed mesh leaves nothing
                    // hittable behind.
                    this.Sketch.Collider = new ColliderMesh(new List<Facet>());
                }
            }
        }

        private void SubscribeEvents()
        {
            this.FilletIncrementProperty.ValueChanged += this.HandleFilletIncrementChanged;
            this.GravityVectorProperty.ValueChanged += this.HandleGravityDirectionChanged;
        }

        private void UnsubscribeEvents()
        {
            this.FilletIncrementProperty.ValueChanged -= this.HandleFilletIncrementChanged;
            this.GravityVectorProperty.ValueChanged -= this.HandleGravityDirectionChanged;
        }

        /// <summary>
        /// Only flags the change; the builder is updated on the next UpdateProperties.
        /// </summary>
        private void HandleFilletIncrementChanged(object sender, ValueChangedArgs<double> e)
        {
            this.Modified = true;
        }

        private void HandleGravityDirectionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            this.Modified = true;
        }

        /// <summary>
        /// Delegates to Subdomain; this class adds nothing of its own to persistence.
        /// </summary>
        [EntityDeserialization]
        public new static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Subdomain.Deserialize(context, entity);
        }

        [EntitySerialization]
        public new static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Subdomain.Serialize(context, entity);
        }

        public Pattern(UniqueId id, IPatternBuilder builder)
            : base(id)
        {
            IPropertyEntity builderProperty = BuilderProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Builder"),
                Value = builder,
                Editable = false,
                Visible = false
            };
            this.AddFeature(builderProperty);

            IPropertyReal3 gravityVectorProperty = GravityVectorProperty = new PropertyReal3()
            {
                Caption = Format.Caption("GravityVector"),
                Value = Real3.NegativeX3,
                Visible = false,
                Editable = false
            };
            this.AddFeature(gravityVectorProperty);

            IPropertyReal filletIncrementProperty = FilletIncrementProperty = new PropertyReal
            {
                Caption = "FilletIncrement",
                Value = 0.5,
                Coercion = x => x > 0 ? x : 0,
                Unit = "mm",
                Visible = false,
                Editable = false
            };
            this.AddFeature(filletIncrementProperty);
        }
    }
}
