using System;
using System.Linq;
using System.Windows;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;

using Ixbera.Main.Binding;

namespace Ixbera.Main.Design.Patterns
{
    /// <summary>
    /// Representation for a end mold pattern.
    /// </summary>
    public class End : Link
    {
        #region Properties

        /// <summary>
        /// Shape property.
        /// </summary>
        public IPropertyEnumeration ShapeProperty { get; }

        /// <summary>
        /// The shape of end pattern.
        /// </summary>
        public EndShape Shape
        {
            get { return (EndShape)ShapeProperty.Value; }
            set { ShapeProperty.Value = (ulong)value; }
        }

        /// <summary>
        /// End-pattern-specific binding between builder and data model.
        /// </summary>
        private IEndBuilder Builder
        {
            get { return BuilderProperty.Value as IEndBuilder; }
            set { BuilderProperty.Value = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Cloning the specified link with new workspace, new project data and new vertex.
        /// </summary>
        /// <param name="workspace">Specified workspace.</param>
        /// <param name="data">Specified project data.</param>
        /// <param name="vertex">Specified vertex.</param>
        /// <returns>Cloned link.</returns>
        public override Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
        {
            // Automatic assignment is turned off and any existing link on the vertex is destroyed
            // so the vertex ends up with only the clone.
            vertex.AutoAssign = false;

            vertex.Link?.Destroy();

            End link = Create(workspace, data, vertex);

            // Setting Shape here raises the shape change handler, since the clone is already
            // initialized and subscribed.
            CopyProperties(this, link);

            return link;
        }

        /// <summary>
        /// Get offset of specific interface.
        /// </summary>
        /// <param name="ifac">Specific interface.</param>
        /// <returns>Offset from left.</returns>
        public override double GetOffset(Profile ifac)
        {
            // obtain data model
            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return 0.0;

            // obtain a indexable collection of profiles
            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            // An end takes exactly one profile; otherwise it contributes no offset.
            if (profiles.Length != 1)
                return 0.0;

            // profile of end link
            if (ifac == profiles[0])
            {
                // Shape value 0 with a compact, unset, circular or diamond profile uses the
                // draft-angle rule; every other case uses 20% of the diameter.
                if (Shape == 0)
                {
                    if (ifac.Data.Shape == ProfileShape.Compact || ifac.Data.Shape == 0 || ifac.Data.Shape == ProfileShape.Circular || ifac.Data.Shape == ProfileShape.Diamond)
                    {
                        // Draft angle is in degrees and converted to radians; the tangent gives
                        // one slope per profile axis.
                        Real2 orthogonalSlope = Function.Tan(profiles[0].Data.DraftAngle * (Math.PI / 180.0));
                        // Horizontal run of the draft over each height component.
                        double resultZero = orthogonalSlope.X1 * ifac.Data.Height.X1;
                        double resultOne = orthogonalSlope.X2 * ifac.Data.Height.X2;
                        double filletMax = (ifac.Data.FilletRadius.X1 > ifac.Data.FilletRadius.X2) ? ifac.Data.FilletRadius.X1 : ifac.Data.FilletRadius.X2;
                        // Each threshold adds 10% over the larger fillet radius. For example,
                        // slopes (0.1, 0.2), heights (10, 5) and fillet radii (2, 3) give 1 + 3.3
                        // = 4.3 and 1 + 3.3 = 4.3, so 4.3.
                        double threshold0 = resultZero + 1.1 * filletMax;
                        double threshold1 = resultOne + 1.1 * filletMax;
                        double threshold = (threshold0 > threshold1) ? threshold0 : threshold1;
                        // The offset is never below 1.0.
                        if (threshold > 1.0)
                            return threshold;
                        else
                            return 1.0;
                    }
                    else
                    {
                        // For example, a diameter of 8 gives 1.6, while a diameter of 4 gives 0.8,
                        // raised to the 1.0 minimum.
                        double offset = 0.2 * ifac.Data.Diameter;
                        offset = (offset > 1.0) ? offset : 1.0;
                        return offset;
                    }
                }
                else
                {
                    double offset = 0.2 * ifac.Data.Diameter;
                    offset = (offset > 1.0) ? offset : 1.0;
                    return offset;
                }
            }

            // The given profile is not this end's interface.
            throw new ArgumentException();
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Prepare end link and add event.
        /// </summary>
        /// <param name="dependencies"></param>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            SubscribeEvents();
        }

        /// <summary>
        /// Delete end link and remove event.
        /// </summary>
        protected override void OnDestroy()
        {
            // Unsubscribing before the base teardown keeps shape changes from marking a destroyed
            // link as modified.
            UnsubscribeEvents();

            base.OnDestroy();
        }

        /// <summary>
        /// Update and change properties of end builder from end link.
        /// </summary>
        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // obtain data model
            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return;

            // out render node
            Builder.Profile = null;

            // obtain a indexable collection of profiles
            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            if (profiles.Length != 1)
                return;

            Builder.Profile = profiles[0].Data;

            Builder.Shape = Shape;

            // The builder is placed at the vertex position, not at the profile position.
            Builder.Position = Vertex.Position;
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Subscribe events.
        /// </summary>
        private void SubscribeEvents()
        {
            // Only the shape change is watched, because it alters the offset that GetOffset
            // reports.
            ShapeProperty.ValueChanged += HandleOffsetPropertiesChanged;
        }

        /// <summary>
        /// Unsubscribe events.
        /// </summary>
        private void UnsubscribeEvents()
        {
            ShapeProperty.ValueChanged -= HandleOffsetPropertiesChanged;
        }

        /// <summary>
        /// Handling if value changed.
        /// </summary>
        /// <param name="sender">Specified object.</param>
        /// <param name="e">Event argument.</param>
        private void HandleOffsetPropertiesChanged(object sender, EventArgs e)
        {
            // obtain data model
            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return;
            // Nothing is marked modified when there is no current project.
            Modified = true;

            // obtain a indexable collection of profiles
            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            // The offset feeds the neighbouring profile and its path, so they are flagged for
            // rebuild as well.
            foreach (Profile profile in profiles)
            {
                profile.Modified = true;
                // Assumes every interface profile has a path.
                profile.Path.Modified = true;
            }
        }

        #endregion

        #region Methods - Copying Properties

        /// <summary>
        /// Copy all properties from source to target.
        /// </summary>
        /// <param name="source">Source object.</param>
        /// <param name="target">Link object.</param>
        public static void CopyProperties(End source, End target)
        {
            target.Shape = source.Shape;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Method to construct a End object.
        /// </summary>
        /// <param name="context">The construction context environment.</param>
        /// <param name="entity">Outputting entity object.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            IEndBuilder endBuilder = Application.Instance.ModelingKernel.CreateEndBuilder();

            // Only an exact End type is constructed; a derived type yields null.
            entity = context.EntityType == typeof(End) ? new End(context.EntityId, endBuilder) : null;
        }

        /// <summary>
        /// Method to deserialize a End object.
        /// </summary>
        /// <param name="context">The deserialization context environment.</param>
        /// <param name="entity">The End object.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // let base class to do deserialization
            Link.Deserialize(context, entity);

            if (entity is End link)
            {
                // Shape is read right after the base data, matching the order written in
                // Serialize.
                context.Deserialize(link.ShapeProperty);
            }
        }

        /// <summary>
        /// Method to initialize a End object.
        /// </summary>
        /// <param name="context">The initialization context environment.</param>
        /// <param name="entity">The End object.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is End link)
            {
                context.Environment.TryFind(out ProjectWorkspace workspace);

                EntityList dependencies = new EntityList { workspace };

                link.Initialize(dependencies);
            }
        }

        /// <summary>
        /// Method to serialize a End object.
        /// </summary>
        /// <param name="context">The serialization context environment.</param>
        /// <param name="entity">The End object.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // let base class to do serialization
            Link.Serialize(context, entity);

            if (entity is End link)
            {
                // Must stay in the same order as Deserialize, after the base data.
                context.Serialize(link.ShapeProperty);
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Create a End.
        /// </summary>
        /// <param name="workspace">The project workspace this pattern will dependent on.</param>
        /// <param name="data">The data model this pattern attaching on.</param>
        /// <param name="vertex">The topdo vertex this pattern located at.</param>
        /// <returns>The end link just created.</returns>
        public static End Create(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
        {
            End link = new End(Application.Instance.ModelingKernel.CreateEndBuilder())
            {
                Domain = data.DefaultCastingDomain,
                Vertex = vertex,
            };

            EntityList dependencies = new EntityList { workspace };
            // Initialize runs before Attach so the data model only receives a fully initialized
            // end.
            link.Initialize(dependencies);

            data.Attach(link);

            return link;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a end link with random ID.
        /// </summary>
        private End(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }

        /// <summary>
        /// Construct a end link with the specified id.
        /// </summary>
        /// <param name="id">The specified ID.</param>
        /// <param name="builder">The pattern builder passed.</param>
        private End(UniqueId id, IPatternBuilder builder) : base(id, builder)
        {
            Glyph = GlyphType.DesignLinkEnd;

            // Shape is stored as a ulong enumeration value and defaults to 0, so EndShape must
            // convert to ulong and back.
            ShapeProperty = new PropertyEnumeration { Caption = "Shape", Type = typeof(EndShape), Value = 0uL };
            AddFeature(ShapeProperty);
        }

        #endregion

        #region Static Properties 

        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignEnd");

        #endregion
    }
}
