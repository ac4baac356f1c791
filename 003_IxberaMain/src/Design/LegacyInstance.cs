/*
 * Models a placed legacy instance as an entity whose state lives in bindable property features: a
 * domain, demolding direction, parting plane, partial yield, model reference, transform and a
 * constraint list. The constructor creates and registers these features, and the static Create,
 * Deserialize and Initialize hooks build, load and then initialize the entity. OnInitialize binds
 * the parting plane to the project's projected plane, hooks the current values' events and then
 * subscribes to its own properties. Change handlers move event hooks from the previous to the
 * current domain, model or plane and rerun the matching updates. OnDestroy undoes the
 * subscriptions before clearing references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Design
{
	public sealed partial class LegacyInstance : PresentableEntity
	{
		// Public properties
		public IDomain Domain
		{
			// Returns null when the property holds no entity or one that isn't an IDomain, so
			// callers must null-check.
			get { return this.DomainProperty.Value as IDomain; }
			set { this.DomainProperty.Value = value; }
		}

		public Real3 DemoldingDirection
		{
			get { return this.DemoldingDirectionProperty.Value; }
			set { this.DemoldingDirectionProperty.Value = value; }
		}

		public PartingPlane PartingPlane
		{
			get { return this.PartingPlaneProperty.Value as PartingPlane; }
			set { this.PartingPlaneProperty.Value = value; }
		}

		public double PartialYield
		{
			get { return this.PartialYieldProperty.Value; }
			set { this.PartialYieldProperty.Value = value; }
		}

		/// <summary>
		/// Created in OnInitialize from the application's data provider and null before
		/// initialization.
		/// </summary>
		public IFaceTree Faces
		{
			get;
			private set;
		}

		public Model Model
		{
			get { return this.ModelProperty.Value as Model; }
			set { this.ModelProperty.Value = value; }
		}

		public bool Visible
		{
			get { return this.VisibleProperty.Boolean; }
			set { this.VisibleProperty.Boolean = value; }
		}

		public Real3 Position
		{
			get { return this.PositionProperty.Value; }
			set { this.PositionProperty.Value = value; }
		}

		public Quaternion Rotation
		{
			get { return this.RotationProperty.Value; }
			set { this.RotationProperty.Value = value; }
		}

		public Real3 Scale
		{
			get { return this.ScaleProperty.Value; }
			set { this.ScaleProperty.Value = value; }
		}

		public IEnumerable<Constraint> Constraints
		{
			// Yields only the Constraint items of the list and skips other entity types.
			get { return this.ConstraintList.Filter<Constraint>(); }
		}

		public bool Modified
		{
			get { return this.ModifiedProperty.Boolean; }
			set { ModifiedProperty.Boolean = value; }
		}

		/// <summary>
		/// Created in OnInitialize; until then SelectDomainCoroutine sees null and does nothing.
		/// </summary>
		private DomainSelector DomainSelector
		{
			get;
			set;
		}

		// Public members

		public IPropertyEntity DomainProperty { get; }

		/// <summary>
		/// Runs SelectDomain, which starts the selection coroutine.
		/// </summary>
		public ICommand SelectDomainCommand { get; }

		public IPropertyReal3 DemoldingDirectionProperty { get; }

		public IPropertyEntity PartingPlaneProperty { get; }

		public IPropertyReal PartialYieldProperty { get; }

		public IPropertyEntity ModelProperty { get; }

		public IPropertyEntity SketchProperty { get; }

		public IPropertyEntity DetailProperty { get; }

		public IPropertyEntity GizmoProperty { get; }

		public IPropertyLogical VisibleProperty { get; }

		public IPropertyReal3 PositionProperty { get; }

		public IPropertyQuaternion RotationProperty { get; }

		public IPropertyReal3 ScaleProperty { get; }

		/// <summary>
		/// Unlike the properties, this list is not registered as a feature; it is serialized on its
		/// own and watched through ItemsChanged.
		/// </summary>
		public EntityList ConstraintList { get; }

		public IPropertyLogical ModifiedProperty { get; }

		// Protected methods

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// Base method
			base.OnInitialize(dependencies);
			// Resolve dependencies
			var data = dependencies.Filter<ProjectData>().FirstOrDefault() ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: " + $"Missing dependency ({typeof(ProjectData)}).");
			// Parameters
			this.Faces = Application.Instance.DataProvider.CreateFaceTree();
			this.DomainSelector = new DomainSelector();
			// Parting plane
			this.PartingPlaneProperty.Source = data.Demolding.ProjectedPartingPlaneProperty;
			// The source is bound first so PartingPlane already reads the project's plane.
			// Existing plane, model and domain values are hooked directly here because
			// SubscribeEvents runs last, so the change handlers never see these initial values.
			if (this.PartingPlane != null)
			{
				SetPlane(this.PartingPlane);
			}
			// Model
			if (this.Model != null)
			{
				SetModel(this.Model);
			}
			// Domain
			if (this.Domain != null)
			{
				SetDomain(Domain);
			}
			// Update
			UpdateTint();
			// Runs once so derived state reflects the loaded values before change events start
			// driving updates.
			UpdateAngleProjection();
			UpdateTransform();
			// Subscribe
			SubscribeEvents();
		}

		/// <summary>
		/// Unsubscribes first so the property resets below don't run the change handlers.
		/// </summary>
		protected override void OnDestroy()
		{
			// Unsubscribe
			UnsubscribeEvents();
			// Model
			if (this.Domain != null)
			{
				UnsetDomain(this.Domain);
			}
			if (this.Model != null)
			{
				UnsetModel(this.Model);
			}
			this.Domain = null;
			// With handlers already unsubscribed, clearing Domain and Model does not unhook their
			// events; those hooks are removed explicitly above.
			this.Model = null;
			this.ConstraintList.Clear();
			// Parting plane
			if (this.PartingPlane != null)
			{
				UnsetPlane(this.PartingPlane);
			}
			// The plane's hooks are removed just above while its value is still readable; dropping
			// the source then detaches this property from the project's projected plane.
			PartingPlaneProperty.Source = null;
			// Base method
			base.OnDestroy();
		}

		// Private methods

		private void UnsetDomain(IDomain domain)
		{
			// Must remove exactly the handlers SetDomain adds, so a replaced domain no longer
			// drives this instance's updates.
			domain.DisplayColorProperty.ValueChanged -= HandleDomainDisplayColorChanged;
			domain.MaterialProperty.ValueChanged -= HandleMaterialChanged;
		}

		private void SetDomain(IDomain domain)
		{
			// These hooks react to changes inside the domain, such as its color or material, as
			// opposed to DomainProperty being reassigned.
			domain.DisplayColorProperty.ValueChanged += HandleDomainDisplayColorChanged;
			domain.MaterialProperty.ValueChanged += HandleMaterialChanged;
		}

		private void UnsetModel(Model model)
		{
			model.Data.TranslationProperty.ValueChanged -= HandleModelTransformChanged;
			model.Data.RotationProperty.ValueChanged -= HandleModelTransformChanged;
			model.Data.ScaleProperty.ValueChanged -= HandleModelTransformChanged;
			model.ModifiedProperty.ValueChanged -= HandleModelModifiedChanged;
		}

		private void SetModel(Model model)
		{
			// One handler serves translation, rotation and scale, so any transform change of the
			// model reruns UpdateTransform; the modified flag is tracked separately.
			model.Data.TranslationProperty.ValueChanged += HandleModelTransformChanged;
			model.Data.RotationProperty.ValueChanged += HandleModelTransformChanged;
			model.Data.ScaleProperty.ValueChanged += HandleModelTransformChanged;
			model.ModifiedProperty.ValueChanged += HandleModelModifiedChanged;
		}

		private void UnsetPlane(PartingPlane plane)
		{
			plane.NormalProperty.ValueChanged -= HandlePlaneParameterChanged;
			plane.SupportProperty.ValueChanged -= HandlePlaneParameterChanged;
		}

		private void SetPlane(PartingPlane plane)
		{
			// Normal and support share one handler, since a change to either reruns the angle
			// projection.
			plane.NormalProperty.ValueChanged += HandlePlaneParameterChanged;
			plane.SupportProperty.ValueChanged += HandlePlaneParameterChanged;
		}

		/// <summary>
		/// Hue is drawn uniformly from [0, 1) by a fresh Random on each call, with saturation and
		/// lightness fixed at 0.5 and full opacity, so tints differ only in hue.
		/// </summary>
		private Color CreateRandomTint()
		{
			var hue = new Random().NextDouble();
			var lum = 0.5;
			var sat = 0.5;
			var alpha = 1.0;
			// HSL to RGB
			return Color.FromHSL(hue, sat, lum, alpha);
		}

		private Real3 ApplyConstraint(Real3 newPosition)
		{
			return default(Real3);
		}

		private void UpdateTint()
		{
		}

		private void UpdateAngleProjection()
		{
		}

		private void UpdateTransform()
		{
		}

		/// <summary>
		/// Resets the yield, then sets it by cases: no domain leaves 0, a domain whose material
		/// isn't an ICastingMaterial returns early at 0, and a casting material gives 100. The
		/// property's coercion keeps the value within 0 to 100.
		/// </summary>
		private void UpdateYield()
		{
			// Extent
			PartialYield = 0.0;

			// Domain update
			if (Domain != null)
			{
				if (!(Domain.Material is ICastingMaterial material))
				{
					return;
				}
				// Yield value
				PartialYield = 100.0;
			}
		}

		private void SubscribeEvents()
		{
			// Parameter changed
			DemoldingDirectionProperty.ValueChanged += HandleDemoldingDirectionChanged;
			// The instance's own position, rotation and scale share the model's transform handler,
			// so a change from either source reruns UpdateTransform.
			PartingPlaneProperty.ValueChanged += HandlePartingPlaneChanged;
			DomainProperty.ValueChanged += HandleDomainChanged;
			ModelProperty.ValueChanged += HandleModelChanged;
			VisibleProperty.ValueChanged += HandleVisibleChanged;
			PositionProperty.ValueChanged += HandleModelTransformChanged;
			RotationProperty.ValueChanged += HandleModelTransformChanged;
			ScaleProperty.ValueChanged += HandleModelTransformChanged;
			ConstraintList.ItemsChanged += HandleConstraintsChanged;
		}

		private void UnsubscribeEvents()
		{
			// Parameter changed
			DemoldingDirectionProperty.ValueChanged -= HandleDemoldingDirectionChanged;
			// Mirrors SubscribeEvents one for one, so after OnDestroy none of these handlers stay
			// attached.
			PartingPlaneProperty.ValueChanged -= HandlePartingPlaneChanged;
			DomainProperty.ValueChanged -= HandleDomainChanged;
			ModelProperty.ValueChanged -= HandleModelChanged;
			VisibleProperty.ValueChanged -= HandleVisibleChanged;
			PositionProperty.ValueChanged -= HandleModelTransformChanged;
			RotationProperty.ValueChanged -= HandleModelTransformChanged;
			ScaleProperty.ValueChanged -= HandleModelTransformChanged;
			ConstraintList.ItemsChanged -= HandleConstraintsChanged;
		}

		private void HandleDemoldingDirectionChanged(object sender, ValueChangedArgs<Real3> e)
		{
			// Update
			UpdateAngleProjection();
		}

		/// <summary>
		/// Moves the Normal and Support hooks from the old plane to the new one; either side may be
		/// null or another entity type, and then that step is skipped.
		/// </summary>
		private void HandlePartingPlaneChanged(object sender, ValueChangedArgs<IEntity> e)
        {
			// Plane events
			if (e.PreviousValue is PartingPlane prev)
            {
				UnsetPlane(prev);
			}
			if (e.CurrentValue is PartingPlane curr)
			{
				SetPlane(curr);
			}

			// Update
			UpdateAngleProjection();
		}

		private void HandlePlaneParameterChanged(object sender, ValueChangedArgs<Real3> e)
		{
			// Update
			UpdateAngleProjection();
		}

		/// <summary>
		/// A material change can alter both the angle projection and the yield, since UpdateYield
		/// depends on whether the material is a casting material.
		/// </summary>
		private void HandleMaterialChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			// Update
			UpdateAngleProjection();
			UpdateYield();
		}

		/// <summary>
		/// Moves the hooks the same way as for the plane, then recomputes tint, angle projection
		/// and yield for the new domain; a null domain resets the yield to 0.
		/// </summary>
		private void HandleDomainChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			// Domain events
			if (e.PreviousValue is IDomain prev)
			{
				UnsetDomain(prev);
			}
			if (e.CurrentValue is IDomain curr)
			{
				SetDomain(curr);
			}

			// Update
			UpdateTint();
			UpdateAngleProjection();
			UpdateYield();
		}

		/// <summary>
		/// Moves the transform and modified-flag hooks to the new model; afterwards only the
		/// transform is refreshed.
		/// </summary>
		private void HandleModelChanged(object sender, ValueChangedArgs<IEntity> e)
        {
			// Model events
			if (e.PreviousValue is Model prev)
			{
				UnsetModel(prev);
			}
			if (e.CurrentValue is Model curr)
			{
				SetModel(curr);
			}

			// Update
			UpdateTransform();
        }

		private void HandleDomainDisplayColorChanged(object sender, EventArgs e)
		{
			// Update
			UpdateTint();
		}

		private void HandleModelTransformChanged(object sender, EventArgs e)
		{
			// Update
			UpdateTransform();
		}

		private void HandleGizmoInteracted(object sender, GizmoInteractedEventArgs e)
		{
			// Opens the application's entity dialog for this instance.
			Application.Instance.UserInterface.ShowEntityDialog(this);
		}

		private void HandleConstraintParameterChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Attaches ParameterChanged on insertion and detaches it on removal; other list actions
		/// and non-Constraint items are ignored.
		/// </summary>
		private void HandleConstraintsChanged(object sender, ListItemsChangedArgs e)
		{
			if (e.Action == ListItemsChangedAction.Insert && e.Item is Constraint add)
			{
				add.ParameterChanged += HandleConstraintParameterChanged;
			}
			else if (e.Action == ListItemsChangedAction.Remove && e.Item is Constraint rem)
			{
				rem.ParameterChanged -= HandleConstraintParameterChanged;
			}
		}

		/// <summary>
		/// Only ever raises Modified: it becomes true when the model reports modified, while a null
		/// model or a cleared model flag leaves it unchanged.
		/// </summary>
		private void HandleModelModifiedChanged(object sender, ValueChangedArgs<Logical> e)
		{
			if (this.Model?.Modified ?? false)
			{
				this.Modified = true;
			}
		}

		private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e)
		{
		}

		// Statics

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Yields null for any requested type other than LegacyInstance and passes the
			// context's id to the new instance.
			entity = context.EntityType == typeof(LegacyInstance) ? new LegacyInstance(context.EntityId) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			if (entity is LegacyInstance instance)
			{
				context.Deserialize(instance.DomainProperty);
				context.Deserialize(instance.DemoldingDirectionProperty);
				// Reads in the same order Serialize writes. The parting plane is read only when
				// the manifest build exceeds 1810, and the yield only from build 1888 on;
				// otherwise those properties keep their constructor values, so PartialYield stays
				// 0.
				if (context.Manifest.Version.Build > 1810)
				{
					context.Deserialize(instance.PartingPlaneProperty);
				}
				if (context.Manifest.Version.Build >= 1888)
				{
					context.Deserialize(instance.PartialYieldProperty);
				}
				context.Deserialize(instance.ModelProperty);
				context.Deserialize(instance.PositionProperty);
				context.Deserialize(instance.RotationProperty);
				context.Deserialize(instance.ScaleProperty);
				context.Deserialize(instance.ConstraintList);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			// Both lookups may fail and leave their variables null; OnInitialize requires a
			// ProjectData among these dependencies and throws an ArgumentException when it finds
			// none.
			if (entity is LegacyInstance instance)
			{
				// Resolve dependencies
				context.Environment.TryFind<ProjectWorkspace>(out var workspace);
				context.Content.TryFind<ProjectData>(out var data);
				var res2 = new EntityList { workspace, data };
				// Base method
				instance.Initialize(res2);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			// Visible and Modified are not written, so a loaded instance starts with both at their
			// constructor value of true.
			if (entity is LegacyInstance instance)
			{
				context.Serialize(instance.DomainProperty);
				context.Serialize(instance.DemoldingDirectionProperty);
				context.Serialize(instance.PartingPlaneProperty);
				context.Serialize(instance.PartialYieldProperty);
				context.Serialize(instance.ModelProperty);
				context.Serialize(instance.PositionProperty);
				context.Serialize(instance.RotationProperty);
				context.Serialize(instance.ScaleProperty);
				context.Serialize(instance.ConstraintList);
			}
		}

		// Constructors

		public LegacyInstance()
			: this(UniqueId.CreateFromPRNG())
		{
		}

		/// <summary>
		/// Each property is created with its caption and defaults, registered with AddFeature and
		/// then exposed through its get-only member; the constraint list is built without
		/// AddFeature.
		/// </summary>
		public LegacyInstance(UniqueId id)
			: base(id)
		{
			// Domain
			var domainentity = new PropertyEntity { Caption = Format.Caption(nameof(Domain)), Editable = true, Mutable = true };
			base.AddFeature(domainentity);
			this.DomainProperty = domainentity;
			// Select command
			var command = new Command { Caption = Format.Caption(nameof(SelectDomain)), Glyph = GlyphType.ItemSelect, Action = SelectDomain };
			base.AddFeature(command);
			this.SelectDomainCommand = command;
			// Demolding direction
			var dir = new PropertyReal3 { Caption = Format.Caption(nameof(DemoldingDirection)), Value = Real3.Zero };
			base.AddFeature(dir);
			this.DemoldingDirectionProperty = dir;
			// Parting plane
			var pln = new PropertyEntity { Caption = Format.Caption(nameof(PartingPlane)) };
			base.AddFeature(pln);
			this.PartingPlaneProperty = pln;
			// Partial yield
			var @int = new PropertyReal { Caption = Format.Caption(nameof(PartialYield)), Unit = "%", Coercion = x => Function.Clamp(x, 0.0, 100.0), Value = 0.0 };
			base.AddFeature(@int);
			this.PartialYieldProperty = @int;
			// Model
			var mod = new PropertyEntity { Caption = Format.Caption(nameof(Model)), Editable = false };
			base.AddFeature(mod);
			this.ModelProperty = mod;
			// Visibility
			var vis = new PropertyLogical { Caption = Format.Caption(nameof(Visible)), GlyphFalse = GlyphType.VisibilityFalse, GlyphTrue = GlyphType.VisibilityTrue, Boolean = true };
			base.AddFeature(vis);
			this.VisibleProperty = vis;
			// Position
			var pos = new PropertyReal3 { Caption = Format.Caption(nameof(Position)), Value = Real3.Zero };
			base.AddFeature(pos);
			this.PositionProperty = pos;
			// Orientation
			var rot = new PropertyQuaternion { Caption = Format.Caption(nameof(Rotation)), Value = Quaternion.Identity };
			base.AddFeature(rot);
			this.RotationProperty = rot;
			// Scale
			var scl = new PropertyReal3 { Caption = Format.Caption(nameof(Scale)), Value = Real3.One };
			base.AddFeature(scl);
			this.ScaleProperty = scl;
			// Constraints
			this.ConstraintList = new EntityList();
			// Modified
			var mdf = new PropertyLogical { Caption = Format.Caption(nameof(Modified)), Visible = false, Editable = false, Boolean = true };
			base.AddFeature(mdf);
			this.ModifiedProperty = mdf;
		}
	}
}
