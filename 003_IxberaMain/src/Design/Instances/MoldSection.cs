/*
 * Molding instance that keeps a demolding direction vector in a hidden property and mirrors it
 * into the model's surface config for the demolding direction angle view. The mirroring handler is
 * attached in OnInitialize and detached in OnDestroy, so direction changes reach the model only
 * between those two calls. Creation, persistence and cloning follow the other instance types: a
 * validating factory that initializes with workspace and origin and attaches to the project, hooks
 * that construct with no model and initialize with the workspace alone, and a base-then-direction
 * serialization order.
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
	public sealed class MoldSection : Instance
	{
		#region Properties

		public Real3 DemoldingDirection
		{
			get
			{
				return this.DemoldingDirectionProperty.Value;
			}
			set
			{
				this.DemoldingDirectionProperty.Value = value;
			}
		}

		public override Boolean IsCasting
		{
			get
			{
				return false;
			}
		}

		public override Boolean IsMolding
		{
			get					
			{
				return true;
			}
		}

		#endregion

		#region Property accessors

		public IPropertyReal3 DemoldingDirectionProperty
		{
			get;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Create initializes the clone before CopyProperties runs, so the copied direction is
		/// assigned while the change handler is subscribed.
		/// </summary>
		public override Instance Clone(ProjectWorkspace workspace, ProjectData project, Origin origin)
		{
			// Destroy origin instance, if not null.
			origin?.Instance?.Destroy();
			// Create clone.
			MoldSection clone = MoldSection.Create(workspace, project, origin, this.Data);
			// Copy properties.
			MoldSection.CopyProperties(this, clone);
			// Return clone.
			return clone;
		}
		public static new void CopyProperties(MoldSection source, MoldSection target)
		{
			Instance.CopyProperties(source, target);

			target.Name = source.Name;
			target.DemoldingDirection = source.DemoldingDirection;
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// Call the base class's method.
			base.OnInitialize(dependencies);

			// Subscribe to events.
			this.DemoldingDirectionProperty.ValueChanged += this.HandleDemoldingDirectionChanged;
		}
		/// <summary>
		/// Detaches the handler attached in OnInitialize before the base cleanup runs.
		/// </summary>
		protected override void OnDestroy()
		{
			// Unsubscribe from events.
			this.DemoldingDirectionProperty.ValueChanged -= this.HandleDemoldingDirectionChanged;

			// Call the base class's method.
			base.OnDestroy();
		}

		/// <summary>
		/// Reads the current property value rather than e, and writes it as the direction vector of
		/// the model's surface config for ViewMode.DemoldingDirectionAngle.
		/// </summary>
		private void HandleDemoldingDirectionChanged(object sender, ValueChangedArgs<Real3> e)
		{
			// Update model's surface config.
			this.Model.GetSurfaceConfig(ViewMode.DemoldingDirectionAngle).DirectionVector = this.DemoldingDirection;
		}

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Only an exact MoldSection type is built; the null model gives the caption as the
			// name.
			entity = (context.EntityType == typeof(MoldSection) ? new MoldSection(context.EntityId, null) : null);
		}
		[EntityDeserialization]
		public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			Instance.Deserialize(context, entity);
			if (entity is MoldSection moldsection)
			{
				// Read after the base data, matching the order Serialize writes.
				context.Deserialize(moldsection.DemoldingDirectionProperty);
			}
		}
		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is MoldSection moldsection)
			{
				context.Environment.TryFind(out ProjectWorkspace workspace);
				// The dependency list holds only the workspace, with no origin.
				moldsection.Initialize(new EntityList() { workspace });
			}
		}
		[EntitySerialization]
		public static new void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Instance.Serialize(context, entity);
			if (entity is MoldSection moldsection)
			{
				context.Serialize(moldsection.DemoldingDirectionProperty);
			}
		}

		public static MoldSection Create(ProjectWorkspace workspace, ProjectData project, Origin origin, IModelData model)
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
			// Every argument is checked before anything is created, so a null argument leaves the
			// project unchanged.
			EntityList dependencies = new EntityList();
			// Add dependencies.
			dependencies.Add(workspace);
			dependencies.Add(origin);
			// Create instance.
			MoldSection instance = new MoldSection(model);
			instance.Initialize(dependencies);
			// Add instance to project.
			project.Attach(instance);
			// Return the new instance.
			return instance;
		}
		private MoldSection(IModelData model)
			: this(UniqueId.CreateFromPRNG(), model)
		{
		}
		public MoldSection(UniqueId id, IModelData model)
			: base(id, model)
		{
			// Set other properties.
			this.Name = model?.Name ?? "MoldSection".Caption();
			// The direction property has Visible set to false and no explicit starting value.
			this.Glyph = GlyphType.InstanceMoldSection;
			// Create properties.
			this.DemoldingDirectionProperty = new PropertyReal3()
			{
				Caption = "DemoldingDirection".Caption(),
				Visible = false
			};
			// Add features.
			this.AddFeature(this.DemoldingDirectionProperty);
		}

		#endregion
	}
}
