using System;
using System.Linq;

using Vector2 = Ixbera.Base.Math.Real2;
using Vector3 = Ixbera.Base.Math.Real3;
using Vector4 = Ixbera.Base.Math.Real4;
using Matrix3 = Ixbera.Base.Math.Real3x3;
using Matrix4 = Ixbera.Base.Math.Real4x4;
using Color = Ixbera.Base.Color;
using UniqueId = Ixbera.Base.UniqueId;

using Ixbera.Main.Data;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;

namespace Ixbera.Main.Design
{
    // NOTE: An actor is characterized by its behavior (which defines what actions
    // it may trigger and how it responds to events) and the access scope to the
    // environment state (which workspace it operates on). A domain is the actor
    // that operates on the project data with respect to the active workspace.
    /// <summary>
    /// A subdomain is the element of the application that introduces various 
    /// domain specific manipulations of the project state, representing a _slice_ 
    /// of domain functionality.
    /// </summary>
    public abstract class Subdomain : PresentableEntity
    {
        /// <summary>
        /// Created in OnInitialize; null until then.
        /// </summary>
        public IFaceTree Faces { get; private set; }

        public IDomain Domain
        {
            // Any entity that is not an IDomain reads as null.
            get { return DomainProperty.Value as IDomain; }
            set { DomainProperty.Value = value; }
        }

        public Vector3 Position
        {
            get { return PositionProperty.Value; }
            // Only the subdomain or a subclass sets it; the property is hidden and not editable.
            protected set { PositionProperty.Value = value; }
        }

        /// <summary>
        /// The sketch gizmo that participates in this domain.
        /// </summary>
        public SketchGizmo Sketch
        {
            get { return SketchProperty.Value as SketchGizmo; }
            // Assigned once in OnInitialize; null before that.
            private set { SketchProperty.Value = value; }
        }

        /// <summary>
        /// The model gizmo that participates in this domain.
        /// </summary>
        public ModelGizmo Model
        {
            get { return ModelProperty.Value as ModelGizmo; }
            private set { ModelProperty.Value = value; }
        }

        /// <summary>
        /// The dummy gizmo that participates in this domain.
        /// </summary>
        /// <remarks>
        /// The dummy is handled by the control elements.
        /// </remarks>
        public DummyGizmo Dummy
        {
            get { return DummyProperty.Value as DummyGizmo; }
            private set { DummyProperty.Value = value; }
        }

        /// <remarks>
        /// This property shall be used with extreme care.
        /// </remarks>
        public bool Modified
        {
            // New subdomains start as modified, because the property defaults to true.
            get { return ModifiedProperty.Boolean; }
            set { ModifiedProperty.Boolean = value; }
        }

        /// <summary>
        /// The base domain excluding the halo margin. Note that the base domain 
        /// can be empty.
        /// </summary>
        /// <remarks>
        /// This property identifies a particular domain (casting or molding).
        /// </remarks>
        public IPropertyEntity DomainProperty { get; }

        public IPropertyReal3 PositionProperty { get; }

        /// <summary>
        /// The sketch includes the entire halo (base voxels and halo).
        /// </summary>
        public IPropertyEntity SketchProperty { get; }

        /// <summary>
        /// The in-world model.
        /// </summary>
        public IPropertyEntity ModelProperty { get; }

        /// <summary>
        /// The translation gizmo visible in the _work_ trait.
        /// </summary>
        public IPropertyEntity DummyProperty { get; }

        /// <summary>
        /// Indicates whether the domain has been modified.
        /// </summary>
        /// <remarks>
        /// This property shall be used with extreme care.
        /// </remarks>
        public IPropertyLogical ModifiedProperty { get; }

        /// <summary>
        /// Indicates whether this domain casts
        /// </summary>
        public abstract bool IsCasting { get; }

        /// <summary>
        /// Indicates whether this domain molds
        /// </summary>
        public abstract bool IsMolding { get; }

        /// <summary>
        /// Impugns the entire domain.
        /// </summary>
        public void Touch()
        {
            // Setting true makes HandleModifiedChanged pass the flag to the sketch, model and
            // dummy.
            Modified = true;
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            // Base initialization runs first, so the gizmos are created on an initialized entity.
            base.OnInitialize(dependencies);

            // Obtain the parent workspaces.
            var designModeComponent = dependencies
                .Filter<ProjectWorkspace>()
                .FirstOrDefault() ?? throw
                new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: " +
                    $"Missing dependency ({typeof(ProjectWorkspace)}).");

            // Configure the subcomponents.
            //
            Faces = Application.Instance.DataProvider.CreateFaceTree();
            //
            Model = new ModelGizmo(this);
            // The model goes under the workspace models, while the sketch and dummy go under its
            // gizmos.
            Model.Parent = designModeComponent.Models;
            //
            Sketch = new SketchGizmo(this);
            Sketch.Parent = designModeComponent.Gizmos;
            //
            Dummy = new DummyGizmo(this);
            Dummy.Parent = designModeComponent.Gizmos;

            // Subscribe the events.
            SubscribeEvents();
            // The gizmos exist only from this point, so the tint is applied here and not in the
            // constructor; with no domain it falls back to white.
            UpdateDomainTint();
        }

        protected override void OnDestroy()
        {
            // Handlers are removed first so clearing Domain below does not fire
            // HandleDomainChanged on a half-torn-down subdomain.
            UnsubscribeEvents();

            Model.Mesh = null;
            Model.Parent = null;

            Sketch.Mesh = null;
            Sketch.Parent = null;

            Dummy.Mesh = null;
            Dummy.Parent = null;

            Domain = null;
            // Detach runs after the domain link is cleared and before base teardown.
            Application.Instance.ProjectManager.CurrentData.Data.Detach(this);

            base.OnDestroy();
        }

        public static void CopyProperties(Subdomain source, Subdomain target)
        {
            // Only the domain link is copied; the position, gizmos and modified flag stay with the
            // target.
            target.Domain = source.Domain;
        }

        private void SubscribeEvents()
        {
            DomainProperty.ValueChanged += HandleDomainChanged;
            ModifiedProperty.ValueChanged += HandleModifiedChanged;
            // Handles a domain that was already set before OnInitialize; later changes go through
            // HandleDomainChanged.
            if (Domain != null)
                SubscribeDomainEvents(Domain);
        }

        private void UnsubscribeEvents()
        {
            DomainProperty.ValueChanged -= HandleDomainChanged;
            ModifiedProperty.ValueChanged -= HandleModifiedChanged;
            if (Domain != null)
                UnsubscribeDomainEvents(Domain);
        }

        private void SubscribeDomainEvents(IDomain currentDomain)
        {
            currentDomain.DisplayColorProperty.ValueChanged += HandleDomainTintChanged;
            currentDomain.MaterialProperty.ValueChanged += HandleDomainMaterialChanged;
        }

        private void UnsubscribeDomainEvents(IDomain previousDomain)
        {
            previousDomain.DisplayColorProperty.ValueChanged -= HandleDomainTintChanged;
            previousDomain.MaterialProperty.ValueChanged -= HandleDomainMaterialChanged;
        }

        private void UpdateDomainTint()
        {
            // A null domain falls back to white for both the sketch and the model.
            Sketch.UpdateTint(Domain?.DisplayColor ?? Color.White);
            Model.UpdateTint(Domain?.DisplayColor ?? Color.White);
        }

        private void HandleDomainChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            // The old domain's color and material handlers are removed before the new one's are
            // added, so each domain holds at most one set from this subdomain.
            if (e.PreviousValue is IDomain previousDomain)
                UnsubscribeDomainEvents(previousDomain);
            if (e.CurrentValue is IDomain currentDomain)
                SubscribeDomainEvents(currentDomain);
            UpdateDomainTint();
        }

        private void HandleDomainTintChanged(object sender, ValueChangedArgs<Color> e)
        {
            UpdateDomainTint();
        }

        private void HandleDomainMaterialChanged(object sender, ValueChangedArgs<IEntity> e)
        {
        }

        // NOTE: Propagates the impugn further down the tree.
        private void HandleModifiedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // Only a change to true is passed down; clearing the flag leaves the children's flags
            // as they are.
            if (e.CurrentValue == Logical.True)
            {
                Sketch.Modified = true;
                Model.Modified = true;
                Dummy.Modified = true;
            }
        }

        /// <summary>
        /// Deserialize this entity.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Obtain the actual instance.
            if (entity is Subdomain subdomain && context.Manifest.Version.Build > 2067)
            {
                // @note: All properties from version 2067 and above are flagged as unlisted.

                // Process the unlisted fields.
                context.Deserialize(subdomain.DomainProperty);
            }
        }

        /// <summary>
        /// Serializes this entity.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // Serialize the unlisted fields.
            if (entity is Subdomain subdomain)
                context.Serialize(subdomain.DomainProperty);
        }

        public Subdomain(UniqueId id) : base(id)
        {
            // Configure the properties.
            //
            // @note: All properties from version 2067 and above are flagged as unlisted.
            var domainProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Domain"),
                Selector = new DomainSelector(),
                Unlinking = true
            };
            // AddFeature receives the same instance that the public property returns.
            AddFeature(DomainProperty = domainProperty);
            var positionProperty = new PropertyReal3()
            {
                Caption = Format.Caption("Position"),
                // @note: Once set it can't be changed anymore.
                Value = Vector3.Zero,
                Editable = false,
                Visible = false
            };
            AddFeature(PositionProperty = positionProperty);
            var modelProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Model"),
                Editable = false,
                Visible = false
            };
            AddFeature(ModelProperty = modelProperty);
            var sketchProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Sketch"),
                Editable = false,
                Visible = false
            };
            AddFeature(SketchProperty = sketchProperty);
            var dummyProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Dummy"),
                Editable = false,
                Visible = false
            };
            AddFeature(DummyProperty = dummyProperty);
            var modifiedProperty = new PropertyLogical()
            {
                Caption = Format.Caption("Modified"),
                Boolean = true,
                Editable = false,
                Visible = false
            };
            AddFeature(ModifiedProperty = modifiedProperty);
        }
    }
}
