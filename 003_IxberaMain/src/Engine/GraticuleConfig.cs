/*
 * Holds a graticule's settings as bound properties registered on a PresentableEntity. The
 * constructor builds each property in turn: it creates the property object with a caption, assigns
 * the default, attaches a clamping coercion where one applies, registers it with AddFeature and
 * stores it in a getter-only property. Plain properties such as LineWidth just read and write the
 * Value of the matching property object, so code using either form sees the same state.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Engine
{
    public sealed class GraticuleConfig : PresentableEntity
    {
        #region Public Properties

        /// <summary>
        /// Each wrapper below forwards to its matching property object; there is no separate
        /// backing field to keep in sync.
        /// </summary>
        public Logical EnableProjection
        {
            get { return EnableProjectionProperty.Value; }
            set { EnableProjectionProperty.Value = value; }
        }

        public Logical EnableBackground
        {
            get { return EnableBackgroundProperty.Value; }
            set { EnableBackgroundProperty.Value = value; }
        }

        public Logical EnableAntiAliasing
        {
            get { return EnableAntiAliasingProperty.Value; }
            set { EnableAntiAliasingProperty.Value = value; }
        }

        public Logical ColorizePlanes
        {
            get { return ColorizePlanesProperty.Value; }
            set { ColorizePlanesProperty.Value = value; }
        }

        public Logical FadeoutMargin
        {
            get { return FadeoutMarginProperty.Value; }
            set { FadeoutMarginProperty.Value = value; }
        }

        public AlignedBox Bounds
        {
            get { return BoundsProperty.Value; }
            set { BoundsProperty.Value = value; }
        }

        public System.UInt64 Subdivisions
        {
            get { return SubdivisionsProperty.Value; }
            set { SubdivisionsProperty.Value = value; }
        }

        public Real3 BaseSize
        {
            get { return BaseSizeProperty.Value; }
            set { BaseSizeProperty.Value = value; }
        }

        public double LineWidth
        {
            get { return LineWidthProperty.Value; }
            set { LineWidthProperty.Value = value; }
        }

        public Real3 Offset
        {
            get { return OffsetProperty.Value; }
            set { OffsetProperty.Value = value; }
        }

        public Color Tint
        {
            get { return TintProperty.Value; }
            set { TintProperty.Value = value; }
        }

        /// <summary>
        /// The property objects are assigned once in the constructor and cannot be replaced, so a
        /// caller can hold on to one and keep seeing this config's current value.
        /// </summary>
        public PropertyLogical EnableProjectionProperty { get; }

        public PropertyLogical EnableBackgroundProperty { get; }

        public PropertyLogical EnableAntiAliasingProperty { get; }

        public PropertyLogical ColorizePlanesProperty { get; }

        public PropertyLogical FadeoutMarginProperty { get; }

        public PropertyAlignedBox BoundsProperty { get; }

        public PropertyNatural SubdivisionsProperty { get; }

        public PropertyReal3 BaseSizeProperty { get; }

        public PropertyReal LineWidthProperty { get; }

        public PropertyReal3 OffsetProperty { get; }

        public PropertyColor TintProperty { get; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Passes a fresh id from UniqueId.CreateFromPRNG to the base, so every new config gets its
        /// own id.
        /// </summary>
        public GraticuleConfig() : base(UniqueId.CreateFromPRNG())
        {
            {
                var feature = new PropertyLogical() { Caption = "EnableProjection" };
                feature.Value = Logical.False;
                AddFeature(feature);
                EnableProjectionProperty = feature;
            }

            {
                var feature = new PropertyLogical() { Caption = "EnableBackground" };
                feature.Value = Logical.False;
                AddFeature(feature);
                EnableBackgroundProperty = feature;
            }

            {
                // Anti-aliasing is the only one of the five Logical flags that starts as True.
                var feature = new PropertyLogical() { Caption = "EnableAntiAliasing" };
                feature.Value = Logical.True;
                AddFeature(feature);
                EnableAntiAliasingProperty = feature;
            }

            {
                var feature = new PropertyLogical() { Caption = "ColorizePlanes" };
                feature.Value = Logical.False;
                AddFeature(feature);
                ColorizePlanesProperty = feature;
            }

            {
                var feature = new PropertyLogical() { Caption = "FadeoutMargin" };
                feature.Value = Logical.False;
                AddFeature(feature);
                FadeoutMarginProperty = feature;
            }

            {
                var feature = new PropertyAlignedBox() { Caption = "Bounds" };
                // The default box spans from Real3.MinValue to Real3.MaxValue, the widest box
                // those limits allow.
                feature.Value = AlignedBox.FromLimits(Real3.MinValue, Real3.MaxValue);
                AddFeature(feature);
                BoundsProperty = feature;
            }

            {
                var feature = new PropertyNatural() { Caption = "Subdivisions" };
                feature.Value = 5;
                // Clamps to the range 0 to 20, so a request of 25 becomes 20; the casts make both
                // bounds UInt64 to match the value type.
                feature.Coercion = (n) => Function.Clamp(n, (System.UInt64)0, (System.UInt64)20);
                AddFeature(feature);
                SubdivisionsProperty = feature;
            }

            {
                var feature = new PropertyReal3() { Caption = "BaseSize" };
                // The default is Real3.One scaled by 10.0. The coercion below clamps against 0.0
                // and double.MaxValue, so a negative size is raised to 0 while large sizes pass
                // through.
                feature.Value = Real3.One * 10.0;
                feature.Coercion = (x) => Function.Clamp(x, 0.0, double.MaxValue);
                AddFeature(feature);
                BaseSizeProperty = feature;
            }

            {
                var feature = new PropertyReal() { Caption = "LineWidth" };
                feature.Value = 1.00;
                // Clamps the line width to 0 to 10: 12.5 becomes 10 and -1 becomes 0.
                feature.Coercion = (x) => Function.Clamp(x, 0.00, 10.00);
                AddFeature(feature);
                LineWidthProperty = feature;
            }

            {
                var feature = new PropertyReal3() { Caption = "Offset" };
                // Offset and Tint have no coercion, so any value is kept as given.
                feature.Value = Real3.Zero;
                AddFeature(feature);
                OffsetProperty = feature;
            }

            {
                var feature = new PropertyColor() { Caption = "Tint" };
                feature.Value = new Color(0.60, 0.60, 0.60, 1.00);
                AddFeature(feature);
                TintProperty = feature;
            }
        }

        #endregion Public Constructors
    }
}
