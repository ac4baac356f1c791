/*
 * Holds color-mapping settings as bound properties on a PresentableEntity. These are switches for
 * enabling, interpolation and logarithmic scale, a data source entity, a gradient texture, and a
 * min/max value pair. The constructor first builds a default gradient texture from nine colors. It
 * then creates each property with its caption and default, registers it with AddFeature and stores
 * it in a getter-only property. The plain properties read and write the Value of those objects, so
 * both forms share one state.
 */
using Ixbera.Base;
using Ixbera.Main.Data;
using Ixbera.Main.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Engine
{
    public sealed class MappingConfig : PresentableEntity
    {
        #region Public Properties

        public Logical Enabled
        {
            get { return EnabledProperty.Value; }
            set { EnabledProperty.Value = value; }
        }

        public Logical InterpolateData
        {
            get { return InterpolateDataProperty.Value; }
            set { InterpolateDataProperty.Value = value; }
        }

        public Logical InterpolateColor
        {
            get { return InterpolateColorProperty.Value; }
            set { InterpolateColorProperty.Value = value; }
        }

        public Logical LogarithmicScale
        {
            get { return LogarithmicScaleProperty.Value; }
            set { LogarithmicScaleProperty.Value = value; }
        }

        public IRegularField DataSource
        {
            // The underlying property holds an entity. The as cast returns null when that entity
            // is not an IRegularField, so a mismatched or unset source reads as null instead of
            // throwing.
            get { return DataSourceProperty.Value as IRegularField; }
            set { DataSourceProperty.Value = value; }
        }

        public ITexture2d ColorGradient
        {
            get { return ColorGradientProperty.Value; }
            set { ColorGradientProperty.Value = value; }
        }

        public double MinValue
        {
            get { return MinValueProperty.Value; }
            set { MinValueProperty.Value = value; }
        }

        public double MaxValue
        {
            get { return MaxValueProperty.Value; }
            set { MaxValueProperty.Value = value; }
        }

        /// <summary>
        /// The property objects are set once in the constructor. The DataSource one is a general
        /// PropertyEntity, which is why its wrapper needs the cast.
        /// </summary>
        public PropertyLogical EnabledProperty { get; }

        public PropertyLogical InterpolateDataProperty { get; }

        public PropertyLogical InterpolateColorProperty { get; }

        public PropertyLogical LogarithmicScaleProperty { get; }

        public PropertyEntity DataSourceProperty { get; }

        public PropertyTexture ColorGradientProperty { get; }

        public PropertyReal MinValueProperty { get; }

        public PropertyReal MaxValueProperty { get; }

        #endregion Public Properties

        #region Public Constructors

        public MappingConfig() : base(UniqueId.CreateFromPRNG())
        {
            // The gradient is built before any property exists so it can be passed straight into
            // the ColorGradient property's initializer below.
            ITexture2d colorGradient = TextureHelper.CreateColorGradient(
                colors: new Color[]
                {
                              new Color(255, 255, 239, 255),
                              new Color(255, 255,   0, 255),
                              new Color(255, 127,   0, 255),
                              new Color(255,   0,   0, 255),
                              new Color(191,   0,  63, 255),
                              new Color(127,   0, 127, 255),
                              new Color(95,   0, 127, 255),
                              new Color(31,   0,  95, 255),
                              new Color(0,   0,  63, 255)
                },
                subdivision: 0);

            {
                var feature = new PropertyLogical() { Caption = "Enabled" };
                // Mapping starts disabled and with no data source, while both interpolation
                // switches start on.
                feature.Value = Logical.False;
                AddFeature(feature);
                EnabledProperty = feature;
            }

            {
                var feature = new PropertyLogical() { Caption = "InterpolateData" };
                feature.Value = Logical.True;
                AddFeature(feature);
                InterpolateDataProperty = feature;
            }

            {
                var feature = new PropertyLogical() { Caption = "InterpolateColor" };
                feature.Value = Logical.True;
                AddFeature(feature);
                InterpolateColorProperty = feature;
            }

            {
                var feature = new PropertyLogical() { Caption = "LogarithmicScale" };
                feature.Value = Logical.False;
                AddFeature(feature);
                LogarithmicScaleProperty = feature;
            }

            {
                var feature = new PropertyEntity() { Caption = "DataSource" };
                // Null is the starting value; DataSource then reads as null until an entity is
                // assigned.
                feature.Value = null;
                AddFeature(feature);
                DataSourceProperty = feature;
            }

            {
                // Unlike the other blocks, the default is set in the object initializer, alongside
                // the caption.
                var feature = new PropertyTexture() { Caption = "ColorGradient", Value = colorGradient };
                AddFeature(feature);
                ColorGradientProperty = feature;
            }

            {
                var feature = new PropertyReal() { Caption = "MinValue" };
                // MinValue and MaxValue default to 0 and 1 and carry no coercion, so nothing here
                // ties one to the other; callers set each bound on its own.
                feature.Value = 0.00;
                AddFeature(feature);
                MinValueProperty = feature;
            }

            {
                var feature = new PropertyReal() { Caption = "MaxValue" };
                feature.Value = 1.00;
                AddFeature(feature);
                MaxValueProperty = feature;
            }
        }

        #endregion Public Constructors
    }
}
