/*
 * Models a vertical feeder on a vertex: shape, draft angle and fillet ratio settings are folded
 * into a head profile, and that profile is handed to a modeling-kernel builder. Instances come
 * from Create for new feeders, or from the construction, deserialization and initialization hooks
 * when loading; Serialize writes them back. Initializing subscribes change handlers that set
 * Modified, and OnDestroy removes them before base teardown. UpdateBuilder orients the head from
 * its normal and GravityVector, places it at the vertex, copies the settings into ProfileHead and
 * then assigns it to Builder.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Design.Patterns
{
    public class FeederVertical : Feeder
    {
        #region Property Builder

        /// <summary>
        /// Gets or sets the IFeederVerticalBuilder.
        /// </summary>
        /// <value>
        /// The IFeederVerticalBuilder.
        /// </value>
        public IFeederVerticalBuilder Builder
        {
            // The as-cast yields null when the stored builder is not an IFeederVerticalBuilder,
            // and UpdateBuilder dereferences the result without a check.
            get { return BuilderProperty.Value as IFeederVerticalBuilder; }
            private set { BuilderProperty.Value = value; }
        }

        #endregion Property Builder

        #region Property Profile

        /// <summary>
        /// Gets or sets the profile head.
        /// </summary>
        /// <value>
        /// The profile head.
        /// </value>
        public IProfileData ProfileHead
        {
            // Null unless the property holds an IProfileData; CopyProperties and UpdateBuilder
            // both dereference this value directly.
            get { return ProfileHeadProperty.Value as IProfileData; }
            set { ProfileHeadProperty.Value = value; }
        }

        /// <summary>
        /// Gets the profile head property.
        /// </summary>
        /// <value>
        /// The profile head property.
        /// </value>
        public IPropertyEntity ProfileHeadProperty { get; }

        #endregion Property Profile

        #region Property Shape

        /// <summary>
        /// Gets or sets the shape of the feeder.
        /// </summary>
        /// <value>
        /// The shape of the feeder.
        /// </value>
        public FeederVerticalShape Shape
        {
            // The enumeration property stores the shape as a ulong, so both accessors cast between
            // FeederVerticalShape and ulong.
            get { return (FeederVerticalShape)ShapeProperty.Value; }
            set { ShapeProperty.Value = (ulong)value; }
        }

        /// <summary>
        /// Gets the feeder shape property.
        /// </summary>
        /// <value>
        /// The feeder shape property.
        /// </value>
        public IPropertyEnumeration ShapeProperty { get; }

        #endregion Property Shape

        #region Property DraftAngle

        /// <summary>
        /// Gets or sets the draft angle.
        /// </summary>
        /// <value>
        /// The draft angle.
        /// </value>
        public double DraftAngle
        {
            // Values pass through DraftAngleProperty, whose coercion, set in the constructor,
            // clamps to the range 0 to 45 degrees.
            get { return DraftAngleProperty.Value; }
            set { DraftAngleProperty.Value = value; }
        }

        /// <summary>
        /// Gets the draft angle property.
        /// </summary>
        /// <value>
        /// The draft angle property.
        /// </value>
        public IPropertyReal DraftAngleProperty { get; }

        #endregion Property DraftAngle

        #region Property FilletRatio

        /// <summary>
        /// Gets or sets the side fillet ratio.
        /// </summary>
        /// <value>
        /// The side fillet ratio.
        /// </value>
        public Real2 FilletRatio
        {
            get { return FilletRatioProperty.Value; }
            set { FilletRatioProperty.Value = value; }
        }

        /// <summary>
        /// Gets the side fillet ratio property.
        /// </summary>
        /// <value>
        /// The side fillet ratio property.
        /// </value>
        public IPropertyReal2 FilletRatioProperty { get; }

        #endregion Property FilletRatio

        /// <summary>
        /// Create a new instance of the <see cref="FeederVertical"/> class.
        /// </summary>
        /// <returns>Returns a new instance of the <see cref="FeederVertical"/> class.</returns>
        public static FeederVertical Create(
            ProjectWorkspace workspace,
            ProjectData data,
            Vertex vertex)
        {
            // The new feeder gets a fresh kernel builder, the project's default casting domain and
            // the given vertex. It is initialized with the workspace as its only dependency and
            // then attached to the project data.
            var feeder = new FeederVertical(Application.Instance.ModelingKernel.CreateFeederVerticalBuilder())
            {
                Domain = data.DefaultCastingDomain,
                Vertex = vertex
            };
            feeder.Initialize(new EntityList { workspace });
            data.Attach(feeder);
            return feeder;
        }

        /// <summary>
        /// Turns off auto-assign on the target vertex and destroys any link already on it before
        /// creating the copy, so the clone is the link that remains on that vertex.
        /// </summary>
        public override Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
        {
            vertex.AutoAssign = false;
            vertex.Link?.Destroy();

            var feeder = Create(workspace, data, vertex);
            CopyProperties(this, feeder);
            return feeder;
        }

        /// <summary>
        /// Copies the base Feeder settings first. ProfileHead values are copied into the target's
        /// existing profile object, so the two feeders do not share a profile reference.
        /// </summary>
        public static void CopyProperties(FeederVertical source, FeederVertical target)
        {
            Feeder.CopyProperties(source, target);
            source.ProfileHead.CopyPropertiesTo(target.ProfileHead);
            target.Shape = source.Shape;
            target.DraftAngle = source.DraftAngle;
            target.FilletRatio = source.FilletRatio;
        }

        /// <summary>
        /// Handlers are attached only after base initialization, so property changes before
        /// Initialize do not set Modified.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            SubscribeEvents();
        }

        /// <summary>
        /// Unsubscribes first, mirroring OnInitialize, so teardown in the base cannot trigger these
        /// handlers.
        /// </summary>
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            var normal = ProfileHead.Normal;
            // Read as cross products, n × (g × n) equals g(n·n) − n(n·g), which is the part of
            // gravity lying in the head plane. For example, n = (1,0,0) and g = (0,0,−1) give
            // (0,0,−1). If the normal is parallel to gravity, the tangent is the zero vector.
            var tangent = Function.ProductCross(normal, Function.ProductCross(GravityVector, normal));
            ProfileHead.Tangent = tangent;
            ProfileHead.Position = Vertex.Position;

            // Circular maps to ProfileShape.Circular; any other FeederVerticalShape value falls
            // back to Compact.
            var profileShape = ProfileShape.Compact;
            if (Shape == FeederVerticalShape.Circular)
            {
                profileShape = ProfileShape.Circular;

            }
            else
            {
                profileShape = ProfileShape.Compact;
            }

            ProfileHead.Shape = profileShape;
            // PartingRatio comes from the base Feeder and is not stored on this class.
            ProfileHead.PartingRatio = PartingRatio;
            // The single draft angle is applied to both components, so the default of 15 becomes
            // (15, 15).
            ProfileHead.DraftAngle = new Real2(DraftAngle, DraftAngle);
            ProfileHead.FilletRatio = FilletRatio;

            // Assigned last, so the builder receives the profile after every field above has been
            // set.
            Builder.ProfileHead = ProfileHead;
        }

        private void SubscribeEvents()
        {
            // Shape has two handlers; every subscribed change marks the feeder Modified.
            ShapeProperty.ValueChanged += HandlePropertyChanged;
            ShapeProperty.ValueChanged += HandleShapeChanged;
            DraftAngleProperty.ValueChanged += HandlePropertyChanged;
            FilletRatioProperty.ValueChanged += HandlePropertyChanged;
        }


        /// <summary>
        /// Must remove exactly the handlers SubscribeEvents adds, or a destroyed feeder stays
        /// referenced by its own properties.
        /// </summary>
        private void UnsubscribeEvents()
        {
            ShapeProperty.ValueChanged -= HandlePropertyChanged;
            ShapeProperty.ValueChanged -= HandleShapeChanged;
            DraftAngleProperty.ValueChanged -= HandlePropertyChanged;
            FilletRatioProperty.ValueChanged -= HandlePropertyChanged;
        }





        private void HandleShapeChanged(object sender, EventArgs e)
        {
            _ = Shape;
        }

        private void HandlePropertyChanged(object sender, EventArgs e)
        {
            Modified = true;
        }

        /// <summary>
        /// Does nothing when no project is loaded; otherwise it marks every interface found for
        /// this feeder in the current data, and then the feeder itself, as modified.
        /// </summary>
        private void HandleModulOfFeedingDomainPropertyChanged(object sender, EventArgs e)
        {
            var data = Application.Instance.ProjectManager.CurrentData;
            if (data == null)
            {
                return;
            }

            foreach (var i in data.Data.FindInterfaces(this))
            {
                i.Modified = true;
            }
            Modified = true;
        }


        /// <summary>
        /// Builds an entity only when the requested type is exactly FeederVertical, and uses the
        /// persisted id. For any other type the entity is null, although a kernel builder has
        /// already been created.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            var builder = Application.Instance.ModelingKernel.CreateFeederVerticalBuilder();
            entity =
                context.EntityType == typeof(FeederVertical)
                ? new FeederVertical(context.EntityId, builder)
                : null;
        }

        /// <summary>
        /// Base Feeder data is read first, then the four properties in the same order Serialize
        /// writes them.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Feeder.Deserialize(context, entity);

            if (entity is FeederVertical feeder)
            {
                context.Deserialize(feeder.ProfileHeadProperty);
                context.Deserialize(feeder.ShapeProperty);
                context.Deserialize(feeder.DraftAngleProperty);
                context.Deserialize(feeder.FilletRatioProperty);
            }
        }

        /// <summary>
        /// Matches Create by passing the workspace found in the environment as the single
        /// dependency of Initialize.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is FeederVertical feeder)
            {
                context.Environment.TryFind(out ProjectWorkspace workspace);
                var dependencies = new EntityList { workspace };
                feeder.Initialize(dependencies);
            }
        }

        /// <summary>
        /// The property order here must stay aligned with Deserialize.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Feeder.Serialize(context, entity);

            if (entity is FeederVertical feeder)
            {
                context.Serialize(feeder.ProfileHeadProperty);
                context.Serialize(feeder.ShapeProperty);
                context.Serialize(feeder.DraftAngleProperty);
                context.Serialize(feeder.FilletRatioProperty);
            }
        }

        /// <summary>
        /// The offset is PartModulus × HeadModulusFactor × 50. For example, 2.0 × 1.5 × 5 × 10
        /// gives 150. A product close to zero returns exactly 0.0.
        /// </summary>
        public override double GetOffset(Profile ifac)
        {
            var sigma = PartModulus * HeadModulusFactor * 5.0 * 10.0;
            if(!Function.IsApproxZero(sigma))
            return 1.0 * sigma;

            return 0.0;
        }

        /// <summary>
        /// Used by Create; each new feeder gets a fresh PRNG-based id, while loading goes through
        /// the id-taking overload.
        /// </summary>
        private FeederVertical(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }
        /// <summary>
        /// Sets the glyph, a HeightRatio of 25, and each property with its defaults. Every property
        /// is registered through AddFeature.
        /// </summary>
        private FeederVertical(UniqueId id, IPatternBuilder builder) : base(id, builder)
        {
            
            Glyph = GlyphType.DesignFeederSideTrapezoid;
            HeightRatio = 25.0;
            // Holds a new kernel profile; it is hidden and not mutable, so the object is updated
            // in place rather than replaced.
            ProfileHeadProperty = new PropertyEntity
            {
                Caption = Text.Format.Caption(nameof(ProfileHead)),
                Value = Application.Instance.ModelingKernel.CreateProfileData(),
                Editable = true,
                Mutable = false,
                Visible = false
            };
            AddFeature(ProfileHeadProperty);

            // New feeders start with the Compact shape.
            ShapeProperty = new PropertyEnumeration
            {
                Caption = "Shape",
                Type = typeof(FeederVerticalShape),
                Value = (ulong)FeederVerticalShape.Compact,
            };
            AddFeature(ShapeProperty);
            
            // Defaults to 15 degrees; the coercion keeps values between 0 and 45.
            DraftAngleProperty = new PropertyReal
            {
                Caption = nameof(DraftAngle),
                Value = 15,
                Coercion = x => Function.Clamp(x, 0.0, 45.0),
                Unit = "deg"
            };
            AddFeature(DraftAngleProperty);

            // Defaults to 20% on both axes, clamped to the range 0 to 100.
            FilletRatioProperty = new PropertyReal2
            {
                Caption = nameof(FilletRatio),
                Value = new Real2(20.0, 20.0),
                Coercion = x => Function.Clamp(x, 0.0, 100.00),
                Unit = "%"
            };
            AddFeature(FilletRatioProperty);
        }

        /// <summary>
        /// A single static icon shared by all vertical feeders.
        /// </summary>
        public static InteractiveIcon Icon { get; } = new Main.Binding.RenderIcon("DesignFeederSideTrapezoid");
    }
}
