/*
 * Instance type that reports neither casting nor molding and holds no data beyond the base
 * instance. It is created either by the validating Create factory, which initializes it with
 * workspace and origin and attaches it to the project, or by the persistence hooks, which
 * construct it with a null model, delegate reading and writing to Instance and initialize it with
 * the workspace found in the environment. Clone swaps out the origin's existing instance for one
 * built on the same model data.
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
	public sealed class UnknownObject : Instance
	{
		#region Properties

		/// <summary>
		/// Both flags are false, unlike the casting and molding instance types.
		/// </summary>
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
				return false;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// A null origin passes the ?. chain but is rejected by Create with ArgumentNullException.
		/// </summary>
		public override Instance Clone(ProjectWorkspace workspace, ProjectData project, Origin origin)
		{
			// Destroy origin instance, if not null.
			origin?.Instance?.Destroy();
			// Create clone.
			UnknownObject clone = UnknownObject.Create(workspace, project, origin, this.Data);
			// Copy properties.
			UnknownObject.CopyProperties(this, clone);
			// Return clone.
			return clone;
		}
		public static new void CopyProperties(UnknownObject source, UnknownObject target)
		{
			Instance.CopyProperties(source, target);
			target.Name = source.Name;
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
			// Returns null for any type but UnknownObject; the name then comes from the caption.
			entity = (context.EntityType == typeof(UnknownObject) ? new UnknownObject(context.EntityId, null) : null);
		}
		[EntityDeserialization]
		public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			Instance.Deserialize(context, entity);
		}
		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is UnknownObject unknownobject)
			{
				context.Environment.TryFind(out ProjectWorkspace workspace);
				// Unlike Create, this passes no origin dependency.
				unknownobject.Initialize(new EntityList() { workspace });
			}
		}
		[EntitySerialization]
		public static new void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Instance.Serialize(context, entity);
		}

		public static UnknownObject Create(ProjectWorkspace workspace, ProjectData project, Origin origin, IModelData model)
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
			UnknownObject instance = new UnknownObject(model);
			// Initialization comes after all four null checks and before the project attaches the
			// instance.
			instance.Initialize(dependencies);
			// Add instance to project.
			project.Attach(instance);
			// Return the new instance.
			return instance;
		}
		private UnknownObject(IModelData model)
			: this(UniqueId.CreateFromPRNG(), model)
		{
		}
		/// <summary>
		/// Uses the model's name when there is one, else the UnknownObject caption.
		/// </summary>
		public UnknownObject(UniqueId id, IModelData model)
			: base(id, model)
		{
			// Set other properties.
			this.Name = model?.Name ?? "UnknownObject".Caption();
			this.Glyph = GlyphType.InstanceUnknownObject;
		}

		#endregion
	}
}
