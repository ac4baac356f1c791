/*
 * Describes one feeding zone of a project: a point in space tied to a Subdomain feeder, with
 * volume and modulus figures and an Annotation that shows its name, modulus and volume deficit.
 * The constructor adds every value as a bindable property with its own coercion rule. OnInitialize
 * creates the Annotation and keeps it current through event handlers, and OnDestroy undoes this in
 * reverse. The static attribute-marked methods build, load, initialize and save instances for the
 * persistence layer, and Create(Project) makes a new numbered zone and adds it to the project's
 * data.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using System;
using System.ComponentModel;
using System.Linq;

namespace Ixbera.Main.Design
{
    public sealed class FeedingZone : PresentableEntity
    {
        public bool Marked
        {
            get => MarkedProperty.Boolean;
            set => MarkedProperty.Boolean = value;
        }

        public bool Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        public Ixbera.Base.Math.Real3 Position
        {
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }

        public double LocalModulus
        {
            get => LocalModulusProperty.Value;
            set => LocalModulusProperty.Value = value;
        }

        public double VolumeShare
        {
            get => VolumeShareProperty.Value;
            set => VolumeShareProperty.Value = value;
        }

        public double PartialVolume
        {
            get => PartialVolumeProperty.Value;
            set => PartialVolumeProperty.Value = value;
        }

        public double VolumeDeficit
        {
            get => VolumeDeficitProperty.Value;
            set => VolumeDeficitProperty.Value = value;
        }

        public Subdomain Feeder
        {
            // Yields null when the property holds no entity or an entity that is not a Subdomain.
            get => FeederProperty.Value as Subdomain;
            set => FeederProperty.Value = value;
        }

        public double Compensation
        {
            get => CompensationProperty.Value;
            set => CompensationProperty.Value = value;
        }

        public IPropertyLogical MarkedProperty { get; }

        public IPropertyLogical VisibleProperty { get; }

        public IPropertyReal3 PositionProperty { get; }

        public IPropertyReal LocalModulusProperty { get; }

        public IPropertyReal VolumeShareProperty { get; }

        public IPropertyReal PartialVolumeProperty { get; }

        public IPropertyReal VolumeDeficitProperty { get; }

        public IPropertyEntity FeederProperty { get; }

        public IPropertyReal CompensationProperty { get; }

        /// <summary>
        /// Created in OnInitialize and cleared in OnDestroy, so it is null before initialization
        /// and after destruction.
        /// </summary>
        private Annotation Annotation { get; set; }

        #region ViewModel

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // ProjectWorkspace:
            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault() ??
                throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: " + "Missing dependency (ProjectWorkspace.");

            // Annotation:
            Annotation = new Annotation();
            Annotation.Name = Name;
            Annotation.Initialize(new EntityList()
            {
                workspace
            });
            // Position and visibility reach the Annotation through these source links, so no
            // handler below watches them.
            Annotation.PositionProperty.Source = PositionProperty;
            Annotation.VisibleProperty.Source = VisibleProperty;
            Annotation.Spacing = new Ixbera.Base.Math.Real2(-0.5, 1.0);
            // Fills the comment text once, since the handlers registered next only react to later
            // changes.
            UpdateAnnotation();

            // Event handlers:
            PropertyChanged += HandlePropertyChanged;
            // Modulus and deficit appear in the Annotation comment, so any change to either
            // rebuilds it.
            LocalModulusProperty.ValueChanged += HandlePropertyValueChanged;
            VolumeDeficitProperty.ValueChanged += HandlePropertyValueChanged;
        }

        protected override void OnDestroy()
        {
            // Annotation:
            Annotation.PositionProperty.Source = null;
            // The sources are unlinked before Destroy, so the destroyed Annotation no longer
            // points at this zone's properties.
            Annotation.VisibleProperty.Source = null;
            Annotation.Destroy();
            Annotation = null;

            // Event handlers:
            PropertyChanged -= HandlePropertyChanged;
            LocalModulusProperty.ValueChanged -= HandlePropertyValueChanged;
            VolumeDeficitProperty.ValueChanged -= HandlePropertyValueChanged;

            base.OnDestroy();
        }

        private void UpdateAnnotation()
        {
            Annotation.Name = Name;
            Annotation.Visible = Visible;
            // The modulus shows two decimals and the deficit none: LocalModulus 1.234 and
            // VolumeDeficit 152.6 give "M = 1.23 cm" and "∆V = 153 cm³".
            Annotation.Comment = $"{Name}\n" + $"M = {LocalModulus:F2} cm\n" + $"∆V = {VolumeDeficit:F0} cm³";
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Name change matters here; other values reach the Annotation through the
            // source links or the ValueChanged handlers.
            if (e.PropertyName == nameof(Name))
            {
                UpdateAnnotation();
            }
        }

        private void HandlePropertyValueChanged(object sender, EventArgs e)
        {
            UpdateAnnotation();
        }

        #endregion ViewModel

        #region PersistentObject

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Leaves entity null when the requested type is not FeedingZone; the id from the
            // context is kept instead of a new random one.
            entity = context.EntityType == typeof(FeedingZone) ? new FeedingZone(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is FeedingZone resource)
            {
                // Reads the same four properties, in the same order, that Serialize writes;
                // Marked, Visible, PartialVolume, VolumeDeficit and Compensation keep their
                // constructor defaults after loading.
                context.Deserialize(resource.PositionProperty);
                context.Deserialize(resource.LocalModulusProperty);
                context.Deserialize(resource.VolumeShareProperty);
                context.Deserialize(resource.FeederProperty);
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is FeedingZone resource)
            {
                // Environment:
                context.Environment.TryFind(out ProjectWorkspace workspace);

                // Content:
                context.Content.TryFind(out ProjectData data);

                // Dependencies:
                var dependencies = new EntityList()
                    {
                        workspace,
                        data,
                    };

                resource.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is FeedingZone resource)
            {
                context.Serialize(resource.PositionProperty);
                context.Serialize(resource.LocalModulusProperty);
                context.Serialize(resource.VolumeShareProperty);
                context.Serialize(resource.FeederProperty);
            }
        }

        #endregion PersistentObject

        #region Methods

        public static FeedingZone Create(Project project)
        {
            // The counter is raised before it is used, so with FeedingZoneCount 3 the new zone is
            // named "Zone 4" and the count becomes 4.
            var entity = new FeedingZone()
            {
                Name = $"Zone {++project.Data.FeedingZoneCount}"
            };

            // Initialization:
            var dependencies = new EntityList()
            {
                project.Workspace,
                project.Data
            };

            entity.Initialize(dependencies);
            // The zone joins the project's list only after Initialize has built its Annotation and
            // handlers.
            project.Data.FeedingZones.Add(entity);

            return entity;
        }

        #endregion Methods

        #region Types

        /// <summary>
        /// New zones get a fresh id from a pseudo-random generator; loaded zones use the id
        /// constructor.
        /// </summary>
        private FeedingZone() :
            this(UniqueId.CreateFromPRNG())
        {
        }

        private FeedingZone(UniqueId id) :
            base(id)
        {
            // Marked and Visible are created with Visible = false on the property itself, while
            // the zone starts visible through Boolean = true.
            AddFeature(MarkedProperty = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(Marked)),
                GlyphFalse = GlyphType.ItemMarkedFalse,
                GlyphTrue = GlyphType.ItemMarkedTrue,
                Boolean = false,
                Visible = false,
            });

            AddFeature(VisibleProperty = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(Visible)),
                GlyphFalse = GlyphType.VisibilityFalse,
                GlyphTrue = GlyphType.VisibilityTrue,
                Boolean = true,
                Visible = false,
            });

            AddFeature(PositionProperty = new PropertyReal3()
            {
                Caption = Format.Caption(nameof(Position)),
                Value = Ixbera.Base.Math.Real3.Zero,
            });

            // Clamped to 0..100 percent, so 120 is stored as 100 and -5 as 0; the step actions
            // move it by one.
            AddFeature(VolumeShareProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(VolumeShare)),
                Value = 100,
                Coercion = x => Ixbera.Base.Math.Function.Clamp(x, min: 0, max: 100),
                Increment = x => x + 1,
                Decrement = x => x - 1,
                Precision = 0,
                Unit = "%",
            });

            // Negative input is raised to zero, e.g. -2 becomes 0, and there is no upper bound.
            AddFeature(LocalModulusProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(LocalModulus)),
                Value = 0,
                Coercion = x => Ixbera.Base.Math.Function.Max(x, 0),
                Precision = 1,
                Unit = "cm",
            });

            // Not editable, and like the deficit below it is never assigned in this class.
            AddFeature(PartialVolumeProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(PartialVolume)),
                Value = 0,
                Coercion = x => Ixbera.Base.Math.Function.Max(x, 0),
                Precision = 0,
                Unit = "cm³",
                Editable = false,
            });

            AddFeature(VolumeDeficitProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(VolumeDeficit)),
                Value = 0,
                Coercion = x => Ixbera.Base.Math.Function.Max(x, 0),
                Precision = 0,
                Unit = "cm³",
                Editable = false,
            });

            // Only Subdomain entities fit, the link may be cleared, and the selector starts with
            // an empty set of candidates.
            AddFeature(FeederProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Feeder)),
                Type = typeof(Subdomain),
                Unlinking = true,
                Selector = new FeederSelector(Enumerable.Empty<Subdomain>()),
            });

            // Shown as a whole-number percentage with a floor of zero.
            AddFeature(CompensationProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(Compensation)),
                Value = 0,
                Coercion = x => Ixbera.Base.Math.Function.Max(x, 0),
                Precision = 0,
                Unit = "%",
                Editable = false,
            });
        }

        #endregion Types
    }
}
