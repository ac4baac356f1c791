/*
 * Defines a slope link that passes its connected interface profiles, vertex position, gravity
 * vector, shape and fillet increment to a kernel slope builder. New slopes come from the static
 * Create factory, which builds, initializes and attaches them to project data. Stored slopes go
 * through the persistence hooks, which construct, deserialize and initialize them in turn. Changes
 * to Shape set Modified through a handler subscribed in OnInitialize and removed in OnDestroy.
 * Clone puts a new slope on another vertex and copies the shape.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Design.Patterns
{
	// ---- PUBLIC ----

	public class Slope : Link
	{
		public SlopeShape Shape
		{
			// The enumeration property stores the shape as a ulong, so the value is cast in both
			// directions.
			get { return (SlopeShape)ShapeProperty.Value; }
			set { ShapeProperty.Value = (ulong)value; }
		}

		public IPropertyEnumeration ShapeProperty { get; }

        public override Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
        {
            // Any link already on the target vertex is destroyed before the new slope is created
            // there, and Shape is the only property copied.
            vertex.AutoAssign = false;
			vertex.Link?.Destroy();

            var runner = Create(workspace, data, vertex);
            CopyProperties(this, runner);

            return runner;
        }

        public override double GetOffset(Profile ifac)
        {
			var project = Application.Instance.ProjectManager.CurrentData;
			
			if (project == null)
				return 0.0;
				
			// The result is 0 when there is no current project or fewer than two interfaces.
			// Otherwise it is the largest diameter, so diameters 40 and 63 give 63.
			var interfaces = project.Data.FindInterfaces(this).ToArray();
			
			if (interfaces.Length < 2)
				return 0.0;
				
			double diameter = 0.0;
			
			foreach (var item in interfaces)
				diameter = Ixbera.Base.Math.Function.Max(diameter, item.Data.Diameter);

			return 1.0 * diameter;
		}

		// ---- INITIALIZATION ----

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
		
		// ---- OVERRIDES ----
		
		protected override void UpdateBuilder()
        {
            base.UpdateBuilder();
			
			var project = Application.Instance.ProjectManager.CurrentData;
			
			if (project == null)
				return;
			
			// Clearing every slot first keeps stale profiles from an earlier update. For example,
			// going from four interfaces to three leaves Profile3 null.
			Builder.Profile0 = null;
			Builder.Profile1 = null;
			Builder.Profile2 = null;
			Builder.Profile3 = null;
			Builder.Profile4 = null;

			var interfaces = project.Data.FindInterfaces(this).ToArray();
			int length = interfaces.Length;

			// Only the first five interfaces fill profile slots.
			for (int i = 0; i < length; i++)
			{
				if (i == 0) Builder.Profile0 = interfaces[i].Data;
				if (i == 1) Builder.Profile1 = interfaces[i].Data;
				if (i == 2) Builder.Profile2 = interfaces[i].Data;
				if (i == 3) Builder.Profile3 = interfaces[i].Data;
				if (i == 4) Builder.Profile4 = interfaces[i].Data;
			}
			
			Builder.ProfilesSize = interfaces.Length;
			Builder.Position = Vertex.Position;
			Builder.GravityDirection = GravityVector;
			Builder.Shape = Shape;
			Builder.FilletIncrement = FilletIncrement;
        }

		// ---- PRIVATE ----

		private void SubscribeEvents()
		{
			ShapeProperty.ValueChanged += HandlePropertyChanged;
		}

		private void UnsubscribeEvents()
		{
			ShapeProperty.ValueChanged -= HandlePropertyChanged;
		}

		private void HandlePropertyChanged(Object sender, EventArgs e)
		{
			Modified = true;
		}

		private void HandleGravityChanged(Object sender, ValueChangedArgs<Ixbera.Base.Math.Real3> e)
		{
			Modified = true;
		}

		public static void CopyProperties(Slope source, Slope target)
        {
			target.Shape = source.Shape;
        }

		// ---- INVENTORY ----

		public static InteractiveIcon Icon { get; } = new Ixbera.Main.Binding.RenderIcon("DesignSlope");

        #region Persistence

		[EntityConstruction]
		static public void Create(IEntityConstructionContext context, out IEntity entity)
		{
			var builder = Application.Instance.ModelingKernel.CreateSlopeBuilder();
			// The builder is always created, but the entity is null unless the requested type is
			// exactly Slope.
			entity = context.EntityType == typeof(Slope) ? new Slope(context.EntityId, builder) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Base link data is read before the shape, the same order Serialize writes it, so the
			// two must stay in step.
			Link.Deserialize(context, entity);

			if (entity is Slope runner)
			{
				context.Deserialize(runner.ShapeProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is Slope runner)
			{
				context.Environment.TryFind(out ProjectWorkspace workspace);
				var dependencies = new EntityList() { workspace };
				runner.Initialize(dependencies);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Link.Serialize(context, entity);
			
			if (entity is Slope runner)
			{
				context.Serialize(runner.ShapeProperty);
			}
		}

		#endregion

		// ---- INTERNALS ----

		public static Slope Create(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
            // The private constructor gives the slope a fresh id from the PRNG.
            var interfac = new Slope(Application.Instance.ModelingKernel.CreateSlopeBuilder());

			interfac.Domain = data.DefaultCastingDomain;
			interfac.Vertex = vertex;

			var dependencies = new EntityList() { workspace };
			// Initialize runs before Attach, so the shape event is subscribed by the time the
			// slope joins the data.
			interfac.Initialize(dependencies);

			data.Attach(interfac);

			return interfac;
        }

		// ---- CONSTRUCTION ----

		private Slope(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder) { }

		private Slope(UniqueId id, IPatternBuilder builder) : base(id, builder)
		{
			Glyph = GlyphType.DesignLinkSlope;

			var shape = new PropertyEnumeration() { Caption = "Shape", Type = typeof(SlopeShape), Value = 1UL };
			{
				ShapeProperty = shape;
			}
			AddFeature(shape);
		}
		
		private ISlopeBuilder Builder
		{
			// Returns null if the builder property does not hold an ISlopeBuilder.
			get { return BuilderProperty.Value as ISlopeBuilder; }
			set { BuilderProperty.Value = (IEntity)value; }
		}
	}
}
