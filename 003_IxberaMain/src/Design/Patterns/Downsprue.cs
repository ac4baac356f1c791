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
    /// Representation for a downsprue mold pattern.
    /// </summary>
    public class Downsprue : Path
    {
        #region Properties

        /// <summary>
        /// Downsprue-specific binding between builder and data model.
        /// </summary>
        private IDownsprueBuilder Builder
        {
            get { return BuilderProperty.Value as IDownsprueBuilder; }
            set { BuilderProperty.Value = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Cloning the specified path with new workspace, new project data and new edge.
        /// </summary>
        /// <param name="workspace">Specified workspace.</param>
        /// <param name="data">Specified project data.</param>
        /// <param name="edge">Specified edge.</param>
        /// <returns>Cloned path.</returns>
        public override Path Clone(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            // Automatic assignment is turned off and any existing path on the edge is destroyed
            // before the new path is attached, so the edge ends up with only the clone.
            edge.AutoAssign = false;

            edge.Path?.Destroy();

            Downsprue path = Create(workspace, data, edge);

            // Runs after Create, so the target is already initialized and attached when properties
            // are copied.
            CopyProperties(this, path);

            return path;
        }

        /// <summary>
        /// Get tangent of specific interface.
        /// </summary>
        /// <param name="ifac">Specific interface.</param>
        /// <returns>Tangent.</returns>
        public override Real3 GetTangent(Profile ifac)
        {
            // obtain data model
            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return default(Real3);

            // obtain a indexable collection of profiles
            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            // A downsprue must join exactly two profiles; the tangent needs both positions.
            if (profiles.Length != 2)
            {
                Log.Warning("Downsprue.GetTangent: interfaces.Length != 2.");

                // With any profile count other than two, a fixed +X direction is returned after a
                // warning so callers still get a unit vector.
                return Real3.PositiveX1;
            }

            // profile of Downsprue path
            if (ifac == profiles[0])
            {
                // The tangent at each end points away from the other profile's link, so the two
                // ends get opposite directions. For example, links at (0,0,10) and (0,0,0) give
                // (0,0,1) at the first and (0,0,-1) at the second.
                return Function.Normalization(profiles[0].Link.Position - profiles[1].Link.Position);
            }
            else if (ifac == profiles[1])
            {
                return Function.Normalization(profiles[1].Link.Position - profiles[0].Link.Position);
            }

            // The given profile is not one of this path's two interfaces.
            throw new ArgumentException();
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Prepare downsprue path and add event.
        /// </summary>
        /// <param name="dependencies"></param>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            SubscribeEvents();
        }

        /// <summary>
        /// Delete downsprue path and remove event.
        /// </summary>
        protected override void OnDestroy()
        {
            // Events are removed before the base teardown, the reverse of initialization.
            UnsubscribeEvents();

            base.OnDestroy();
        }

        /// <summary>
        /// Update and change properties of downsprue builder from downsprue path.
        /// </summary>
        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // obtain data model
            Project project = Application.Instance.ProjectManager.CurrentData;

            if (project == null)
                return;

            // out render node
            Builder.Profile0 = null;
            Builder.Profile1 = null;

            // obtain a indexable collection of profiles
            Profile[] profiles = project.Data.FindInterfaces(this).ToArray();

            // Unlike GetTangent, a profile count other than two throws here instead of falling
            // back.
            if (profiles.Length != 2)
            {
                throw new Exception();
            }

            Builder.Profile0 = profiles[0].Data;
            Builder.Profile1 = profiles[1].Data;

            // The gravity vector is passed on every update so the builder can orient the channel
            // with it.
            Builder.GravityDirection = GravityVector;

            // for special profiles (Assuming that there are only 2 profiles)
            double offset0 = (profiles[0].Link.Vertex.Position - profiles[0].Data.Position).Magnitude;
            double offset1 = (profiles[1].Link.Vertex.Position - profiles[1].Data.Position).Magnitude;
            Builder.Offset = new Real2(offset0, offset1);
        }

        #endregion

        #region Methods - Copying Properties

        /// <summary>
        /// Copy all properties from source to target.
        /// </summary>
        /// <param name="source">Source object.</param>
        /// <param name="target">Path object.</param>
        public static void CopyProperties(Downsprue source, Downsprue target)
        {
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Subscribe events.
        /// </summary>
        private void SubscribeEvents()
        {
        }

        /// <summary>
        /// Unsubscribe events.
        /// </summary>
        private void UnsubscribeEvents()
        {
        }

        private void HandleGravityChanged(object sender, ValueChangedArgs<Real3> e)
        {
            Modified = true;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Method to construct a Downsprue object.
        /// </summary>
        /// <param name="context">The construction context environment.</param>
        /// <param name="entity">Outputting entity object.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            IDownsprueBuilder downsprueBuilder = Application.Instance.ModelingKernel.CreateDownsprueBuilder();

            // Only an exact Downsprue type is constructed; a derived type yields null.
            entity = context.EntityType == typeof(Downsprue) ? new Downsprue(context.EntityId, downsprueBuilder) : null;
        }

        /// <summary>
        /// Method to deserialize a Downsprue object.
        /// </summary>
        /// <param name="context">The deserialization context environment.</param>
        /// <param name="entity">The Downsprue object.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // let base class to do deserialization
            Path.Deserialize(context, entity);
        }

        /// <summary>
        /// Method to initialize a Downsprue object.
        /// </summary>
        /// <param name="context">The initialization context environment.</param>
        /// <param name="entity">The Downsprue object.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            // Entities of any other type are ignored.
            if (entity is Downsprue path)
            {
                // If no workspace is found, the dependency list holds the default value returned
                // by TryFind.
                context.Environment.TryFind(out ProjectWorkspace workspace);

                EntityList dependencies = new EntityList { workspace };

                path.Initialize(dependencies);
            }
        }

        /// <summary>
        /// Method to serialize a Downsprue object.
        /// </summary>
        /// <param name="context">The serialization context environment.</param>
        /// <param name="entity">The Downsprue object.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // let base class to do serialization
            Path.Serialize(context, entity);
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Create a downsprue.
        /// </summary>
        /// <param name="workspace">The project workspace this pattern will dependent on.</param>
        /// <param name="data">The data model this pattern attaching on.</param>
        /// <param name="edge">The topdo edge this pattern located at.</param>
        /// <returns>The downsprue just created.</returns>
        public static Downsprue Create(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            Downsprue downsprue = new Downsprue(Application.Instance.ModelingKernel.CreateDownsprueBuilder())
            {
                Domain = data.DefaultCastingDomain,
                Edge = edge,
            };

            EntityList dependencies = new EntityList { workspace };
            // Initialize runs before Attach so the data model only receives a fully initialized
            // downsprue.
            downsprue.Initialize(dependencies);

            data.Attach(downsprue);

            return downsprue;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a downsprue with random id.
        /// </summary>
        private Downsprue(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }

        /// <summary>
        /// Construct a downsprue with the specified id.
        /// </summary>
        /// <param name="id">The specified id.</param>
        /// <param name="builder">The pattern builder passed.</param>
        private Downsprue(UniqueId id, IPatternBuilder builder) : base(id, builder)
        {
            Glyph = GlyphType.DesignPathDownsprue;
        }

        #endregion

        #region Static Properties 

        public static InteractiveIcon Icon { get; } = new RenderIcon("DesignDownsprue");

        #endregion
    }
}
