/*
 * Models a planar constraint defined by a support point and a unit normal, where the normal is
 * derived from an orientation choice and a rotation. Four feature properties hold the state, and
 * the wrapper properties read and write them. Change events drive the rest: an orientation or
 * rotation change recomputes Normal, and a support or normal change raises the parameter-changed
 * event. The entity framework builds instances through Create, Deserialize and Initialize.
 * OnInitialize creates the ConstraintPlaneGizmo and attaches the handlers, and OnDestroy undoes
 * both. Projection methods map a point or a ray onto the plane.
 */
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
	public sealed class ConstraintPlane : Constraint
	{
	#region Property

	public Real3 Normal
	{
		get
		{
			return NormalProperty.Value;
		}
		set
		{
			NormalProperty.Value = value;
		}
	}

	public Real3 Support
	{
		get
		{
			return SupportProperty.Value;
		}
		set
		{
			SupportProperty.Value = value;
		}
	}

	/// <summary>
	/// Orientation is stored as a ulong in the enumeration property, so the getter and setter cast
	/// between the enum and its underlying value.
	/// </summary>
	public OrientationValue Orientation
	{
		get
		{
			return (OrientationValue)OrientationProperty.Value;
		}
		set
		{
			OrientationProperty.Value = (ulong)value;
		}
	}
	public Quaternion Rotation
	{
		get
		{
			return RotationProperty.Value;
		}
		set
		{
			RotationProperty.Value = value;
		}
	}
	/// <summary>
	/// Get the normal vector of the plane.
	/// </summary>
	public IPropertyReal3 NormalProperty
	{
		get;
	}

	/// <summary>
	/// Get the support vector of the plane.
	/// </summary>
	public IPropertyReal3 SupportProperty
	{
		get;
	}

	public IPropertyEnumeration OrientationProperty
	{
		get;
	}

	public IPropertyQuaternion RotationProperty
	{
		get;
	}

	#endregion

	#region Operations (public)

	/// <summary>
	/// The copy gets its own name and project count through Create. Only Support and Normal are
	/// then copied, and the support is shifted by offset. Orientation and Rotation keep the copy's
	/// defaults.
	/// </summary>
	public override Constraint Clone(Project project, Ixbera.Base.Math.Real3 offset)
	{
		// Create the plane and copy the property values.
		ConstraintPlane copy = ConstraintPlane.Create(project);
		ConstraintPlane.CopyProperties(this, copy);
		copy.Support += offset;
		// Return the created plane.
		return copy;
	}

	/// <summary>
	/// Computes the orthogonal projection by subtracting the vertex's signed distance along the
	/// normal. This needs Normal to have unit length, which NormalProperty's coercion maintains.
	/// For example, with support (0,0,0), normal (0,0,1) and vertex (2,3,5), the dot product is 5
	/// and the result is (2,3,0). Every vertex has such a projection, so this always returns true.
	/// </summary>
	public override bool TryFindProjection(Ixbera.Base.Math.Real3 vertex, out Ixbera.Base.Math.Real3 projection)
	{
		projection = vertex - Function.ProductDot(this.Normal, vertex - this.Support) * this.Normal;
		return true;
	}

	/// <summary>
	/// Treats the ray as a line through its origin along its direction. The success flag and the
	/// point are whatever FindLinePlaneIntersection returns.
	/// </summary>
	public override bool TryFindProjection(WorldRay ray, out Ixbera.Base.Math.Real3 projection)
	{
		return Base.Physics.Algorithm.FindLinePlaneIntersection(this.Support, this.Normal, ray.Origin, ray.Direction, out projection);
	}
	#endregion

	#region Operations (other)

	/// <summary>
	/// Requires a ProjectWorkspace among the dependencies and throws ArgumentException without one.
	/// The gizmo is created only if none exists yet and is parented under the workspace's gizmo
	/// collection. The property handlers are attached afterwards.
	/// </summary>
	protected override void OnInitialize(IReadOnlyEntityList dependencies)
	{
		base.OnInitialize(dependencies);
		ProjectWorkspace workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault();
		if (workspace == null)
			throw new System.ArgumentException(string.Format("{0}.{1}: ", this.GetType(), nameof(OnInitialize)) + string.Format("Missing dependency ({0}).", typeof(ProjectWorkspace)));
		// Create the gizmo.
		if (this.Gizmo == null)
		{
			this.Gizmo = new Ixbera.Main.Design.ConstraintPlaneGizmo(this);
			this.Gizmo.Parent = workspace.Gizmos;
		}
		// Subscribe to parameter changed events.
		this.SubscribeEvents();
	}

	/// <summary>
	/// Reverses OnInitialize in opposite order: handlers are detached, then the gizmo is unparented
	/// and released, then the base cleanup runs.
	/// </summary>
	protected override void OnDestroy()
	{
		// Unsubscribe from parameter changed events.
		this.UnsubscribeEvents();
		// Destroy the gizmo.
		this.Gizmo.Parent = null;
		this.Gizmo = null;
		base.OnDestroy();
	}

	private void SubscribeEvents()
	{
		this.SupportProperty.ValueChanged += HandleSupportChanged;
		this.NormalProperty.ValueChanged += HandleNormalChanged;
		this.OrientationProperty.ValueChanged += this.HandleOrientationChanged;
		this.RotationProperty.ValueChanged += this.HandleRotationChanged;
	}

	private void UnsubscribeEvents()
	{
		this.SupportProperty.ValueChanged -= HandleSupportChanged;
		this.NormalProperty.ValueChanged -= HandleNormalChanged;
		this.OrientationProperty.ValueChanged -= this.HandleOrientationChanged;
		this.RotationProperty.ValueChanged -= this.HandleRotationChanged;
	}

	/// <summary>
	/// Rotates the base axis chosen by Orientation: Horizontal uses PositiveX3, Vertical uses
	/// PositiveX2 and Lateral uses PositiveX1. The result is assigned through NormalProperty, whose
	/// coercion normalizes it. A value outside the enum leaves Normal unchanged.
	/// </summary>
	private void UpdateNormal()
	{
		switch (this.Orientation)
		{
		default:
			break;
		case OrientationValue.Horizontal:
			this.Normal = this.Rotation * Ixbera.Base.Math.Real3.PositiveX3;
			break;
		case OrientationValue.Vertical:
			this.Normal = this.Rotation * Ixbera.Base.Math.Real3.PositiveX2;
			break;
		case OrientationValue.Lateral:
			this.Normal = this.Rotation * Ixbera.Base.Math.Real3.PositiveX1;
			break;
		}
	}
	#endregion

	#region Event handling

	/// <summary>
	/// Normal and support changes only forward a parameter-changed notification, because the gizmo
	/// subscribes to these properties itself.
	/// </summary>
	private void HandleNormalChanged(object sender, System.EventArgs e)
	{
		this.RaiseParameterChangedEvent();
	}

	private void HandleSupportChanged(object sender, System.EventArgs e)
	{
		this.RaiseParameterChangedEvent();
	}

	/// <summary>
	/// Switching orientation resets Rotation to identity so the new axis starts unrotated.
	/// UpdateNormal is then called directly, so the normal is refreshed whether or not the rotation
	/// assignment raised its own event.
	/// </summary>
	private void HandleOrientationChanged(object sender, ValueChangedArgs<ulong> e)
	{
		this.Rotation = Quaternion.Identity;
		this.UpdateNormal();
	}

	private void HandleRotationChanged(object sender, ValueChangedArgs<Quaternion> e)
	{
		this.UpdateNormal();
	}
	#endregion

	#region Operations (construction)
	/// <summary>
	/// Factory hook that builds a plane with the given id only when the requested type is exactly
	/// ConstraintPlane, and yields null for any other type.
	/// </summary>
	[EntityConstruction]
	public static void Create(IEntityConstructionContext context,
		out IEntity entity)
	{
		entity = context.EntityType == typeof(ConstraintPlane) ? new ConstraintPlane(context.EntityId) : null;
	}

	[EntityDeserialization]
	public static void Deserialize(IEntityDeserializationContext context,
		IEntity entity)
	{
		// Base constraint fields are read first, then the plane's properties in the same order
		// that Serialize writes them.
		Ixbera.Main.Design.Constraint.Deserialize(context, entity);
		if (entity is ConstraintPlane constraint)
		{
			context.Deserialize(constraint.SupportProperty);
			context.Deserialize(constraint.NormalProperty);
			// Orientation and Rotation are read only when the manifest build exceeds 1862.
			// Otherwise the constructor defaults, Horizontal and identity, remain, and the stored
			// Normal is kept as read.
			if (context.Manifest.Version.Build > 1862)
			{
				context.Deserialize(constraint.OrientationProperty);
				context.Deserialize(constraint.RotationProperty);
			}
		}
	}

	[EntityInitialization]
	public static void Initialize(IEntityInitializationContext context,
		IEntity entity)
	{
		// Looks up the workspace and the project data from the context and passes both to
		// Initialize whether or not each lookup succeeded.
		if (entity is ConstraintPlane constraint)
		{
			// Workspace.
			context.Environment.TryFind<ProjectWorkspace>(out ProjectWorkspace workspace);
			// Data.
			context.Content.TryFind<ProjectData>(out ProjectData data);
			// Gather the dependencies.
			EntityList dependencies = new EntityList() {
				workspace,
				data
			};
			// Apply the dependencies.
			constraint.Initialize(dependencies);
		}
	}

	[EntitySerialization]
	public static void Serialize(IEntitySerializationContext context, IEntity entity)
	{
		Ixbera.Main.Design.Constraint.Serialize(context, entity);
		if (entity is ConstraintPlane constraint)
		{
			context.Serialize(constraint.SupportProperty);
			context.Serialize(constraint.NormalProperty);
			context.Serialize(constraint.OrientationProperty);
			context.Serialize(constraint.RotationProperty);
		}
	}
	#region Static operations

	/// <summary>
	/// Copies only Support and Normal and leaves the target's Orientation and Rotation as they are.
	/// </summary>
	public static void CopyProperties(ConstraintPlane source, ConstraintPlane target)
	{
		target.Support = source.Support;
		target.Normal = source.Normal;
	}

	/// <summary>
	/// Pre-increments the project's constraint count to number the name: a count of 3 becomes 4,
	/// and the plane is named "Constraint 4 - Plane". The plane is then initialized with the
	/// project's workspace and data and linked under the layout root.
	/// </summary>
	public static ConstraintPlane Create(Project project)
	{
		    ConstraintPlane constraint = new ConstraintPlane();
		    constraint.Name = string.Format("Constraint {0} - Plane", ++project.Data.ConstraintCount);
		    EntityList dependencies = new EntityList() {
		        project.Workspace,
		        project.Data,
		    };
		    constraint.Initialize(dependencies);
		    constraint.LinkParent(project.Data.LayoutRoot);

		    return constraint;
	}
	#endregion
	#endregion

	#region Construction

	/// <summary>
	/// Gets a new id from UniqueId.CreateFromPRNG.
	/// </summary>
	public ConstraintPlane() : this(UniqueId.CreateFromPRNG())
	{
	}

	/// <summary>
	/// Each property is created and registered as a feature here. Event handlers are attached
	/// later, in OnInitialize, not in the constructor.
	/// </summary>
	public ConstraintPlane(UniqueId id) : base(id)
	{
		this.Glyph = GlyphType.DesignConstraintPlane;
		{
			// Normal cannot be edited directly. Its coercion normalizes every assigned value and
			// substitutes PositiveX3 when the vector is within 1e-06 of zero.
			IPropertyReal3 feature = this.NormalProperty = new PropertyReal3 {
				Caption = Format.Caption(nameof(Normal)),
				Coercion = (v) => Function.IsApproxZero(v, 1e-06)? Ixbera.Base.Math.Real3.PositiveX3 : Function.Normalization(v),
				Value = Ixbera.Base.Math.Real3.PositiveX3,
				Editable = false,
			};
			base.AddFeature(feature, -1);
		}
		{
			IPropertyReal3 feature = this.SupportProperty = new PropertyReal3 {
				Caption = Format.Caption(nameof(Support)),
				Value = Ixbera.Base.Math.Real3.Zero,
			};
			base.AddFeature(feature, -1);
		}
		{
			IPropertyEnumeration feature = this.OrientationProperty = new PropertyEnumeration {
				Caption = Format.Caption(nameof(Orientation)),
				Type = typeof(OrientationValue),
				Value = (ulong)OrientationValue.Horizontal,
			};
			base.AddFeature(feature, -1);
		}
		{
			IPropertyQuaternion feature = this.RotationProperty = new PropertyQuaternion {
				Caption = Format.Caption(nameof(Rotation)),
				Value = Quaternion.Identity,
			};
			base.AddFeature(feature, -1);
		}
		// Derives Normal from the default Horizontal orientation and identity rotation, which
		// gives PositiveX3, the same as the initial Normal value.
		this.UpdateNormal();
	}
	#endregion

	#region Types

	/// <summary>
	/// Stored in OrientationProperty as its ulong value, 0 to 2 in declaration order; UpdateNormal
	/// maps each value to a base axis.
	/// </summary>
	public enum OrientationValue : ulong
	{
		Horizontal,
		Vertical,
		Lateral
	}
	#endregion
	}
}
