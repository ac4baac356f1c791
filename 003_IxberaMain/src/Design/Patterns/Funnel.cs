/*
 * Models a funnel pattern attached to one vertex of the design graph, holding a volume flow and a
 * shape choice as bindable properties. A funnel is made in one of two ways. The static
 * Create(workspace, data, vertex) builds, initializes and attaches it in one call. The persistence
 * hooks instead construct it, then deserialize it, then initialize it. Initializing subscribes
 * change handlers that mark the funnel as modified, and for volume flow also its connected
 * profiles and their paths; destroying it removes those handlers. UpdateBuilder copies the single
 * connected profile and the current settings into the kernel's funnel builder.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Data;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Design.Patterns
{
	public class Funnel : Link
	{
		public double VolumeFlow
		{
			get
			{
				return VolumeFlowProperty.Value;
			}
			set
			{
				VolumeFlowProperty.Value = value;
			}
		}

		public FunnelShape Shape
		{
			get
			{
				return (FunnelShape)ShapeProperty.Value;
			}
			set
			{
				ShapeProperty.Value = (ulong)value;
			}
		}

		private IFunnelBuilder Builder
		{
			get
			{
				// The builder is stored in the base BuilderProperty as an IEntity, and the `as`
				// cast gives null when the stored entity is not a funnel builder.
				return ((IProperty<IEntity>)BuilderProperty).Value as IFunnelBuilder;
			}
			set
			{
				((IProperty<IEntity>)BuilderProperty).Value = (IEntity)value;
			}
		}

		public IPropertyReal VolumeFlowProperty
		{
			get;
		}

		public IPropertyEnumeration ShapeProperty
		{
			get;
		}

		public static InteractiveIcon Icon
		{
			get;
		} = new Ixbera.Main.Binding.RenderIcon("DesignFunnel");

		public override Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
			// Auto assignment is switched off and any link already on the target vertex is
			// destroyed before creating the clone, so the vertex ends up with only the new funnel.
			// CopyProperties runs after Create because Create applies the constructor defaults.
			vertex.AutoAssign = false;
			vertex.Link?.Destroy();
			Funnel result = Funnel.Create(workspace, data, vertex);
			Funnel.CopyProperties(this, result);
			return result;
		}

		/// <summary>
		/// Returns 0 when no project is open. Otherwise it needs exactly one interface profile, and
		/// that profile must be ifac, or it throws. The result is half that profile's diameter, so
		/// a diameter of 40 gives 20.
		/// </summary>
		public override double GetOffset(Profile ifac)
		{
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData == null)
			{
				return 0.0;
			}
			Profile[] profiles = currentData.Data.FindInterfaces(this).ToArray();
			if (profiles.Length != 1)
			{
				throw new Exception();
			}
			double offset = 0.0;
			double radius = 0.5 * profiles[0].Data.Diameter;
			Function.Pow(VolumeFlow * 1000.0, 0.3);
			offset = radius;
			if ((object)ifac != (object)profiles[0])
			{
				throw new ArgumentException();
			}
			return offset;
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// Base initialization runs before the funnel handlers are subscribed, and OnDestroy
			// undoes the two steps in reverse order.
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
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData != null)
			{
				// Profile0 is cleared first, so with zero or several interface profiles the
				// builder has no profile and the other builder settings are left as they were.
				Builder.Profile0 = null;
				Profile[] profiles = currentData.Data.FindInterfaces(this).ToArray();
				if (profiles.Length == 1)
				{
					Builder.Profile0 = profiles[0].Data;
					Builder.GravityDirection = GravityVector;
					Builder.Shape = Shape;
					Builder.Position = Vertex.Position;
					Builder.FilletIncrement = FilletIncrement;
				}
			}
		}

		private void SubscribeEvents()
		{
			// Volume flow uses the wider handler because it feeds the offset that connected
			// profiles depend on, while a shape change marks only this funnel.
			VolumeFlowProperty.ValueChanged += HandleOffsetPropertiesChanged;
			ShapeProperty.ValueChanged += HandlePropertyChanged;
		}

		private void UnsubscribeEvents()
		{
			VolumeFlowProperty.ValueChanged -= HandleOffsetPropertiesChanged;
			ShapeProperty.ValueChanged -= HandlePropertyChanged;
		}

		private void HandleOffsetPropertiesChanged(object sender, EventArgs e)
		{
			// Nothing is marked when no project is open.
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData != null)
			{
				Modified = true;
				foreach (Profile item in currentData.Data.FindInterfaces(this))
				{
					item.Modified = true;
					item.Path.Modified = true;
				}
			}
		}

		private void HandlePropertyChanged(object sender, EventArgs e)
		{
			Modified = true;
		}

		private void HandleGravityChanged(object sender, ValueChangedArgs<Real3> e)
		{
			Modified = true;
		}

		/// <summary>
		/// Copies only the funnel-specific values, since vertex, domain and initialization come
		/// from Create.
		/// </summary>
		public static void CopyProperties(Funnel source, Funnel target)
		{
			target.VolumeFlow = source.VolumeFlow;
			target.Shape = source.Shape;
		}

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Any other requested entity type yields null, even though a funnel builder has
			// already been created.
			IFunnelBuilder funnelBuilder = Application.Instance.ModelingKernel.CreateFunnelBuilder();
			entity = ((context.EntityType == typeof(Funnel)) ? new Funnel(context.EntityId, (IPatternBuilder)funnelBuilder) : null);
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Link fields are read before funnel fields, which is the same order Serialize writes
			// them in.
			Link.Deserialize(context, entity);
			Funnel funnel = entity as Funnel;
			if (funnel != null)
			{
				context.Deserialize(funnel.VolumeFlowProperty);
				context.Deserialize(funnel.ShapeProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			Funnel funnel = entity as Funnel;
			if (funnel != null)
			{
				// The environment list holds the workspace found in the context, which is the same
				// single-entry environment that Create passes to Initialize.
				context.Environment.TryFind<ProjectWorkspace>(out ProjectWorkspace workspace);
				EntityList entityList = new EntityList();
				((ListViewModel<IEntity>)entityList).Add((IEntity)workspace);
				EntityList environment = entityList;
				funnel.Initialize((IReadOnlyEntityList)environment);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Link.Serialize(context, entity);
			Funnel funnel = entity as Funnel;
			if (funnel != null)
			{
				context.Serialize(funnel.VolumeFlowProperty);
				context.Serialize(funnel.ShapeProperty);
			}
		}

		public static Funnel Create(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
			// Domain and Vertex are set before Initialize because Link's initialization binds the
			// position to the vertex and invalidates its profiles, and the funnel is attached to
			// the data only once it is initialized.
			Funnel funnel = new Funnel((IPatternBuilder)Application.Instance.ModelingKernel.CreateFunnelBuilder());
			funnel.Domain = data.DefaultCastingDomain;
			funnel.Vertex = vertex;
			EntityList entityList = new EntityList();
			((ListViewModel<IEntity>)entityList).Add((IEntity)workspace);
			EntityList environment = entityList;
			funnel.Initialize((IReadOnlyEntityList)environment);
			data.Attach(funnel);
			return funnel;
		}

		/// <summary>
		/// Runtime construction gets a fresh id from UniqueId.CreateFromPRNG, while persisted
		/// entities reuse their stored id through the other constructor.
		/// </summary>
		private Funnel(IPatternBuilder builder)
			: this(UniqueId.CreateFromPRNG(), builder)
		{
		}

		private Funnel(UniqueId id, IPatternBuilder builder)
			: base(id, builder)
		{
			Glyph = GlyphType.DesignLinkFunnel;
			// Volume flow starts at 1.0 cm³/s. The coercion turns any nonzero value that is not
			// above 0.001 into 0: for example 0.0005 becomes 0, -3 becomes 0, and 0.002 stays
			// 0.002.
			PropertyReal volumeFlowProperty = new PropertyReal
			{
				Caption = "VolumeFlow"
			};
			((Property<double>)volumeFlowProperty).Value = 1.0;
			((Property<double>)volumeFlowProperty).Coercion = ((double x) => (!(x == 0.0) && !(x > 0.001)) ? 0.0 : x);
			((PropertyNumeric<double>)volumeFlowProperty).Unit = "cm³/s";
			VolumeFlowProperty = volumeFlowProperty;
			AddFeature((IFeature)volumeFlowProperty, -1);
			// Shape starts at enumeration value 0.
			PropertyEnumeration shapeProperty = new PropertyEnumeration
			{
				Caption = "Shape",
				Type = typeof(FunnelShape)
			};
			((Property<ulong>)shapeProperty).Value = 0uL;
			ShapeProperty = shapeProperty;
			AddFeature((IFeature)shapeProperty, -1);
		}
	}
}
