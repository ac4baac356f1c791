using System;
using MathNet.Numerics.LinearAlgebra;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Design.Patterns
{
	/// <summary>
	/// Cone feeder interface class.
	/// </summary>
	public class FeederCone : Feeder
	{
		#region Properties

		/// <summary>
		/// Gets or sets the type of the feeder.
		/// </summary>
		public FeederConeShape Shape
		{
			get { return (FeederConeShape)this.ShapeProperty.Value; }
			set { this.ShapeProperty.Value = (UInt64)value; }
		}

		/// <summary>
		/// Gets the kernel builder implementating the cone feeder.
		/// </summary>
		public IFeederConeBuilder Builder
		{
			// Hides the base Builder with the cone-specific interface; it yields null when the
			// held builder is not a cone builder.
			get { return this.BuilderProperty.Value as IFeederConeBuilder; }
			private set { this.BuilderProperty.Value = value; }
		}

		/// <summary>
		/// Gets the shape property.
		/// </summary>
		public IPropertyEnumeration ShapeProperty
		{
			get;
		}

		#endregion

		#region Methods

		/// <inheritdoc/>
		public override Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
			// Auto-assignment is turned off and any link already on the vertex is destroyed so the
			// clone can take the vertex.
			vertex.AutoAssign = false;
			vertex.Link?.Destroy();
			var feeder = Create(workspace, data, vertex);
			// The cone overload is called so that the shape is copied along with the base
			// properties.
			FeederCone.CopyProperties(this, feeder);
			return feeder;
		}

		/// <summary>
		/// Gets the offset of the feeding neck at the intersection of the specified foundational a profile.
		/// </summary>
		/// <param name="ifac">The foundational profile.</param>
		/// <returns>The offset of the specified element congruent with the profile transformation found at the given position or zero if the offset vanishes.</returns>
		public override Double GetOffset(Profile ifac)
		{
			// The offset is 30 times the product of part modulus and head modulus factor. For
			// example, 0.3 * 1.2 * 30 = 10.8. Because both inputs are coerced to positive floors,
			// the zero branch is only reached through the approximate-zero test.
			var offset = this.PartModulus * this.HeadModulusFactor * 3 * 10;
			if (Function.IsApproxZero(offset))
				return 0.0;
			return 1 * offset;
		}

		/// <inheritdoc/>
		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// The base OnInitialize already subscribes the shared handlers; this adds the shape
			// handler on top.
			base.OnInitialize(dependencies);
			this.SubscribeEvents();
		}

		/// <inheritdoc/>
		protected override void OnDestroy()
		{
			this.UnsubscribeEvents();
			base.OnDestroy();
		}

		/// <inheritdoc/>
		protected override void UpdateBuilder()
		{
			base.UpdateBuilder();
			// The normal points against gravity. The tangent is taken from the positive X1 axis,
			// and when the normal is parallel to that axis the cross product is zero, so X2 is
			// used instead.
			var nrm = this.GravityVector * -1;
			var tan = Function.ProductCross(Real3.PositiveX1, nrm);
			if (tan == Real3.Zero)
				tan = Function.ProductCross(Real3.PositiveX2, nrm);
			(this.Builder as IFeederBuilder).Normal = nrm;
			(this.Builder as IFeederBuilder).Tangent = tan;
			// The shape is set after the base update so that every shared builder value is already
			// in place.
			this.Builder.Shape = this.Shape;
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Subscribes to the events.
		/// </summary>
		private void SubscribeEvents()
		{
			// A shape change only marks the feeder dirty, because the offset does not depend on
			// the shape.
			this.ShapeProperty.ValueChanged += this.HandlePropertyChanged;
		}

		/// <summary>
		/// Unsubscribes to the events.
		/// </summary>
		private void UnsubscribeEvents()
		{
			this.ShapeProperty.ValueChanged -= this.HandlePropertyChanged;
		}

		/// <summary>
		/// Called when the property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void HandlePropertyChanged(Object sender, EventArgs e)
		{
			// This private handler is separate from the base one, so subscribing here does not
			// clash with the base subscriptions.
			this.Modified = true;
		}

		/// <summary>
		/// Called when any of the properties that influence the feeder's premises 
		/// or offset changes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void HandleOffsetPropertiesChanged(Object sender, EventArgs e)
		{
			// Nothing in this class subscribes this handler.
			var project = Application.Instance.ProjectManager.CurrentData;
			if (project == null)
				return;
			this.Modified = true;
			foreach (var ifac in project.Data.FindInterfaces(this)) {
				ifac.Modified = true;
				ifac.Path.Modified = true;
			}
		}

		#endregion

		#region Static

		/// <summary>
		/// Reads the properties of the given source feeder and assigns them to the target feeder
		/// </summary>
		/// <param name="source">The source feeder</param>
		/// <param name="target">The target</param>
		public static void CopyProperties(FeederCone source, FeederCone target)
		{
			Feeder.CopyProperties(source, target);
			target.Shape = source.Shape;
		}

		#endregion

		#region Graphics

		/// <summary>
		/// Gets the class instance's <see cref="InteractiveIcon"/>.
		/// </summary>
		public static InteractiveIcon Icon { get; } = new RenderIcon("DesignFeederCone");

		#endregion

		#region Persistence

		/// <summary>
		/// Constructs the instance from the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The constructed entity.</param>
		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			var builder = Application.Instance.ModelingKernel.CreateFeederConeBuilder();
			// Returns null for derived or other types, so only exact FeederCone entities are built
			// here.
			entity = context.EntityType == typeof(FeederCone) ? new FeederCone(context.EntityId, builder) : null;
		}

		/// <summary>
		/// Deserilaizes the specified <see cref="IEntity"/> instance using the specified <see cref="IEntityDeserializationContext"/>.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			Feeder.Deserialize(context, entity);
			if (entity is FeederCone instance) {
				// The shape is read after all base properties, matching the order Serialize writes
				// them.
				context.Deserialize(instance.ShapeProperty);
			}
		}

		/// <summary>
		/// Initializes the specified <see cref="IEntity"/> instance using the specified <see cref="IEntityInitializationContext"/>.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is FeederCone instance) {
				// If no workspace is found, the dependency list holds the default value returned
				// by TryFind.
				context.Environment.TryFind<ProjectWorkspace>(out var workspace);
				var dependencies = new EntityList() { workspace }; // Set link's dependencies.
				instance.Initialize(dependencies);
			}
		}

		/// <summary>
		/// Serilaizes the specified <see cref="IEntity"/> instance using the specified <see cref="IEntitySerializationContext"/>.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Feeder.Serialize(context, entity);
			if (entity is FeederCone instance) {
				context.Serialize(instance.ShapeProperty);
			}
		}

		#endregion

		#region Factory

		/// <summary>
		/// Creates an <see cref="FeederCone"/> attached to the project data with the given <see cref="Vertex"/>.
		/// </summary>
		/// <returns>The new instance.</returns>
		public static FeederCone Create(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
			// The feeder is given its domain and vertex before Initialize so that the
			// initialization sees them.
			var feeder = new FeederCone(Application.Instance.ModelingKernel.CreateFeederConeBuilder());
			feeder.Domain = data.DefaultCastingDomain;
			feeder.Vertex = vertex;
			var entities = new EntityList() { workspace }; // Set link's dependencies.
			feeder.Initialize(entities);
			// Attaching comes last, because it may assign a vertex automatically.
			data.Attach(feeder); // Attach the instance to the project data, which assigns a vertex automatically.
			return feeder;
		}

		#endregion

		#region Constructors / Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FeederCone"/> class
		/// using a randomly generated identifier.
		/// </summary>
		/// <param name="builder">The mutating feeder builder.</param>
		private FeederCone(IPatternBuilder builder)
			: this(UniqueId.CreateFromPRNG(), builder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FeederCone"/> class
		/// using the specified identifier.
		/// </summary>
		/// <param name="id">The override identifier.</param>
		/// <param name="builder">The mutating cone feeder builder.</param>
		private FeederCone(UniqueId id, IPatternBuilder builder)
			: base(id, builder)
		{
			this.Glyph = GlyphType.DesignFeederCone;

			// Init feeder type property.
			IPropertyEnumeration property;
			// New cones start with the Standard shape, stored as the enum's UInt64 value.
			property = new PropertyEnumeration() { Caption = "Shape", Type = typeof(FeederConeShape), Value = (UInt64)FeederConeShape.Top };
			this.ShapeProperty = property as IPropertyEnumeration;
			this.AddFeature((property as IFeature));
		}

		#endregion
	}
}
