/*
 * Models a feeder asset whose settings live in property objects. The plain properties read and
 * write through those objects, so editing, coercion and persistence all see the same values. The
 * constructor builds every property, including three owned TeleFeederConfig entities, and ties
 * editability to a license check. Initialization fills the configuration list, equalizes the
 * diameters of circular parts and then subscribes to events, and destruction unsubscribes first.
 * The static hooks construct, serialize, deserialize and initialize instances, and instantiate and
 * material requests are passed out to external subscribers through this class's own events.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;

using static Ixbera.Base.Math.Function;
using static Ixbera.Base.Text.Format;

namespace Ixbera.Main.Design.Extension.Obnevo
{
	public class TeleFeeder : Asset
	{
		/// <summary>
		/// Backing delegates for the custom event accessors below; they are null while nobody
		/// subscribes, which is why every raise uses ?.Invoke.
		/// </summary>
		private TeleFeederInstantiateRequestEventHandler  _InstantiateRequested;
		private TeleFeederMaterialsRequestEventHandler    _MaterialsRequested;

		public event TeleFeederInstantiateRequestEventHandler InstantiateRequested
		{
			add    { this._InstantiateRequested += value; }
			remove { this._InstantiateRequested -= value; }
		}
		public event TeleFeederMaterialsRequestEventHandler MaterialsRequested
		{
			add    { this._MaterialsRequested += value; }
			remove { this._MaterialsRequested -= value; }
		}

		/// <summary>
		/// Set only in the constructor from the license check, so an existing instance keeps the
		/// editability it was created with.
		/// </summary>
		public Boolean WriteAccess
		{
			get;
		}

		public Double ThermalModulus
		{
			get => this.ThermalModulusProperty.Value;
			set => this.ThermalModulusProperty.Value = value;
		}
		public TeleFeederShapeEnum Shape
		{
			// The enumeration property stores a raw UInt64, so both accessors cast; the
			// constructor's default raw value is 1.
			get => (TeleFeederShapeEnum)this.ShapeProperty.Value;
			set => this.ShapeProperty.Value = (UInt64)value;
		}
		public Boolean OvalCap
		{
			get => this.OvalCapProperty.Boolean;
			set => this.OvalCapProperty.Boolean = value;
		}
		public Boolean OvalBase
		{
			get => this.OvalBaseProperty.Boolean;
			set => this.OvalBaseProperty.Boolean = value;
		}
		public Real2 DiameterMax
		{
			get => this.DiameterMaxProperty.Value;
			set => this.DiameterMaxProperty.Value = value;
		}
		public Real2 DiameterSupport
		{
			get => this.DiameterSupportProperty.Value;
			set => this.DiameterSupportProperty.Value = value;
		}
		public Real2 DiameterNeck
		{
			get => this.DiameterNeckProperty.Value;
			set => this.DiameterNeckProperty.Value = value;
		}
		public IMaterial MaterialCap
		{
			// The as-cast yields null when the property holds no entity or an entity that is not
			// an IMaterial.
			get => this.MaterialCapProperty.Value as IMaterial;
			set => this.MaterialCapProperty.Value = value;
		}
		public IMaterial MaterialBase
		{
			get => this.MaterialBaseProperty.Value as IMaterial;
			set => this.MaterialBaseProperty.Value = value;
		}
		/// <summary>
		/// These three casts expect the owned TeleFeederConfig instances created in the
		/// constructor; CopyTo copies into these instances instead of replacing them.
		/// </summary>
		public TeleFeederConfig DeliveryState
		{
			get => (TeleFeederConfig)this.DeliveryStateProperty.Value;
			private set => this.DeliveryStateProperty.Value = value;
		}
		public TeleFeederConfig MediumCompaction
		{
			get => (TeleFeederConfig)this.MediumCompactionProperty.Value;
			private set => this.MediumCompactionProperty.Value = value;
		}
		public TeleFeederConfig HighCompaction
		{
			get => (TeleFeederConfig)this.HighCompactionProperty.Value;
			private set => this.HighCompactionProperty.Value = value;
		}
		/// <summary>
		/// Reads ConfigurationList through Filter&lt;TeleFeederConfig&gt;; the list stays empty
		/// until UpdateConfigurationList runs during initialization.
		/// </summary>
		public IEnumerable<TeleFeederConfig> Configurations
		{
			get => this.ConfigurationList.Filter<TeleFeederConfig>();
		}

		public IPropertyReal ThermalModulusProperty
		{
			get;
		}
		public IPropertyEnumeration ShapeProperty
		{
			get;
		}
		public IPropertyLogical OvalCapProperty
		{
			get;
		}
		public IPropertyLogical OvalBaseProperty
		{
			get;
		}
		public IPropertyReal2 DiameterMaxProperty
		{
			get;
		}
		public IPropertyReal2 DiameterSupportProperty
		{
			get;
		}
		public IPropertyReal2 DiameterNeckProperty
		{
			get;
		}
		public IPropertyEntity MaterialCapProperty
		{
			get;
		}
		public IPropertyEntity MaterialBaseProperty
		{
			get;
		}
		public IPropertyEntity DeliveryStateProperty
		{
			get;
		}
		public IPropertyEntity MediumCompactionProperty
		{
			get;
		}
		public IPropertyEntity HighCompactionProperty
		{
			get;
		}
		public IEntityList ConfigurationList
		{
			get;
		}
		public EntityTableView ConfigurationTableView
		{
			get;
		}

		/// <summary>
		/// The default constructor gives the clone a fresh random id; it is initialized with an
		/// empty dependency list, as the static Initialize hook does, before its values are copied
		/// over.
		/// </summary>
		public override Asset Clone()
		{
			TeleFeeder clone = new TeleFeeder();

			clone.Initialize(new EntityList());
			clone.CopyFrom(this);

			return clone;
		}

		/// <summary>
		/// Goes through source.CopyTo, so both copy directions share one routine.
		/// </summary>
		public void CopyFrom(TeleFeeder source)
		{
			if (source == null)
			{
				throw new Exception("The source reference cannot be null.");
			}

			source.CopyTo(this);
		}

		public void CopyTo(TeleFeeder target)
		{
			if (target == null)
			{
				throw new Exception("The target reference cannot be null.");
			}

			base.CopyTo(target);

			// The oval flags are set before the diameters, so coercion of the diameters reads the
			// target's new flags: a source with OvalCap true and DiameterMax (30, 20) keeps (30,
			// 20), whereas with the target still circular it would become (30, 30).
			target.ThermalModulus = this.ThermalModulus;
			target.OvalCap = this.OvalCap;
			target.OvalBase = this.OvalBase;
			target.DiameterMax = this.DiameterMax;
			target.DiameterSupport = this.DiameterSupport;
			target.DiameterNeck = this.DiameterNeck;
			target.Shape = this.Shape;
			target.MaterialCap = this.MaterialCap;
			target.MaterialBase = this.MaterialBase;

			// Copies into the target's own config instances, so the handlers the target's
			// SubscribeEvents attached to those instances stay wired.
			this.DeliveryState.CopyTo(target.DeliveryState);
			this.MediumCompaction.CopyTo(target.MediumCompaction);
			this.HighCompaction.CopyTo(target.HighCompaction);
		}

		/// <summary>
		/// Raises MaterialsRequested with fresh args for subscribers to fill; without a subscriber
		/// the args' Materials comes back unchanged from its initial state.
		/// </summary>
		public IEnumerable<IMaterial> GetCatalogMaterials()
		{
			var e = new TeleFeederMaterialsRequestEventArgs();

			this._MaterialsRequested?.Invoke(this, e);

			return e.Materials;
		}

		/// <summary>
		/// The list is rebuilt and the diameters normalized from whatever values construction,
		/// deserialization or copying left in place.
		/// </summary>
		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);

			this.UpdateConfigurationList();
			this.UpdateDiameterProperties();

			// Delegates stack, so a second initialization without OnDestroy in between would
			// attach every handler twice and forward each request twice.
			this.SubscribeEvents(); // MUST occur after initialization.
		}

		protected override void OnDestroy()
		{
			// Detaches while the configs and properties are still reachable through this instance.
			this.UnsubscribeEvents(); // Occur before destruction.

			base.OnDestroy();
		}

		/// <summary>
		/// Binds to the three config instances current at this moment; an instance assigned later
		/// through the private setters would not be wired.
		/// </summary>
		private void SubscribeEvents()
		{
			this.DeliveryState.InstantiateRequested    += this.HandleInstantiateRequested;
			this.MediumCompaction.InstantiateRequested += this.HandleInstantiateRequested;
			this.HighCompaction.InstantiateRequested   += this.HandleInstantiateRequested;

			this.OvalCapProperty.ValueChanged          += this.HandleOvalPropertyChanged;
			this.OvalBaseProperty.ValueChanged         += this.HandleOvalPropertyChanged;
		}

		private void UnsubscribeEvents()
		{
			this.DeliveryState.InstantiateRequested    -= this.HandleInstantiateRequested;
			this.MediumCompaction.InstantiateRequested -= this.HandleInstantiateRequested;
			this.HighCompaction.InstantiateRequested   -= this.HandleInstantiateRequested;

			this.OvalCapProperty.ValueChanged          -= this.HandleOvalPropertyChanged;
			this.OvalBaseProperty.ValueChanged         -= this.HandleOvalPropertyChanged;
		}

		/// <summary>
		/// Clearing first keeps repeated calls from duplicating entries; the order (delivery,
		/// medium, high) is the row order shown in the configuration table.
		/// </summary>
		private void UpdateConfigurationList()
		{
			this.ConfigurationList.Clear();
			this.ConfigurationList.Add(this.DeliveryState);
			this.ConfigurationList.Add(this.MediumCompaction);
			this.ConfigurationList.Add(this.HighCompaction);
		}

		/// <summary>
		/// For example, with OvalCap false a DiameterMax of (40, 25) becomes (40, 40) with the
		/// second component locked; turning OvalCap back on unlocks it but keeps (40, 40).
		/// </summary>
		private void UpdateDiameterProperties()
		{
			if (this.OvalCap == true) // Oval.
			{
				this.DiameterMaxProperty.Component2.Editable = true; // No changes.
			}
			else                      // Circular.
			{
				this.DiameterMaxProperty.Component2.Editable = false; // Read-only.
				this.DiameterMax = new Real2(this.DiameterMax.X1, this.DiameterMax.X1); // Same as Diameter1.
			}

			if (this.OvalBase == true) // Oval.
			{
				this.DiameterSupportProperty.Component2.Editable = true; // No changes.
				this.DiameterNeckProperty.Component2.Editable    = true; // No changes.
			}
			else                       // Circular.
			{
				this.DiameterSupportProperty.Component2.Editable = false; // Read-only.
				this.DiameterSupport = new Real2(this.DiameterSupport.X1, this.DiameterSupport.X1); // Same as Diameter1.
				this.DiameterNeckProperty.Component2.Editable    = false; // Read-only.
				this.DiameterNeck = new Real2(this.DiameterNeck.X1, this.DiameterNeck.X1); // Same as Diameter1.
			}
		}

		/// <summary>
		/// Reads OvalCap at call time: oval takes Max against Real2.Zero, while circular ignores
		/// the second component and copies the clamped first component into both, so (-5, 12) gives
		/// (0, 0) and (30, 12) gives (30, 30).
		/// </summary>
		private Real2 CoerceDiameterCap(Real2 value)
		{
			if (this.OvalCap == true) // Oval.
			{
				return Max(Real2.Zero, value); // Non-negative.
			}
			else                      // Circular.
			{
				var z = Function.Max(0, (Double)value.X1); // Non-negative.
				return new Real2(z, z);
			}
		}
		/// <summary>
		/// Same rule, but driven by OvalBase and shared by both the support and the neck diameters.
		/// </summary>
		private Real2 CoerceDiameterBase(Real2 value)
		{
			if (this.OvalBase == true) // Oval.
			{
				return Max(Real2.Zero, value); // Non-negative.
			}
			else                      // Circular.
			{
				var z = Function.Max(0, (Double)value.X1); // Non-negative.
				return new Real2(z, z);
			}
		}

		/// <summary>
		/// The cast gives null when the sender is not a TeleFeederConfig; the forwarded args carry
		/// this feeder and the config, and this feeder becomes the sender.
		/// </summary>
		private void HandleInstantiateRequested(Object sender, EventArgs e)
		{
			var i = sender as TeleFeederConfig;

			this._InstantiateRequested?.Invoke(this, new TeleFeederInstantiateRequestEventArgs(this, i));
		}

		/// <summary>
		/// Both oval flags share this handler, so a change to either one recomputes all three
		/// diameters.
		/// </summary>
		private void HandleOvalPropertyChanged(Object sender, EventArgs e)
		{
			this.UpdateDiameterProperties(); // Equalize diameters when circular.
		}

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Only the exact TeleFeeder type is built, and it uses the context's id so a persisted
			// identity survives, unlike the public constructor's random id.
			entity = (context.EntityType == typeof(TeleFeeder)) ? new TeleFeeder(context.EntityId) : null; // Mark entity for construction.
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Asset's part comes first, then the twelve properties in the same order Serialize
			// writes them, so keep the two lists in step when adding a property.
			Asset.Deserialize(context, entity);

			// Any other entity gets only Asset's part read.
			if (entity is TeleFeeder t)
			{
				context.Deserialize(t.ThermalModulusProperty);
				context.Deserialize(t.ShapeProperty);
				context.Deserialize(t.OvalCapProperty);
				context.Deserialize(t.OvalBaseProperty);
				context.Deserialize(t.DiameterMaxProperty);
				context.Deserialize(t.DiameterSupportProperty);
				context.Deserialize(t.DiameterNeckProperty);
				context.Deserialize(t.MaterialCapProperty);
				context.Deserialize(t.MaterialBaseProperty);
				context.Deserialize(t.DeliveryStateProperty);
				context.Deserialize(t.MediumCompactionProperty);
				context.Deserialize(t.HighCompactionProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is TeleFeeder t)
			{
				// The same empty dependency list that Clone uses.
				var dependencies = new EntityList(); // No dependencies.

				t.Initialize(dependencies);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Asset.Serialize(context, entity);

			if (entity is TeleFeeder t)
			{
				context.Serialize(t.ThermalModulusProperty);
				context.Serialize(t.ShapeProperty);
				context.Serialize(t.OvalCapProperty);
				context.Serialize(t.OvalBaseProperty);
				context.Serialize(t.DiameterMaxProperty);
				context.Serialize(t.DiameterSupportProperty);
				context.Serialize(t.DiameterNeckProperty);
				context.Serialize(t.MaterialCapProperty);
				context.Serialize(t.MaterialBaseProperty);
				context.Serialize(t.DeliveryStateProperty);
				context.Serialize(t.MediumCompactionProperty);
				context.Serialize(t.HighCompactionProperty);
			}
		}

		/// <summary>
		/// Each call draws a new random id; persisted entities come through Create with their
		/// stored id instead.
		/// </summary>
		public TeleFeeder() : this(UniqueId.CreateFromPRNG())
		{
		}

		protected TeleFeeder(UniqueId id) : base(id)
		{
			this.WriteAccess = Application.Instance.HasDevelopmentLicense(); // License restriction.

			// Negative input clamps to 0, and the 0.1 step matches the one-decimal precision.
			var p1 = new PropertyReal()
			{
				Caption        = Caption(nameof(ThermalModulus)),
				Editable       = this.WriteAccess,
				Coercion       = (Double x) => Function.Max(0, x), //!< Non-negative.
				Increment      = (Double x) => x + 0.1,
				Decrement      = (Double x) => x - 0.1,
				Precision      = 1,
				Unit           = "cm",
				Label          = "M",
				Value          = 0,
			};
			this.AddFeature(this.ThermalModulusProperty = p1);

			// The raw value 1 is the default shape; its meaning depends on the TeleFeederShapeEnum
			// members.
			var p2 = new PropertyEnumeration()
			{
				Caption        = Caption(nameof(Shape)),
				Type           = typeof(TeleFeederShapeEnum),
				Value          = 1, //!< Default.
				Editable       = this.WriteAccess,
			};
			this.AddFeature(this.ShapeProperty = p2);

			var p3 = new PropertyLogical()
			{
				Caption        = Caption(nameof(OvalCap)),
				Boolean        = false, //!< Default.
				Editable       = this.WriteAccess,
			};
			this.AddFeature(this.OvalCapProperty = p3);

			var p4 = new PropertyLogical()
			{
				Caption        = Caption(nameof(OvalBase)),
				Boolean        = false, //!< Default.
				Editable       = this.WriteAccess,
			};
			this.AddFeature(this.OvalBaseProperty = p4);

			// The coercion is bound to instance methods that read the current oval flags, so the
			// same input can coerce differently after a flag changes.
			var p5 = new PropertyReal2()
			{
				Caption        = Caption(nameof(DiameterMax)),
				Editable       = this.WriteAccess,
				Coercion       = this.CoerceDiameterCap,
				Increment      = (Double x) => x + 1,
				Decrement      = (Double x) => x - 1,
				Precision      = 0, //!< mm.
				Unit           = "mm",
			};
			this.AddFeature(this.DiameterMaxProperty = p5);

			var p6 = new PropertyReal2()
			{
				Caption        = Caption(nameof(DiameterSupport)),
				Editable       = this.WriteAccess,
				Coercion       = this.CoerceDiameterBase,
				Increment      = (Double x) => x + 1,
				Decrement      = (Double x) => x - 1,
				Precision      = 0, //!< mm.
				Unit           = "mm",
			};
			this.AddFeature(this.DiameterSupportProperty = p6);

			var p7 = new PropertyReal2()
			{
				Caption        = Caption(nameof(DiameterNeck)),
				Editable       = this.WriteAccess,
				Coercion       = this.CoerceDiameterBase,
				Increment      = (Double x) => x + 1,
				Decrement      = (Double x) => x - 1,
				Precision      = 0, //!< mm.
				Unit           = "mm",
			};
			this.AddFeature(this.DiameterNeckProperty = p7);

			// Each material property gets its own selector, built around this feeder.
			var p8 = new PropertyEntity()
			{
				Caption        = Caption(nameof(MaterialCap)),
				Type           = typeof(IMaterial),
				Selector       = new TeleFeederMaterialSelector(this),
				Unlinking      = this.WriteAccess,
				Editable       = this.WriteAccess,
			};
			this.AddFeature(this.MaterialCapProperty = p8);

			var p9 = new PropertyEntity()
			{
				Caption        = Caption(nameof(MaterialBase)),
				Type           = typeof(IMaterial),
				Selector       = new TeleFeederMaterialSelector(this),
				Unlinking      = this.WriteAccess,
				Editable       = this.WriteAccess,
			};
			this.AddFeature(this.MaterialBaseProperty = p9);

			// The value is created here, so every feeder owns its three configs from construction
			// onward; Editable is not set for these properties.
			var p10 = new PropertyEntity() // Owned.
			{
				Caption        = Caption(nameof(DeliveryState)),
				Type           = typeof(TeleFeederConfig),
				Value          = new TeleFeederConfig {
				},
				Unlinking      = false, //!< Keeps client entity alive.
				Visible        = false, //!< Keeps EntityProperty from showing.
			};
			this.AddFeature(this.DeliveryStateProperty = p10);

			// The name is set through the getter, which reads the config back out of the property
			// just registered.
			this.DeliveryState.Name = Caption(nameof(this.DeliveryState));

			var p11 = new PropertyEntity() // Owned.
			{
				Caption        = Caption(nameof(MediumCompaction)),
				Type           = typeof(TeleFeederConfig),
				Value          = new TeleFeederConfig {
				},
				Unlinking      = false, //!< Keeps client entity alive.
				Visible        = false, //!< Keeps EntityProperty from showing.
			};
			this.AddFeature(this.MediumCompactionProperty = p11);

			this.MediumCompaction.Name = Caption(nameof(this.MediumCompaction));

			var p12 = new PropertyEntity() // Owned.
			{
				Caption        = Caption(nameof(HighCompaction)),
				Type           = typeof(TeleFeederConfig),
				Value          = new TeleFeederConfig {
				},
				Unlinking      = false, //!< Keeps client entity alive.
				Visible        = false, //!< Keeps EntityProperty from showing.
			};
			this.AddFeature(this.HighCompactionProperty = p12);

			this.HighCompaction.Name = Caption(nameof(this.HighCompaction));

			// Created empty; UpdateConfigurationList fills it during initialization, and the table
			// view below displays it.
			this.ConfigurationList = new EntityList();

			var c1 = new EntityTableNameColumn
			{
				Width    = 144,
			};
			// The lambda yields null for any row that is not a TeleFeederConfig.
			var c2 = new EntityTableTextColumn
			{
				Header   = "Vol. (cm³)",
				Width    = 64,
				Feature  = (IEntity x) => (x as TeleFeederConfig)?.VolumeProperty,
			};
			var c3 = new EntityTableTextColumn
			{
				Header   = "Hgt. (mm)",
				Width    = 64,
				Feature  = (IEntity x) => (x as TeleFeederConfig)?.HeightProperty,
			};
			// With Removing false the table cannot drop rows, which keeps the three fixed configs
			// listed.
			var view = new EntityTableView(this.ConfigurationList)
			{
				Caption  = Caption("Configurations"),
				Removing = false,
			};
			this.AddFeature(this.ConfigurationTableView = view);
			// Columns are added in display order: name, volume, height.
			this.ConfigurationTableView.AddColumn(c1);
			this.ConfigurationTableView.AddColumn(c2);
			this.ConfigurationTableView.AddColumn(c3);

			// The inherited description and image commands are locked by the same license flag as
			// this class's own properties.
			this.DescriptionProperty.Editable = this.WriteAccess; // License restriction.
			this.ImportImageCommand.Enabled   = this.WriteAccess; // License restriction.
			this.ImportImageCommand.Visible   = this.WriteAccess; // License restriction.
			this.CaptureImageCommand.Enabled  = this.WriteAccess; // License restriction.
			this.CaptureImageCommand.Visible  = this.WriteAccess; // License restriction.
		}
	}
}
