/*
 * Models a straight channel path whose builder takes the data of the two profiles found on it in
 * the current project. Instances come either from the static Create, which initializes them with
 * the workspace as a dependency and attaches them to the project data, or from the serialization
 * hooks, which construct, read and then initialize them. The FeederNeck flag is persisted after
 * the base path fields, and any change to it marks the path as modified.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Binding;

namespace Ixbera.Main.Design.Patterns
{
    /// <summary>
    /// Representation for a straight channel between two profiles.
    /// </summary>
    public class Straight : Path
    {
        #region Properties

        /// <summary>
        /// Whether the straight is the neck between a feeder and an end; its profiles then follow
        /// the feeder's neck profile.
        /// </summary>
        public bool FeederNeck
        {
            get { return FeederNeckProperty.Boolean; }
            set { FeederNeckProperty.Boolean = value; }
        }

        public IPropertyLogical FeederNeckProperty { get; }

        /// <summary>
        /// Null when the builder property holds something other than an IStraightBuilder.
        /// </summary>
        private IStraightBuilder Builder
        {
            get { return BuilderProperty.Value as IStraightBuilder; }
            set { BuilderProperty.Value = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Turns off AutoAssign on the target edge and destroys any path it already holds before
        /// creating the copy; CopyProperties carries over only FeederNeck.
        /// </summary>
        public override Path Clone(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            edge.AutoAssign = false;

            edge.Path?.Destroy();

            Straight path = Create(workspace, data, edge);

            CopyProperties(this, path);

            return path;
        }

        /// <summary>
        /// The tangent at each end points away from the other profile's link.
        /// </summary>
        public override Real3 GetTangent(Profile ifac)
        {
            // Without a current project this returns the zero vector.
            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return default(Real3);

            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            // Anything other than two profiles logs a warning and falls back to PositiveX1.
            if (profiles.Length != 2)
            {
                Log.Warning("Straight.GetTangent: interfaces.Length != 2.");

                return Real3.PositiveX1;
            }

            // Example: links at (0, 0, 0) for profiles[0] and (2, 0, 0) for profiles[1] give (-1,
            // 0, 0) at the first profile and (1, 0, 0) at the second. A profile that is neither of
            // the two throws ArgumentException.
            if (ifac == profiles[0])
            {
                return Function.Normalization(profiles[0].Link.Position - profiles[1].Link.Position);
            }
            else if (ifac == profiles[1])
            {
                return Function.Normalization(profiles[1].Link.Position - profiles[0].Link.Position);
            }

            throw new ArgumentException();
        }

        #endregion

        #region Virtual methods

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Unsubscribed in OnDestroy before the base teardown.
            FeederNeckProperty.ValueChanged += HandlePropertyChanged;
        }

        protected override void OnDestroy()
        {
            FeederNeckProperty.ValueChanged -= HandlePropertyChanged;

            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return;

            // Both profiles are cleared before the lookup, so the builder holds none if the lookup
            // below finds anything other than two profiles and throws.
            Builder.Profile0 = null;
            Builder.Profile1 = null;

            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            if (profiles.Length != 2)
            {
                throw new Exception();
            }

            Builder.Profile0 = profiles[0].Data;
            Builder.Profile1 = profiles[1].Data;
        }

        #endregion

        #region Auxiliary methods

        public static void CopyProperties(Straight source, Straight target)
        {
            target.FeederNeck = source.FeederNeck;
        }

        /// <summary>
        /// Any FeederNeck change flags the path as modified.
        /// </summary>
        private void HandlePropertyChanged(object sender, EventArgs e)
        {
            Modified = true;
        }

        #endregion

        #region Serialization

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A builder is created even when the requested type is not exactly Straight; a
            // subclass type yields a null entity.
            IStraightBuilder builder = Application.Instance.ModelingKernel.CreateStraightBuilder();

            entity = context.EntityType == typeof(Straight) ? new Straight(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Path fields are read first and FeederNeck after, in the same order Serialize writes
            // them.
            Path.Deserialize(context, entity);

            if (entity is Straight path)
            {
                context.Deserialize(path.FeederNeckProperty);
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Straight path)
            {
                // The workspace becomes the only dependency, as in the static Create.
                context.Environment.TryFind(out ProjectWorkspace workspace);

                EntityList dependencies = new EntityList { workspace };

                path.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Path.Serialize(context, entity);

            if (entity is Straight path)
            {
                context.Serialize(path.FeederNeckProperty);
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Creates a straight on the given edge, initializes it and attaches it to the data.
        /// </summary>
        public static Straight Create(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            // Gets a fresh PRNG-based id, the data's default casting domain and the given edge;
            // initialization runs before the entity is attached.
            Straight straight = new Straight(Application.Instance.ModelingKernel.CreateStraightBuilder())
            {
                Domain = data.DefaultCastingDomain,
                Edge = edge,
            };

            EntityList dependencies = new EntityList { workspace };
            straight.Initialize(dependencies);

            data.Attach(straight);

            return straight;
        }

        #endregion

        #region Constructors

        private Straight(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }

        private Straight(UniqueId id, IPatternBuilder builder) : base(id, builder)
        {
            Glyph = GlyphType.DesignPathStraight;

            // Defaults to false and is registered as a feature of the entity.
            FeederNeckProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(FeederNeck)),
                Boolean = false
            };
            AddFeature(FeederNeckProperty);
        }

        #endregion

        #region Static Properties

        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignStraight");

        #endregion
    }
}
