/*
 * Holds the settings for a feeder: a height in millimetres, a volume in cubic centimetres, three
 * model references for cap, base and volume geometry, and a command that raises
 * InstantiateRequested. The constructor builds each setting as a property feature and registers it
 * with AddFeature, and the typed properties read and write those feature values. Editing, and for
 * the model references also visibility, depends on the application reporting a development license
 * at construction. The attributed static methods let the entity persistence system create,
 * initialize, serialize and deserialize instances, with serialization and deserialization handling
 * the five properties in the same order.
 */
#pragma warning disable 1591

namespace Ixbera.Main.Design.Extension.Obnevo
{
    using System;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Base.Text;
    using Ixbera.Main.Binding;
    using Ixbera.Main.Cascade;

    public class TeleFeederConfig : Entity
    {
        /// <summary>
        /// Fixed at construction; later license changes update neither this flag nor the
        /// properties' Editable and Visible settings.
        /// </summary>
        public bool WriteAccess { get; }

        public double Height
        {
            get
            {
                return this.HeightProperty.Value;
            }

            set
            {
                this.HeightProperty.Value = value;
            }
        }

        public double Volume
        {
            get
            {
                return this.VolumeProperty.Value;
            }

            set
            {
                this.VolumeProperty.Value = value;
            }
        }

        public IModelData FeederCap
        {
            get
            {
                // The property stores a plain entity, so the getter casts it back to IModelData,
                // and this hard cast throws if a different entity type is stored.
                return (IModelData)this.FeederCapProperty.Value;
            }

            set
            {
                this.FeederCapProperty.Value = (IEntity)value;
            }
        }

        public IModelData FeederBase
        {
            get
            {
                return (IModelData)this.FeederBaseProperty.Value;
            }

            set
            {
                this.FeederBaseProperty.Value = (IEntity)value;
            }
        }

        public IModelData FeederVolume
        {
            get
            {
                return (IModelData)this.FeederVolumeProperty.Value;
            }

            set
            {
                this.FeederVolumeProperty.Value = (IEntity)value;
            }
        }

        public IPropertyReal HeightProperty { get; }

        public IPropertyReal VolumeProperty { get; }

        public IPropertyEntity FeederCapProperty { get; }

        public IPropertyEntity FeederBaseProperty { get; }

        public IPropertyEntity FeederVolumeProperty { get; }

        public ICommand InstantiateCommand { get; }

        public event EventHandler InstantiateRequested;

        /// <summary>
        /// Direct construction gets a fresh random id, while persistence uses the protected
        /// constructor to keep a stored id.
        /// </summary>
        public TeleFeederConfig()
          : this(UniqueId.CreateFromPRNG())
        {
        }

        protected TeleFeederConfig(UniqueId id)
          : base(id)
        {
            this.WriteAccess = Application.Instance.HasDevelopmentLicense();
            PropertyReal propertyReal1 = new PropertyReal();
            propertyReal1.Caption = Format.Caption("Height");
            propertyReal1.Editable = this.WriteAccess;
            // Negative input is clamped to zero, so -5 becomes 0.0 while positive values pass
            // unchanged; the increment and decrement steps are 1 mm.
            propertyReal1.Coercion = (Func<double, double>)(x => Function.Max(0.0, x));
            propertyReal1.Increment = (Func<double, double>)(x => x + 1.0);
            propertyReal1.Decrement = (Func<double, double>)(x => x - 1.0);
            propertyReal1.Precision = 0L;
            propertyReal1.Unit = "mm";
            propertyReal1.Value = 0.0;
            IPropertyReal propertyReal2 = (IPropertyReal)propertyReal1;
            this.HeightProperty = (IPropertyReal)propertyReal1;
            this.AddFeature((IFeature)propertyReal2);
            PropertyReal propertyReal3 = new PropertyReal();
            propertyReal3.Caption = Format.Caption("Volume");
            propertyReal3.Editable = this.WriteAccess;
            // Same clamping and unit steps as Height, here in cubic centimetres.
            propertyReal3.Coercion = (Func<double, double>)(x => Function.Max(0.0, x));
            propertyReal3.Increment = (Func<double, double>)(x => x + 1.0);
            propertyReal3.Decrement = (Func<double, double>)(x => x - 1.0);
            propertyReal3.Precision = 0L;
            propertyReal3.Unit = "cm³";
            propertyReal3.Value = 0.0;
            propertyReal2 = (IPropertyReal)propertyReal3;
            this.VolumeProperty = (IPropertyReal)propertyReal3;
            this.AddFeature((IFeature)propertyReal2);
            PropertyEntity propertyEntity1 = new PropertyEntity();
            propertyEntity1.Caption = Format.Caption("FeederCap");
            propertyEntity1.Type = typeof(IModelData);
            // Without write access a model reference is both hidden and read-only, whereas Height
            // and Volume stay visible but read-only.
            propertyEntity1.Visible = this.WriteAccess;
            propertyEntity1.Editable = this.WriteAccess;
            // Each model reference gets its own ModelDataSelector instance, built with the same
            // arguments.
            propertyEntity1.Selector = (EntitySelector)new ModelDataSelector(null, false);
            propertyEntity1.Unlinking = true;
            IPropertyEntity propertyEntity2 = (IPropertyEntity)propertyEntity1;
            this.FeederCapProperty = (IPropertyEntity)propertyEntity1;
            this.AddFeature((IFeature)propertyEntity2);
            PropertyEntity propertyEntity3 = new PropertyEntity();
            propertyEntity3.Caption = Format.Caption("FeederBase");
            propertyEntity3.Type = typeof(IModelData);
            propertyEntity3.Visible = this.WriteAccess;
            propertyEntity3.Editable = this.WriteAccess;
            propertyEntity3.Selector = (EntitySelector)new ModelDataSelector(null, false);
            propertyEntity3.Unlinking = true;
            propertyEntity2 = (IPropertyEntity)propertyEntity3;
            this.FeederBaseProperty = (IPropertyEntity)propertyEntity3;
            this.AddFeature((IFeature)propertyEntity2);
            PropertyEntity propertyEntity4 = new PropertyEntity();
            propertyEntity4.Caption = Format.Caption("FeederVolume");
            propertyEntity4.Type = typeof(IModelData);
            propertyEntity4.Visible = this.WriteAccess;
            propertyEntity4.Editable = this.WriteAccess;
            propertyEntity4.Selector = (EntitySelector)new ModelDataSelector(null, false);
            propertyEntity4.Unlinking = true;
            propertyEntity2 = (IPropertyEntity)propertyEntity4;
            this.FeederVolumeProperty = (IPropertyEntity)propertyEntity4;
            this.AddFeature((IFeature)propertyEntity2);
            Command instantiateCommand = new Command();
            instantiateCommand.Caption = Format.Caption("Instantiate");
            instantiateCommand.Glyph = GlyphType.ItemAdd;
            // Running the command only calls Instantiate, which raises the event; subscribers do
            // the actual instantiation.
            instantiateCommand.Action = new CommandAction(this.Instantiate);
            ICommand command = (ICommand)instantiateCommand;
            this.InstantiateCommand = (ICommand)instantiateCommand;
            this.AddFeature((IFeature)command);
        }

        public TeleFeederConfig Clone()
        {
            // The clone is initialized with an empty dependency list before values are copied,
            // matching the static Initialize used after loading. It gets a new random id, not this
            // instance's id.
            TeleFeederConfig feederConfig = new TeleFeederConfig();
            feederConfig.Initialize((IReadOnlyEntityList)new EntityList());
            feederConfig.CopyFrom((TeleFeederConfig)this);
            return feederConfig;
        }

        public void CopyFrom(TeleFeederConfig source)
        {
            // The copying logic lives once, in CopyTo; this method only reverses the direction,
            // and a null argument throws a plain Exception.
            if (source == null)
                throw new Exception("The source reference cannot be null.");
            source.CopyTo(this);
        }

        public void CopyTo(TeleFeederConfig target)
        {
            if (target == null)
                throw new Exception("The target reference cannot be null.");
            // Only the five values pass through the public setters, and the model setters receive
            // the same IModelData objects the source returns. WriteAccess and the command are not
            // transferred.
            target.Volume = this.Volume;
            target.Height = this.Height;
            target.FeederCap = this.FeederCap;
            target.FeederBase = this.FeederBase;
            target.FeederVolume = this.FeederVolume;
        }

        public void Instantiate()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call can't cause a NullReferenceException; with no subscribers nothing
            // happens.
            EventHandler requested = this.InstantiateRequested;
            if (requested == null)
                return;
            requested((object)this, EventArgs.Empty);
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            // SubscribeEvents runs after base initialization and UnsubscribeEvents before base
            // teardown, so subscriptions exist only while the entity is initialized.
            base.OnInitialize(dependencies);
            this.SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            this.UnsubscribeEvents();
            base.OnDestroy();
        }

        private void SubscribeEvents()
        {
        }

        private void UnsubscribeEvents()
        {
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Returns null for any other requested type, subclasses included, and builds the
            // instance with the stored id from the context.
            entity = context.EntityType == typeof(TeleFeederConfig) ? (IEntity)new TeleFeederConfig(context.EntityId) : (IEntity)null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base asset data is read first, and the five properties must then be read in exactly
            // the order Serialize writes them.
            Asset.Deserialize(context, entity);
            TeleFeederConfig feederConfig = entity as TeleFeederConfig;
            if (feederConfig == null)
                return;
            context.Deserialize(feederConfig.HeightProperty);
            context.Deserialize(feederConfig.VolumeProperty);
            context.Deserialize(feederConfig.FeederCapProperty);
            context.Deserialize(feederConfig.FeederBaseProperty);
            context.Deserialize(feederConfig.FeederVolumeProperty);
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (!(entity is TeleFeederConfig teleFeederConfig))
                return;
            // Each loaded instance is initialized with an empty dependency list, so it is given no
            // entity dependencies.
            teleFeederConfig.Initialize((IReadOnlyEntityList)new EntityList());
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Asset.Serialize(context, entity);
            TeleFeederConfig feederConfig = entity as TeleFeederConfig;
            if (feederConfig == null)
                return;
            // The write order here defines the stored layout, so reordering or adding a property
            // needs the same change in Deserialize.
            context.Serialize(feederConfig.HeightProperty);
            context.Serialize(feederConfig.VolumeProperty);
            context.Serialize(feederConfig.FeederCapProperty);
            context.Serialize(feederConfig.FeederBaseProperty);
            context.Serialize(feederConfig.FeederVolumeProperty);
        }
    }
}
