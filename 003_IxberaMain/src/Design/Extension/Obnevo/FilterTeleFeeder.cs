/*
 * Narrows design assets to tele-feeders whose text, thermal modulus, height, volume, diameters and
 * shape fall within user-set criteria. The constructor builds one bindable property per criterion
 * and registers each as a feature. It also subscribes to every property's ValueChanged, so any
 * edit is re-raised as a single ConfigChanged event. Apply reads the current values through the
 * typed wrapper properties and combines a text test, a size test and a shape test. Reset and
 * ResetCommand restore the defaults: every range becomes 0 to Double.MaxValue, the text becomes
 * empty and the shape becomes Any.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design.Extension.Obnevo
{
    /// <summary>
    /// Keeps all of its configuration in the registered property features; the wrapper properties
    /// below are only typed views over them.
    /// </summary>
    public sealed class FilterTeleFeeder : Entity, IAssetFilter
    {
        /// <summary>
        /// Stored as a ulong in ShapeProperty. Any turns the shape test off. The EK and CD groups
        /// each match one TeleFeederShapeEnum family: Any accepts the whole family, Round requires
        /// neither OvalBase nor OvalCap, and Oval requires at least one of them.
        /// </summary>
        public enum ShapeEnum : ulong
        {
            Any = 0,
            EKAny = 1,
            EKRound = 2,
            EKOval = 3,
            CDAny = 4,
            CDRound = 5,
            CDOval = 6
        }

        /// <summary>
        /// Raised with this filter as sender and empty args whenever any criterion property reports
        /// ValueChanged.
        /// </summary>
        public event EventHandler ConfigChanged;

        public string Text
        {
            get { return ((IProperty<string>)TextProperty).Value; }
            set { ((IProperty<string>)TextProperty).Value = value; }
        }

        /// <summary>
        /// An inclusive range where X1 is the lower bound and X2 the upper bound, as Apply reads
        /// it; the same holds for the other Real2 criteria.
        /// </summary>
        public Real2 Modulus
        {
            get { return ((IProperty<Real2>)ModulusProperty).Value; }
            set { ((IProperty<Real2>)ModulusProperty).Value = value; }
        }

        public Real2 Height
        {
            get { return ((IProperty<Real2>)HeightProperty).Value; }
            set { ((IProperty<Real2>)HeightProperty).Value = value; }
        }

        public Real2 Volume
        {
            get { return ((IProperty<Real2>)VolumeProperty).Value; }
            set { ((IProperty<Real2>)VolumeProperty).Value = value; }
        }

        public Real2 DiameterMax
        {
            get { return ((IProperty<Real2>)DiameterMaxProperty).Value; }
            set { ((IProperty<Real2>)DiameterMaxProperty).Value = value; }
        }

        public Real2 DiameterSupport
        {
            get { return ((IProperty<Real2>)DiameterSupportProperty).Value; }
            set { ((IProperty<Real2>)DiameterSupportProperty).Value = value; }
        }

        public Real2 DiameterNeck
        {
            get { return ((IProperty<Real2>)DiameterNeckProperty).Value; }
            set { ((IProperty<Real2>)DiameterNeckProperty).Value = value; }
        }

        /// <summary>
        /// Converts between the enum and the ulong that the enumeration property stores; because
        /// the enum's underlying type is ulong, the cast loses nothing.
        /// </summary>
        public ShapeEnum Shape
        {
            get { return (ShapeEnum)((IProperty<ulong>)ShapeProperty).Value; }
            set { ((IProperty<ulong>)ShapeProperty).Value = (ulong)value; }
        }

        public IPropertyString TextProperty { get; }

        public IPropertyReal2 ModulusProperty { get; }

        public IPropertyReal2 HeightProperty { get; }

        public IPropertyReal2 VolumeProperty { get; }

        public IPropertyReal2 DiameterMaxProperty { get; }

        public IPropertyReal2 DiameterSupportProperty { get; }

        public IPropertyReal2 DiameterNeckProperty { get; }

        public IPropertyEnumeration ShapeProperty { get; }

        public ICommand ResetCommand { get; }

        public Boolean Apply(Asset asset)
        {
            // Only TeleFeeder assets can match; any other asset makes Apply return false.
            if (asset is TeleFeeder feeder)
            {
                // A null Text skips the text test. Otherwise the test is a case-sensitive ordinal
                // substring search of Name, then of Description. The empty default matches every
                // feeder, since Contains with an empty string returns true.
                Boolean textMatch = ((Text == null) || feeder.Name.Contains(Text)) || feeder.Description.Contains(Text);
                // Both bounds are inclusive: with Modulus (1.0, 2.5), moduli of 1.0 and 2.5 pass
                // and 2.6 fails.
                Boolean modulusMatch = ((Modulus.X1 <= feeder.ThermalModulus) && (feeder.ThermalModulus <= Modulus.X2));
                // Height and volume use an overlap test: the range across the feeder's
                // configurations, from smallest to largest value, must intersect the filter range.
                // For example, filter height (100, 200) with configuration heights 150 and 250
                // passes, because 100 <= 250 and 150 <= 200. The three diameters use containment
                // instead: the feeder's smallest component must be at least X1 and its largest at
                // most X2. The modulus result is folded in here.
                Boolean sizeMatch = modulusMatch && ((((((Height.X1 <= feeder.Configurations.Max(config => config.Height)) && (feeder.Configurations.Min(config => config.Height) <= Height.X2)) && (Volume.X1 <= feeder.Configurations.Max(config => config.Volume))) && (feeder.Configurations.Min(config => config.Volume) <= Volume.X2)) && ((feeder.DiameterMax.ComponentMin >= DiameterMax.X1) && (feeder.DiameterMax.ComponentMax <= DiameterMax.X2))) && ((((feeder.DiameterSupport.ComponentMin >= DiameterSupport.X1) && (feeder.DiameterSupport.ComponentMax <= DiameterSupport.X2)) && (feeder.DiameterNeck.ComponentMin >= DiameterNeck.X1)) && (feeder.DiameterNeck.ComponentMax <= DiameterNeck.X2)));
                // With Any, every feeder passes. Otherwise one enum value is selected, so at most
                // one clause can hold. For example, CDOval accepts a CDShape feeder with OvalBase
                // set even when OvalCap is clear, and it rejects every EKShape feeder.
                Boolean shapeMatch = (Shape != ShapeEnum.Any) ? ((((Shape == ShapeEnum.EKAny) && (feeder.Shape == TeleFeederShapeEnum.EKShape)) || (((Shape == ShapeEnum.EKRound) && (feeder.Shape == TeleFeederShapeEnum.EKShape)) && (!feeder.OvalBase && !feeder.OvalCap)) || (((Shape == ShapeEnum.EKOval) && (feeder.Shape == TeleFeederShapeEnum.EKShape)) && (feeder.OvalBase || feeder.OvalCap))) || (((Shape == ShapeEnum.CDAny) && (feeder.Shape == TeleFeederShapeEnum.CDShape)) || (((Shape == ShapeEnum.CDRound) && (feeder.Shape == TeleFeederShapeEnum.CDShape)) && (!feeder.OvalBase && !feeder.OvalCap)) || (((Shape == ShapeEnum.CDOval) && (feeder.Shape == TeleFeederShapeEnum.CDShape)) && (feeder.OvalBase || feeder.OvalCap)))) : true;

                // A feeder must pass all three tests to match.
                return (textMatch && sizeMatch) && shapeMatch;
            }

            return false;
        }

        /// <summary>
        /// Restores the constructor defaults through the wrapper setters, so each assignment passes
        /// through the underlying property and can reach ConfigChanged via its ValueChanged
        /// handler.
        /// </summary>
        public void Reset()
        {
            Text = String.Empty;
            Modulus = new Real2(0, Double.MaxValue);
            Height = new Real2(0, Double.MaxValue);
            Volume = new Real2(0, Double.MaxValue);
            DiameterMax = new Real2(0, Double.MaxValue);
            DiameterSupport = new Real2(0, Double.MaxValue);
            DiameterNeck = new Real2(0, Double.MaxValue);
            Shape = ShapeEnum.Any;
        }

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

        private void SubscribeEvents()
        {
        }

        private void UnsubscribeEvents()
        {
        }

        /// <summary>
        /// Shared handler for all eight criterion properties; it collapses their changes into one
        /// ConfigChanged event that does not say which criterion changed.
        /// </summary>
        private void HandleConfigValueChanged(Object sender, EventArgs e)
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The base entity gets a fresh id from UniqueId.CreateFromPRNG. Each criterion property is
        /// created with its default value, stored in its getter-only property and registered with
        /// AddFeature. Increment and Decrement step sizes suit each unit, and Coercion clamps a
        /// value below zero to 0, so -0.05 becomes 0.
        /// </summary>
        public FilterTeleFeeder() : base(UniqueId.CreateFromPRNG())
        {
            Name = "Asset Filter for Obnevo Tele-Feeders";

            IPropertyString text = new PropertyString() { Caption = Format.Caption("Text"), Value = String.Empty };
            TextProperty = text;
            AddFeature(text);

            IPropertyReal2 modulus = new PropertyReal2()
            {
                Caption = Format.Caption("Modulus"),
                Unit = "cm",
                Precision = 1,
                Increment = x => x + 0.1,
                Decrement = x => x - 0.1,
                Coercion = x => Function.Clamp(x, 0, Double.MaxValue),
                Value = new Real2(0, Double.MaxValue)
            };
            ModulusProperty = modulus;
            AddFeature(modulus);

            // Component1 is labelled Min and Component2 Max, the same roles that X1 and X2 play in
            // Apply; the other range properties follow the same pattern.
            modulus.Component1.Label = "Min";
            modulus.Component2.Label = "Max";

            IPropertyReal2 height = new PropertyReal2()
            {
                Caption = Format.Caption("Height"),
                Unit = "mm",
                Precision = 0,
                Increment = x => x + 10,
                Decrement = x => x - 10,
                Coercion = x => Function.Clamp(x, 0, Double.MaxValue),
                Value = new Real2(0, Double.MaxValue)
            };
            HeightProperty = height;
            AddFeature(height);

            height.Component1.Label = "Min";
            height.Component2.Label = "Max";

            IPropertyReal2 volume = new PropertyReal2()
            {
                Caption = Format.Caption("Volume"),
                Unit = "cm³",
                Precision = 0,
                Increment = x => x + 100,
                Decrement = x => x - 100,
                Coercion = x => Function.Clamp(x, 0, Double.MaxValue),
                Value = new Real2(0, Double.MaxValue)
            };
            VolumeProperty = volume;
            AddFeature(volume);

            volume.Component1.Label = "Min";
            volume.Component2.Label = "Max";

            IPropertyReal2 diameterMax = new PropertyReal2()
            {
                Caption = Format.Caption("DiameterMax"),
                Unit = "cm",
                Precision = 0,
                Increment = x => x + 1,
                Decrement = x => x - 1,
                Coercion = x => Function.Clamp(x, 0, Double.MaxValue),
                Value = new Real2(0, Double.MaxValue)
            };
            DiameterMaxProperty = diameterMax;
            AddFeature(diameterMax);

            diameterMax.Component1.Label = "Min";
            diameterMax.Component2.Label = "Max";

            IPropertyReal2 diameterSupport = new PropertyReal2()
            {
                Caption = Format.Caption("DiameterSupport"),
                Unit = "cm",
                Precision = 0,
                Increment = x => x + 1,
                Decrement = x => x - 1,
                Coercion = x => Function.Clamp(x, 0, Double.MaxValue),
                Value = new Real2(0, Double.MaxValue)
            };
            DiameterSupportProperty = diameterSupport;
            AddFeature(diameterSupport);

            diameterSupport.Component1.Label = "Min";
            diameterSupport.Component2.Label = "Max";

            IPropertyReal2 diameterNeck = new PropertyReal2()
            {
                Caption = Format.Caption("DiameterNeck"),
                Unit = "cm",
                Precision = 0,
                Increment = x => x + 1,
                Decrement = x => x - 1,
                Coercion = x => Function.Clamp(x, 0, Double.MaxValue),
                Value = new Real2(0, Double.MaxValue)
            };
            DiameterNeckProperty = diameterNeck;
            AddFeature(diameterNeck);

            diameterNeck.Component1.Label = "Min";
            diameterNeck.Component2.Label = "Max";

            // Type tells the property which enum it presents; Value holds the raw ulong, here Any
            // (0).
            IPropertyEnumeration shape = new PropertyEnumeration()
            {
                Caption = Format.Caption("Shape"),
                Type = typeof(ShapeEnum),
                Value = (UInt64)ShapeEnum.Any
            };
            ShapeProperty = shape;
            AddFeature(shape);

            // Invoking the command runs Reset, which restores every criterion at once.
            ICommand reset = new Command()
            {
                Caption = Format.Caption("Reset"),
                Description = "Resets the filter to default values.",
                Glyph = GlyphType.ItemClear,
                Action = Reset
            };
            ResetCommand = reset;
            AddFeature(reset);
            
            // The handlers are attached only after every property already holds its initial value,
            // so building the filter raises no ConfigChanged.
            TextProperty.ValueChanged += HandleConfigValueChanged;
            ModulusProperty.ValueChanged += HandleConfigValueChanged;
            HeightProperty.ValueChanged += HandleConfigValueChanged;
            VolumeProperty.ValueChanged += HandleConfigValueChanged;
            DiameterMaxProperty.ValueChanged += HandleConfigValueChanged;
            DiameterSupportProperty.ValueChanged += HandleConfigValueChanged;
            DiameterNeckProperty.ValueChanged += HandleConfigValueChanged;
            ShapeProperty.ValueChanged += HandleConfigValueChanged;
        }
    }
}
