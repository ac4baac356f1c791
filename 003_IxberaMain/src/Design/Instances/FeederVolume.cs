/*
 * Casting instance that carries a feeding efficiency percentage. The static Create factory checks
 * its four arguments, initializes a new instance with the workspace and origin as dependencies and
 * attaches it to the project. The persistence hooks instead construct it with no model, restore
 * the base data and then the efficiency, and initialize it with only the workspace found in the
 * environment. Clone replaces the origin's current instance with a fresh one built on the same
 * model data and copies the name and efficiency onto it.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Design.Instances
{
	public sealed class FeederVolume : Instance
	{
		#region Properties

		public double FeedingEfficiency
		{
			get
			{
				return this.FeedingEfficiencyProperty.Value;
			}
			set
			{
				this.FeedingEfficiencyProperty.Value = value;
			}
		}

		public override Boolean IsCasting
		{
			get
			{
				return true;
			}
		}

		public override Boolean IsMolding
		{
			get					
			{
				return false;
			}
		}

		#endregion

		#region Property accessors

		public IPropertyReal FeedingEfficiencyProperty
		{
			get;
		}

		#endregion

		#region Methods

		/// <summary>
		/// With a null origin nothing is destroyed and Create then throws ArgumentNullException;
		/// otherwise the origin's old instance is destroyed before the clone exists.
		/// </summary>
		public override Instance Clone(ProjectWorkspace workspace, ProjectData project, Origin origin)
		{
			// Destroy origin instance, if not null.
			origin?.Instance?.Destroy();
			// Create clone.
			FeederVolume clone = FeederVolume.Create(workspace, project, origin, this.Data);
			// Copy properties.
			FeederVolume.CopyProperties(this, clone);
			// Return clone.
			return clone;
		}
		public static new void CopyProperties(FeederVolume source, FeederVolume target)
		{
			Instance.CopyProperties(source, target);

			target.Name = source.Name;
			target.FeedingEfficiency = source.FeedingEfficiency;
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// Call the base class's method.
			base.OnInitialize(dependencies);
		}
		protected override void OnDestroy()
		{
			// Call the base class's method.
			base.OnDestroy();
		}

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Any other requested type yields null; the model is null here, so the name falls back
			// to the caption.
			entity = (context.EntityType == typeof(FeederVolume) ? new FeederVolume(context.EntityId, null) : null);
		}
		[EntityDeserialization]
		public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			Instance.Deserialize(context, entity);
			if (entity is FeederVolume feedervolume)
			{
				// Serialize writes the base data and then this property in the same order.
				context.Deserialize(feedervolume.FeedingEfficiencyProperty);
			}
		}
		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is FeederVolume feedervolume)
			{
				context.Environment.TryFind(out ProjectWorkspace workspace);
				// Only the workspace goes into the dependency list here, while the factory also
				// passes the origin.
				feedervolume.Initialize(new EntityList() { workspace });
			}
		}
		[EntitySerialization]
		public static new void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Instance.Serialize(context, entity);
			if (entity is FeederVolume feedervolume)
			{
				context.Serialize(feedervolume.FeedingEfficiencyProperty);
			}
		}

		public static FeederVolume Create(ProjectWorkspace workspace, ProjectData project, Origin origin, IModelData model)
		{
			if (workspace is null)
			{
				throw new ArgumentNullException(nameof(workspace));
			}
			if (project is null)
			{
				throw new ArgumentNullException(nameof(project));
			}
			if (origin is null)
			{
				throw new ArgumentNullException(nameof(origin));
			}
			if (model is null)
			{
				throw new ArgumentNullException(nameof(model));
			}
			EntityList dependencies = new EntityList();
			// Add dependencies.
			dependencies.Add(workspace);
			dependencies.Add(origin);
			// Create instance.
			FeederVolume instance = new FeederVolume(model);
			// The instance is initialized with its dependencies before project.Attach sees it.
			instance.Initialize(dependencies);
			// Add instance to project.
			project.Attach(instance);
			// Return the new instance.
			return instance;
		}
		private FeederVolume(IModelData model)
			: this(UniqueId.CreateFromPRNG(), model)
		{
		}
		/// <summary>
		/// The efficiency property shows whole percents, steps by 1 and starts at 18; its coercion
		/// clamps into 0 to 100, so 120 maps to 100 and -5 maps to 0.
		/// </summary>
		public FeederVolume(UniqueId id, IModelData model)
			: base(id, model)
		{
			// Set other properties.
			this.Name = model?.Name ?? "FeederVolume".Caption();
			this.Glyph = GlyphType.InstanceFeederVolume;
			// Create properties.
			this.FeedingEfficiencyProperty = new PropertyReal()
			{
				Caption = "FeedingEfficiency".Caption(),
				Precision = 0,
				Unit = "%",
				Decrement = x => x - 1,
				Increment = x => x + 1,
				Coercion = x => Function.Clamp(x, 0, 100),
				Value = 18
			};
			// Add features.
			this.AddFeature(this.FeedingEfficiencyProperty);
		}

		#endregion
	}
}
