using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;

namespace Ixbera.Main.Design.Patterns
{
    /// <summary>
    /// As a <see cref="Path"/> between two <see cref="Profile"/> instances.
    /// </summary>
    public class Filter : Path
    {


        #region Property Width

        /// <summary>
        /// Gets or sets the filter size (in x-direction).
        /// </summary>
        /// <value>
        /// The filter size (in x-direction).
        /// </value>
        public double Width
        {
            get { return WidthProperty.Value; }
            set { WidthProperty.Value = value; }
        }

        /// <summary>
        /// Gets the filter size (in x-direction) property.
        /// </summary>
        /// <value>
        /// The filter size (in x-direction) property.
        /// </value>
        public IPropertyReal WidthProperty { get; }

        #endregion Property Width

        #region Property Height

        /// <summary>
        /// Gets or sets the filter size (in y-direction).
        /// </summary>
        /// <value>
        /// The filter size (in y-direction).
        /// </value>
        public double Height
        {
            get { return HeightProperty.Value; }
            set { HeightProperty.Value = value; }
        }

        /// <summary>
        /// Gets the filter size (in y-direction) property.
        /// </summary>
        /// <value>
        /// The filter size (in y-direction) property.
        /// </value>
        public IPropertyReal HeightProperty { get; }

        #endregion Property Height

        #region Property Depth

        /// <summary>
        /// Gets or sets the filter size (in z-direction).
        /// </summary>
        /// <value>
        /// The filter size (in z-direction).
        /// </value>
        public double Depth
        {
            get { return DepthProperty.Value; }
            set { DepthProperty.Value = value; }
        }

        /// <summary>
        /// Gets the filter size (in z-direction) property.
        /// </summary>
        /// <value>
        /// The filter size (in z-direction) property.
        /// </value>
        public IPropertyReal DepthProperty { get; }

        #endregion Property Depth

        #region Property SealingEdge

        /// <summary>
        /// Gets or sets the SealingEdge size in y-direction.
        /// </summary>
        /// <value>
        /// The SealingEdge size in y-direction.
        /// </value>
        public double SealingEdge
        {
            get { return SealingEdgeProperty.Value; }
            set { SealingEdgeProperty.Value = value; }
        }

        /// <summary>
        /// Gets the SealingEdge size in y-direction property.
        /// </summary>
        /// <value>
        /// The SealingEdge size in y-direction property.
        /// </value>
        public IPropertyReal SealingEdgeProperty { get; }

        #endregion Property SealingEdge

        #region Property BansheesUnnamed

        /// <summary>
        /// Gets or sets the relative position of the filter along the path.
        /// </summary>
        /// <value>
        /// The relative position of the filter along the path.
        /// </value>
        public double BansheesUnnamedValue
        {
            get { return BansheesUnnamedProperty.Value; }
            set { BansheesUnnamedProperty.Value = value; }
        }

        /// <summary>
        /// Gets the relative position property.
        /// </summary>
        /// <value>
        /// The relative position property.
        /// </value>
        public IPropertyReal BansheesUnnamedProperty { get; }

        #endregion Property BansheesUnnamed

        #region Property Shape

        /// <summary>
        /// Gets or sets the filter base shape.
        /// </summary>
        /// <value>
        /// The filter base shape.
        /// </value>
        public FilterShape Shape
        {
            get { return (FilterShape)ShapeProperty.Value; }
            set { ShapeProperty.Value = (ulong)value; }
        }

        /// <summary>
        /// Gets the filter base shape property.
        /// </summary>
        /// <value>
        /// The filter base shape property.
        /// </value>
        public IPropertyEnumeration ShapeProperty { get; }

        #endregion Property Shape

        #region Property Builder

        /// <summary>
        /// Gets or sets the IFilterBuilder.
        /// </summary>
        /// <value>
        /// The IFilterBuilder.
        /// </value>
        private IFilterBuilder Builder
        {
            get { return BuilderProperty.Value as IFilterBuilder; }
            set { BuilderProperty.Value = value; }
        }

        #endregion Property Builder

        /// <summary>
        /// Create a new instance of the <see cref="Filter"/> class.
        /// </summary>
        /// <returns>Returns a new instance of the <see cref="Filter"/> class.</returns>
        public static Filter Create(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            // The builder is created before the entity so the base constructor receives it. Domain
            // and Edge are set before Initialize so their assignment happens before the change
            // handlers exist.
            var filter = new Filter(Application.Instance.ModelingKernel.CreateFilterBuilder())
            {
                Domain = data.DefaultCastingDomain,
                Edge = edge
            };
            // Initialize runs before Attach so the entity is wired when the project data receives
            // it.
            filter.Initialize(new EntityList { workspace });
            data.Attach(filter);
            return filter;
        }

        public override Path Clone(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            // Auto-assignment is disabled and any path already on the edge is destroyed, so the
            // new filter is the edge's only path.
            edge.AutoAssign = false;
            edge.Path?.Destroy();

            var filter = Create(workspace, data, edge);
            // Copying happens after Create, when the handlers are live, so the clone ends up
            // marked as modified. Base path properties are not copied here.
            CopyProperties(this, filter);
            return filter;
        }

        public static void CopyProperties(Filter source, Filter target)
        {
            target.Width = source.Width;
            target.Height = source.Height;
            target.Depth = source.Depth;
            target.SealingEdge = source.SealingEdge;
            target.BansheesUnnamedValue = source.BansheesUnnamedValue;
            target.Shape = source.Shape;
        }

        /// <summary>
        /// Returns the unit direction pointing from the other interface toward the given one. The
        /// two interfaces give opposite vectors. With no current project, it returns the default
        /// vector.
        /// </summary>
        public override Real3 GetTangent(Profile ifac)
        {
            var data = Application.Instance.ProjectManager.CurrentData;
            if (data == null) return new Real3();

            var myInterfaces = data.Data.FindInterfaces(this).ToArray();

            // A filter with other than two interfaces only logs a warning and falls back to +X, so
            // callers still get a unit vector.
            if (myInterfaces.Length != 2)
            {
                Log.Warning("Filter.GetTangent: interfaces.Length != 2.");
                return Real3.PositiveX1;
            }
            if (ifac == myInterfaces[0])
            {
                return Function.Normalization(myInterfaces[0].Link.Position - myInterfaces[1].Link.Position);
            }
            if (ifac == myInterfaces[1])
            {
                return Function.Normalization(myInterfaces[1].Link.Position - myInterfaces[0].Link.Position);
            }
            // Reached when the given profile is neither of this filter's two interfaces.
            throw new System.ArgumentException();
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            var data = Application.Instance.ProjectManager.CurrentData;
            if (data == null) return;

            // Both profiles are cleared before the interface count is checked. If the check
            // throws, the builder no longer holds profiles from an earlier update.
            Builder.Profile0 = null;
            Builder.Profile1 = null;

            var myInterfaces = data.Data.FindInterfaces(this).ToArray();

            // Unlike GetTangent, building requires exactly two interfaces and throws otherwise.
            if (myInterfaces.Length != 2) { throw new System.Exception(); }

            Builder.Profile0 = myInterfaces[0].Data;
            Builder.Profile1 = myInterfaces[1].Data;

            Builder.Width = Width;
            Builder.Height = Height;
            Builder.Depth = Depth;
            Builder.SealingEdge = SealingEdge;

            // The filter position starts at the first interface and moves toward the second by the
            // relative value times the distance between them. The tangent at interface 0 points
            // away from interface 1, hence the subtraction. Example: interfaces at (0,0,0) and
            // (100,0,0) with value 0.5. The tangent is (-1,0,0), so the position is 0 -
            // (-1)·100·0.5 = (50,0,0). A value of 0 places the filter at interface 0, and 1 places
            // it at interface 1.
            var length = (myInterfaces[0].Data.Position - myInterfaces[1].Data.Position).Magnitude;
            Builder.Position = myInterfaces[0].Data.Position - GetTangent(myInterfaces[0]) * length * BansheesUnnamedValue;

            Builder.Shape = Shape;
        }

        private void SubscribeEvents()
        {
            WidthProperty.ValueChanged += HandlePropertyChanged;
            HeightProperty.ValueChanged += HandlePropertyChanged;
            DepthProperty.ValueChanged += HandlePropertyChanged;
            SealingEdgeProperty.ValueChanged += HandlePropertyChanged;
            BansheesUnnamedProperty.ValueChanged += HandlePropertyChanged;
            // Every editable property marks the filter as modified. The list in UnsubscribeEvents
            // must mirror this one.
            ShapeProperty.ValueChanged += HandlePropertyChanged;
        }

        private void UnsubscribeEvents()
        {
            WidthProperty.ValueChanged -= HandlePropertyChanged;
            HeightProperty.ValueChanged -= HandlePropertyChanged;
            DepthProperty.ValueChanged -= HandlePropertyChanged;
            SealingEdgeProperty.ValueChanged -= HandlePropertyChanged;
            BansheesUnnamedProperty.ValueChanged -= HandlePropertyChanged;
            ShapeProperty.ValueChanged -= HandlePropertyChanged;
        }

        private void HandlePropertyChanged(object sender, System.EventArgs e)
        {
            Modified = true;
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            var builder = Application.Instance.ModelingKernel.CreateFilterBuilder();
            // A builder is created even when the requested type does not match and null is
            // returned.
            entity = context.EntityType == typeof(Filter) ? new Filter(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base path fields are read first. The property order below must match Serialize
            // exactly.
            Path.Deserialize(context, entity);

            if (entity is Filter filter)
            {
                context.Deserialize(filter.WidthProperty);
                context.Deserialize(filter.HeightProperty);
                context.Deserialize(filter.DepthProperty);
                context.Deserialize(filter.SealingEdgeProperty);
                context.Deserialize(filter.BansheesUnnamedProperty);
                context.Deserialize(filter.ShapeProperty);
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Filter filter)
            {
                // If the workspace lookup fails, the unassigned value is still placed in the
                // dependency list.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                var dependencies = new EntityList { workspace };
                filter.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // The write order here must match Deserialize.
            Path.Serialize(context, entity);

            if (entity is Filter filter)
            {
                context.Serialize(filter.WidthProperty);
                context.Serialize(filter.HeightProperty);
                context.Serialize(filter.DepthProperty);
                context.Serialize(filter.SealingEdgeProperty);
                context.Serialize(filter.BansheesUnnamedProperty);
                context.Serialize(filter.ShapeProperty);
            }
        }

        /// <summary>
        /// New filters get a fresh id. The id overload keeps identity when restoring saved filters.
        /// </summary>
        private Filter(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }
        private Filter(UniqueId id, IPatternBuilder builder) : base(id, builder)
        {
            Glyph = GlyphType.DesignPathFilter;

            // Sizes are in millimetres. Negative input is coerced to 0, so a zero dimension is
            // possible and is passed through to the builder.
            WidthProperty = new PropertyReal
            {
                Caption = nameof(Width),
                Value = 100.0,
                Coercion = x => x >= 0 ? x : 0,
                Unit = "mm"
            };
            AddFeature(WidthProperty);
            HeightProperty = new PropertyReal
            {
                Caption = nameof(Height),
                Value = 50.0,
                Coercion = x => x >= 0 ? x : 0,
                Unit = "mm"
            };
            AddFeature(HeightProperty);
            DepthProperty = new PropertyReal
            {
                Caption = nameof(Depth),
                Value = 10.0,
                Coercion = x => x >= 0 ? x : 0,
                Unit = "mm"
            };
            AddFeature(DepthProperty);
            SealingEdgeProperty = new PropertyReal
            {
                Caption = nameof(SealingEdge),
                Value = 5.0,
                Coercion = x => x >= 0 ? x : 0,
                Unit = "mm"
            };
            AddFeature(SealingEdgeProperty);
            BansheesUnnamedProperty = new PropertyReal
            {
                Caption = nameof(BansheesUnnamedValue),
                Value = 0.5,
                Coercion = x => x >= 0 && x <= 1 ? x : .5,
                Unit = ""
            };
            AddFeature(BansheesUnnamedProperty);

            ShapeProperty = new PropertyEnumeration
            {
                Caption = "Shape",
                Type = typeof(FilterShape),
                Value = (ulong)FilterShape.Circular,
            };
            AddFeature(ShapeProperty);
        }

        public static InteractiveIcon Icon { get; } = new Main.Binding.RenderIcon("DesignFilter");
    }
}
