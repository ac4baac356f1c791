/*
 * Keeps a color picker's bound values in step with one another: a single Color, its RGBA channels,
 * its HSL components, a hex code, two cursor positions and two textures, each held in a property
 * that is added to the entity as a feature. The channel and HSL fields are shown in one of three
 * numeric scales chosen by Representation, and GetConversionFactors returns the multipliers
 * between any two scales; the Arithmetic scale of 0 to 1 is the one the Color's own components
 * use. When one bound value changes, its handler rebuilds Color from it and then rewrites the
 * dependent values through the Update methods. Every handler runs its body only when
 * UpdateSection.TryEnter succeeds and calls Exit afterwards, because its own property writes raise
 * further ValueChanged events that reach the other handlers.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;

namespace Ixbera.Main.Binding
{
    /// <summary>
    /// Represents the data model of a color picker that has been bound to a corresponding control.
    /// </summary>
    public sealed class ColorPickerModel : PresentableEntity
    {
        #region Properties

        /// <summary>
        /// The Color's components are on the 0 to 1 scale. The RGBA, HSL, hex and cursor fields are
        /// all derived from it or written back into it.
        /// </summary>
        public Color Color
        {
            get
            {
                return ColorProperty.Value;
            }
            set
            {
                ColorProperty.Value = value;
            }
        }

        /// <summary>
        /// The enumeration property stores its value as a ulong, so the getter and setter cast to
        /// and from NumericRepresentation.
        /// </summary>
        public NumericRepresentation Representation
        {
            get
            {
                return (NumericRepresentation)RepresentationProperty.Value;
            }
            set
            {
                RepresentationProperty.Value = (ulong)value;
            }
        }

        public double Red
        {
            get
            {
                return RedProperty.Value;
            }
            set
            {
                RedProperty.Value = value;
            }
        }

        public double Green
        {
            get
            {
                return GreenProperty.Value;
            }
            set
            {
                GreenProperty.Value = value;
            }
        }

        public double Blue
        {
            get
            {
                return BlueProperty.Value;
            }
            set
            {
                BlueProperty.Value = value;
            }
        }

        public double Alpha
        {
            get
            {
                return AlphaProperty.Value;
            }
            set
            {
                AlphaProperty.Value = value;
            }
        }

        public double Hue
        {
            get
            {
                return HueProperty.Value;
            }
            set
            {
                HueProperty.Value = value;
            }
        }

        public double Saturation
        {
            get
            {
                return SaturationProperty.Value;
            }
            set
            {
                SaturationProperty.Value = value;
            }
        }

        public double Lightness
        {
            get
            {
                return LightnessProperty.Value;
            }
            set
            {
                LightnessProperty.Value = value;
            }
        }

        public string HexCode
        {
            get
            {
                return HexCodeProperty.Value;
            }
            set
            {
                HexCodeProperty.Value = value;
            }
        }

        /// <summary>
        /// Position in pixel coordinates of the gradient texture: X maps to saturation and Y to
        /// lightness. CoerceGradientCursor clamps writes to the texture's bounds.
        /// </summary>
        public Real2 GradientCursor
        {
            get
            {
                return GradientCursorProperty.Value;
            }
            set
            {
                GradientCursorProperty.Value = value;
            }
        }

        /// <summary>
        /// Position in pixel coordinates of the slider texture. Only X carries meaning (the hue),
        /// and Y is kept at the slider's vertical middle.
        /// </summary>
        public Real2 SliderCursor
        {
            get
            {
                return SliderCursorProperty.Value;
            }
            set
            {
                SliderCursorProperty.Value = value;
            }
        }

        /// <summary>
        /// The setter is private. The constructor assigns the texture through
        /// GradientTextureProperty directly, and later updates replace its pixels with CopyFrom
        /// rather than swapping the texture.
        /// </summary>
        public ITexture2d GradientTexture
        {
            get
            {
                return GradientTextureProperty.Value;
            }
            private set
            {
                GradientTextureProperty.Value = value;
            }
        }

        public ITexture2d SliderTexture
        {
            get
            {
                return SliderTextureProperty.Value;
            }
            private set
            {
                SliderTextureProperty.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// Shared by all handlers. Each one enters with TryEnter before writing other bound
        /// properties and calls Exit at its end.
        /// </summary>
        private FeedbackGuard UpdateSection { get; } = new FeedbackGuard();

        /// <summary>
        /// 320 by 320 pixels. Columns run over saturation and rows over lightness.
        /// </summary>
        private Natural2 GradientResolution { get; } = new Natural2(320, 320);

        /// <summary>
        /// 528 columns of hue by 12 rows, and every row holds the same colors.
        /// </summary>
        private Natural2 SliderResolution { get; } = new Natural2(528, 12);

        /// <summary>
        /// Sized to the gradient's pixel count (320 × 320 = 102400) in the constructor and reused
        /// on every gradient redraw. The slider builds its own array instead.
        /// </summary>
        private Color[] TextureBuffer { get; }

        #region Bound Properties

        public IPropertyColor ColorProperty { get; }

        public IPropertyEnumeration RepresentationProperty { get; }

        public PropertyReal RedProperty { get; }

        public PropertyReal GreenProperty { get; }

        public PropertyReal BlueProperty { get; }

        public PropertyReal AlphaProperty { get; }

        public PropertyReal HueProperty { get; }

        public PropertyReal SaturationProperty { get; }

        public PropertyReal LightnessProperty { get; }

        public PropertyString HexCodeProperty { get; }

        public PropertyReal2 GradientCursorProperty { get; }

        public PropertyReal2 SliderCursorProperty { get; }

        public PropertyTexture GradientTextureProperty { get; }

        public PropertyTexture SliderTextureProperty { get; }

        #endregion

        #region Enumerations

        /// <summary>
        /// Decimal shows channels on 0 to 255 and HSL on 0 to 240. Relative shows percentages with
        /// hue in degrees. Arithmetic shows every field on 0 to 1.
        /// </summary>
        public enum NumericRepresentation : ulong
        {
            Decimal = 0UL,
            Relative = 1UL,
            Arithmetic = 2UL
        }

        #endregion

        #region Initialisation

        /// <summary>
        /// Builds every property and registers it as a feature, fills the derived values, and only
        /// then attaches the change handlers, so that the initial population raises no
        /// cross-updates.
        /// </summary>
        public ColorPickerModel() : base(UniqueId.CreateFromPRNG())
        {
            // Must run before UpdateGradientTexture, which writes every pixel of this buffer.
            TextureBuffer = new Color[GradientResolution.ComponentProduct];
            
            // White is the starting color, so the fields below first read as 255 channels in the
            // default Decimal scale.
            ColorProperty = new PropertyColor
            {
                Value = Color.White
            };
            AddFeature(ColorProperty);

            // Decimal is the default, and UpdateRepresentation reads it to set units, precision,
            // coercions and step functions.
            RepresentationProperty = new PropertyEnumeration
            {
                Caption = Format.Caption("Representation"),
                Type = typeof(NumericRepresentation),
                Value = (ulong)NumericRepresentation.Decimal
            };
            AddFeature(RepresentationProperty);

            RedProperty = new PropertyReal
            {
                Caption = Format.Caption("Red")
            };
            AddFeature(RedProperty);

            GreenProperty = new PropertyReal
            {
                Caption = Format.Caption("Green")
            };
            AddFeature(GreenProperty);

            BlueProperty = new PropertyReal
            {
                Caption = Format.Caption("Blue")
            };
            AddFeature(BlueProperty);

            AlphaProperty = new PropertyReal
            {
                Caption = Format.Caption("Alpha")
            };
            AddFeature(AlphaProperty);

            HueProperty = new PropertyReal
            {
                Caption = Format.Caption("Hue")
            };
            AddFeature(HueProperty);

            SaturationProperty = new PropertyReal
            {
                Caption = Format.Caption("Saturation")
            };
            AddFeature(SaturationProperty);

            LightnessProperty = new PropertyReal
            {
                Caption = Format.Caption("Lightness")
            };
            AddFeature(LightnessProperty);

            HexCodeProperty = new PropertyString
            {
                Caption = Format.Caption("HexCode")
            };
            AddFeature(HexCodeProperty);

            // Cursor writes pass through CoerceGradientCursor, so a drag beyond the texture stops
            // at its edge.
            GradientCursorProperty = new PropertyReal2
            {
                Coercion = CoerceGradientCursor
            };
            AddFeature(GradientCursorProperty);

            SliderCursorProperty = new PropertyReal2
            {
                Coercion = CoerceSliderCursor
            };
            AddFeature(SliderCursorProperty);

            // Both textures are created through the application's data provider at their fixed
            // resolutions, and their contents are replaced by UpdateGradientTexture and
            // UpdateSliderTexture further down.
            GradientTextureProperty = new PropertyTexture();
            {
                ITexture2d texture = Application.Instance.DataProvider.CreateTexture2d(GradientResolution, Color.Red);
                GradientTextureProperty.Value = texture;
            }
            AddFeature(GradientTextureProperty);

            SliderTextureProperty = new PropertyTexture();
            {
                ITexture2d texture = Application.Instance.DataProvider.CreateTexture2d(SliderResolution, Color.Blue);
                SliderTextureProperty.Value = texture;
            }
            AddFeature(SliderTextureProperty);

            // The order matters. The representation must be applied first so the RGBA and HSL
            // writes get the right coercions. HSL must be set before the cursors and the gradient
            // texture, which read Hue, Saturation and Lightness.
            UpdateRepresentation();
            UpdateRGBA();
            UpdateHSL();
            UpdateHexcode();
            UpdateGradientCursor();
            UpdateSliderCursor();
            UpdateGradientTexture();
            UpdateSliderTexture();

            // The handlers are attached after the initial updates, so the writes above do not
            // trigger them.
            ColorProperty.ValueChanged += HandleColorChanged;
            RepresentationProperty.ValueChanged += HandleRepresentationChanged;
            RedProperty.ValueChanged += HandleRGBAChanged;
            GreenProperty.ValueChanged += HandleRGBAChanged;
            BlueProperty.ValueChanged += HandleRGBAChanged;
            AlphaProperty.ValueChanged += HandleRGBAChanged;
            HueProperty.ValueChanged += HandleHSLChanged;
            SaturationProperty.ValueChanged += HandleHSLChanged;
            LightnessProperty.ValueChanged += HandleHSLChanged;
            HexCodeProperty.ValueChanged += HandleHexCodeChanged;
            GradientCursorProperty.ValueChanged += HandleGradientCursorChanged;
            SliderCursorProperty.ValueChanged += HandleSliderCursorChanged;
        }

        /// <summary>
        /// Clamps each axis to 0 through resolution minus one. For example, (400, -3) becomes (319,
        /// 0) for the 320 × 320 gradient.
        /// </summary>
        private Real2 CoerceGradientCursor(Real2 v) => Function.Clamp(v, Real2.Zero, (Real2)GradientResolution - 1.0);

        private Real2 CoerceSliderCursor(Real2 v) => Function.Clamp(v, Real2.Zero, (Real2)SliderResolution - 1.0);

        /// <summary>
        /// Sets the unit label, the displayed decimals, the clamp or wrap coercion and the step
        /// size of all seven numeric fields for the current Representation. It changes no values,
        /// so the callers convert the numbers themselves.
        /// </summary>
        private void UpdateRepresentation()
        {
            switch (Representation)
            {
                // Channels are limited to 0 to 255 and HSL to 0 to 240, each shown as a whole
                // number and stepped by 1.
                case NumericRepresentation.Decimal:
                    RedProperty.Unit = "255";
                    GreenProperty.Unit = "255";
                    BlueProperty.Unit = "255";
                    AlphaProperty.Unit = "255";
                    HueProperty.Unit = "240";
                    SaturationProperty.Unit = "240";
                    LightnessProperty.Unit = "240";

                    RedProperty.Precision = 0;
                    GreenProperty.Precision = 0;
                    BlueProperty.Precision = 0;
                    AlphaProperty.Precision = 0;
                    HueProperty.Precision = 0;
                    SaturationProperty.Precision = 0;
                    LightnessProperty.Precision = 0;

                    RedProperty.Coercion = CoercionClamp255;
                    GreenProperty.Coercion = CoercionClamp255;
                    BlueProperty.Coercion = CoercionClamp255;
                    AlphaProperty.Coercion = CoercionClamp255;
                    HueProperty.Coercion = CoercionClamp240;
                    SaturationProperty.Coercion = CoercionClamp240;
                    LightnessProperty.Coercion = CoercionClamp240;

                    RedProperty.Increment = IncrementDecimal;
                    GreenProperty.Increment = IncrementDecimal;
                    BlueProperty.Increment = IncrementDecimal;
                    AlphaProperty.Increment = IncrementDecimal;
                    HueProperty.Increment = IncrementDecimal;
                    SaturationProperty.Increment = IncrementDecimal;
                    LightnessProperty.Increment = IncrementDecimal;

                    RedProperty.Decrement = DecrementDecimal;
                    GreenProperty.Decrement = DecrementDecimal;
                    BlueProperty.Decrement = DecrementDecimal;
                    AlphaProperty.Decrement = DecrementDecimal;
                    HueProperty.Decrement = DecrementDecimal;
                    SaturationProperty.Decrement = DecrementDecimal;
                    LightnessProperty.Decrement = DecrementDecimal;
                    break;

                // Channels, saturation and lightness are limited to 0 to 100 percent. Hue uses
                // Function.Repeat over 0 to 360 degrees instead of a clamp.
                case NumericRepresentation.Relative:
                    RedProperty.Unit = "%";
                    GreenProperty.Unit = "%";
                    BlueProperty.Unit = "%";
                    AlphaProperty.Unit = "%";
                    HueProperty.Unit = "deg";
                    SaturationProperty.Unit = "%";
                    LightnessProperty.Unit = "%";

                    RedProperty.Precision = 0;
                    GreenProperty.Precision = 0;
                    BlueProperty.Precision = 0;
                    AlphaProperty.Precision = 0;
                    HueProperty.Precision = 0;
                    SaturationProperty.Precision = 0;
                    LightnessProperty.Precision = 0;

                    RedProperty.Coercion = CoercionClamp100;
                    GreenProperty.Coercion = CoercionClamp100;
                    BlueProperty.Coercion = CoercionClamp100;
                    AlphaProperty.Coercion = CoercionClamp100;
                    HueProperty.Coercion = CoercionRepeat360;
                    SaturationProperty.Coercion = CoercionClamp100;
                    LightnessProperty.Coercion = CoercionClamp100;

                    RedProperty.Increment = IncrementRelative;
                    GreenProperty.Increment = IncrementRelative;
                    BlueProperty.Increment = IncrementRelative;
                    AlphaProperty.Increment = IncrementRelative;
                    HueProperty.Increment = IncrementRelative;
                    SaturationProperty.Increment = IncrementRelative;
                    LightnessProperty.Increment = IncrementRelative;

                    RedProperty.Decrement = DecrementRelative;
                    GreenProperty.Decrement = DecrementRelative;
                    BlueProperty.Decrement = DecrementRelative;
                    AlphaProperty.Decrement = DecrementRelative;
                    HueProperty.Decrement = DecrementRelative;
                    SaturationProperty.Decrement = DecrementRelative;
                    LightnessProperty.Decrement = DecrementRelative;
                    break;

                // Every field is limited to 0 to 1, shown with two decimals and stepped by 0.1.
                case NumericRepresentation.Arithmetic:
                    RedProperty.Unit = "1.0";
                    GreenProperty.Unit = "1.0";
                    BlueProperty.Unit = "1.0";
                    AlphaProperty.Unit = "1.0";
                    HueProperty.Unit = "1.0";
                    SaturationProperty.Unit = "1.0";
                    LightnessProperty.Unit = "1.0";

                    RedProperty.Precision = 2;
                    GreenProperty.Precision = 2;
                    BlueProperty.Precision = 2;
                    AlphaProperty.Precision = 2;
                    HueProperty.Precision = 2;
                    SaturationProperty.Precision = 2;
                    LightnessProperty.Precision = 2;

                    RedProperty.Coercion = CoercionClamp1;
                    GreenProperty.Coercion = CoercionClamp1;
                    BlueProperty.Coercion = CoercionClamp1;
                    AlphaProperty.Coercion = CoercionClamp1;
                    HueProperty.Coercion = CoercionClamp1;
                    SaturationProperty.Coercion = CoercionClamp1;
                    LightnessProperty.Coercion = CoercionClamp1;

                    RedProperty.Increment = IncrementArithmetic;
                    GreenProperty.Increment = IncrementArithmetic;
                    BlueProperty.Increment = IncrementArithmetic;
                    AlphaProperty.Increment = IncrementArithmetic;
                    HueProperty.Increment = IncrementArithmetic;
                    SaturationProperty.Increment = IncrementArithmetic;
                    LightnessProperty.Increment = IncrementArithmetic;

                    RedProperty.Decrement = DecrementArithmetic;
                    GreenProperty.Decrement = DecrementArithmetic;
                    BlueProperty.Decrement = DecrementArithmetic;
                    AlphaProperty.Decrement = DecrementArithmetic;
                    HueProperty.Decrement = DecrementArithmetic;
                    SaturationProperty.Decrement = DecrementArithmetic;
                    LightnessProperty.Decrement = DecrementArithmetic;
                    break;
            }
        }

        /// <summary>
        /// Redraws the saturation/lightness square for the current Hue. Each pixel's color is
        /// computed in the Arithmetic scale and written into the shared buffer, which is then
        /// copied into the texture.
        /// </summary>
        private void UpdateGradientTexture()
        {
            // Converts from the displayed scale into Arithmetic, because Color.FromHSL is given 0
            // to 1 inputs here. Only conversionHSL is used.
            GetConversionFactors(Representation, NumericRepresentation.Arithmetic, out Real4 conversionRGBA, out Real3 conversionHSL);

            ulong gradientCountX = GradientResolution.X;
            ulong gradientCountY = GradientResolution.Y;

            for (ulong i = 0UL; i < gradientCountX; i++)
            {
                for (ulong j = 0UL; j < gradientCountY; j++)
                {
                    // The hue is the same for every pixel. For example, Hue 120 in Decimal gives
                    // 120 / 240 = 0.5.
                    double h = Hue * conversionHSL.X1;
                    // Dividing by count minus one makes the last column reach exactly 1. For
                    // example, i = 319 gives s = 1.0, and i = 0 gives s = 0.0.
                    double s = (double)i / (gradientCountX - 1);
                    double l = (double)j / (gradientCountY - 1);

                    Color c = Color.FromHSL(h, s, l, 1.0);
                    // Row-major layout: pixel (i, j) sits at j × width + i. For example, (5, 2) is
                    // at index 2 × 320 + 5 = 645.
                    ulong index = j * gradientCountX + i;
                    TextureBuffer[index] = c;
                }
            }

            GradientTexture.CopyFrom(TextureBuffer);
        }

        /// <summary>
        /// Draws the hue strip at full saturation and half lightness, with hue rising from 0 at the
        /// left column to 1 at the right. It depends only on SliderResolution, so the constructor
        /// is its only caller.
        /// </summary>
        private void UpdateSliderTexture()
        {
            ulong sliderCountX = SliderResolution.X;
            ulong sliderCountY = SliderResolution.Y;
            // 528 × 12 = 6336 colors, allocated anew on each call rather than using TextureBuffer.
            var sliderData = new Color[sliderCountX * sliderCountY];

            for (ulong i = 0UL; i < sliderCountX; i++)
            {
                for (ulong j = 0UL; j < sliderCountY; j++)
                {
                    // For example, column 263 gives 263 / 527 ≈ 0.499.
                    double h = (double)i / (sliderCountX - 1);
                    double s = 1.0;
                    double l = 0.5;

                    Color c = Color.FromHSL(h, s, l, 1.0);
                    ulong index = j * sliderCountX + i;
                    sliderData[index] = c;
                }
            }

            SliderTexture.CopyFrom(sliderData);
        }

        /// <summary>
        /// Writes the Color's 0 to 1 channels into the four fields in the displayed scale. For
        /// example, Rf 1.0 in Decimal gives Red 255, and in Relative gives 100.
        /// </summary>
        private void UpdateRGBA()
        {
            GetConversionFactors(NumericRepresentation.Arithmetic, Representation, out Real4 conversionRGBA, out Real3 conversionHSL);

            Red = Color.Rf * conversionRGBA.R;
            Green = Color.Gf * conversionRGBA.G;
            Blue = Color.Bf * conversionRGBA.B;
            Alpha = Color.Af * conversionRGBA.A;
        }

        /// <summary>
        /// Writes hue, saturation and lightness from the Color in the displayed scale. Callers pass
        /// false to keep the current Hue value.
        /// </summary>
        private void UpdateHSL(bool updateHue = true)
        {
            GetConversionFactors(NumericRepresentation.Arithmetic, Representation, out Real4 conversionRGBA, out Real3 conversionHSL);

            // HandleGradientCursorChanged skips this step because its hue comes from the slider
            // cursor, not from the color.
            if (updateHue)
            {
                Hue = Color.Hue * conversionHSL.X1;
            }
            Saturation = Color.SaturationHSL * conversionHSL.X2;
            Lightness = Color.Lightness * conversionHSL.X3;
        }

        /// <summary>
        /// Takes the hex text straight from the Color. HandleHexCodeChanged does not call this, so
        /// the text it was given is left as typed.
        /// </summary>
        private void UpdateHexcode()
        {
            HexCode = Color.HexCodeRGBA;
        }

        /// <summary>
        /// Places the gradient cursor from Saturation and Lightness, both converted to 0 to 1 and
        /// scaled to the pixel span.
        /// </summary>
        private void UpdateGradientCursor()
        {
            GetConversionFactors(Representation, NumericRepresentation.Arithmetic, out Real4 conversionRGBA, out Real3 conversionHSL);

            double s = Saturation * conversionHSL.X2;
            double l = Lightness * conversionHSL.X3;

            // For example, saturation 0.5 and lightness 1.0 give (0.5 × 319, 1.0 × 319) = (159.5,
            // 319).
            GradientCursor = new Real2(s * (GradientResolution.X - 1), l * (GradientResolution.Y - 1));
        }

        /// <summary>
        /// Places the slider cursor from Hue on the 0 to 1 scale across the strip's pixel span.
        /// </summary>
        private void UpdateSliderCursor()
        {
            GetConversionFactors(Representation, NumericRepresentation.Arithmetic, out Real4 conversionRGBA, out Real3 conversionHSL);

            double h = Hue * conversionHSL.X1;

            // Y is 12 / 2.0 = 6. For example, Hue 0.5 in Arithmetic gives X = 0.5 × 527 = 263.5.
            SliderCursor = new Real2(h * (SliderResolution.X - 1), SliderResolution.Y / 2.0);
        }

        /// <summary>
        /// Returns per-component multipliers that turn a value shown in the first scale into the
        /// second. Hue's factor differs from saturation's and lightness's in Relative because hue
        /// there is in degrees. Paired calls are exact inverses: Decimal to Arithmetic gives 1/255,
        /// and Arithmetic to Decimal gives 255.
        /// </summary>
        private void GetConversionFactors(NumericRepresentation previousRepresentation,
                                          NumericRepresentation currentRepresentation,
                                          out Real4 conversionRGBA,
                                          out Real3 conversionHSL
        )
        {
            // NOTE: All representation use the same basis.

            conversionRGBA = Real4.One;
            // Both factors start at one. Passing the same representation twice therefore returns
            // identity factors, which the update methods rely on when the display is already
            // Arithmetic.
            conversionHSL = Real3.One;

            if (previousRepresentation == NumericRepresentation.Decimal)
            {
                if (currentRepresentation == NumericRepresentation.Relative)
                {
                    // For example, Red 255 becomes 100 percent, and Hue 120 becomes 120 × 360 /
                    // 240 = 180 degrees.
                    conversionRGBA = Real4.All(100.0 / 255.0);
                    conversionHSL = new Real3(360.0, 100.0, 100.0) / 240.0;
                }
                else if (currentRepresentation == NumericRepresentation.Arithmetic)
                {
                    conversionRGBA = Real4.All(1.0 / 255.0);
                    conversionHSL = Real3.All(1.0 / 240.0);
                }
            }
            else if (previousRepresentation == NumericRepresentation.Relative)
            {
                if (currentRepresentation == NumericRepresentation.Decimal)
                {
                    // Component-wise this is 2.55 for channels, 240 / 360 ≈ 0.667 for hue and 2.4
                    // for saturation and lightness.
                    conversionRGBA = 255.0 / Real4.All(100.0);
                    conversionHSL = 240.0 / new Real3(360.0, 100.0, 100.0);
                }
                else if (currentRepresentation == NumericRepresentation.Arithmetic)
                {
                    conversionRGBA = 1.0 / Real4.All(100.0);
                    conversionHSL = 1.0 / new Real3(360.0, 100.0, 100.0);
                }
            }
            else if (previousRepresentation == NumericRepresentation.Arithmetic)
            {
                if (currentRepresentation == NumericRepresentation.Decimal)
                {
                    // For example, a channel of 0.5 becomes 127.5, and a lightness of 0.5 becomes
                    // 120.
                    conversionRGBA = Real4.All(255.0);
                    conversionHSL = Real3.All(240.0);
                }
                else if (currentRepresentation == NumericRepresentation.Relative)
                {
                    conversionRGBA = Real4.All(100.0);
                    conversionHSL = new Real3(360.0, 100.0, 100.0);
                }
            }
        }

        /// <summary>
        /// Coercions for the three scales. Each is assigned to the fields by UpdateRepresentation
        /// and applied to values written into them.
        /// </summary>
        private double CoercionClamp1(double value)
        {
            return Function.Clamp(value, 0.0, 1.0);
        }

        private double CoercionClamp100(double value)
        {
            return Function.Clamp(value, 0.0, 100.0);
        }

        private double CoercionClamp240(double value)
        {
            return Function.Clamp(value, 0.0, 240.0);
        }

        private double CoercionClamp255(double value)
        {
            return Function.Clamp(value, 0.0, 255.0);
        }

        /// <summary>
        /// Used only for Hue in the Relative scale.
        /// </summary>
        private double CoercionRepeat360(double value)
        {
            return Function.Repeat(value, 0.0, 360.0);
        }

        /// <summary>
        /// Step functions used by the fields. The Decimal and Relative steps move by 1, and the
        /// Arithmetic steps by 0.1; each result then passes through the field's coercion.
        /// </summary>
        private double IncrementDecimal(double value)
        {
            return value + 1.0;
        }

        private double IncrementRelative(double value)
        {
            return value + 1.0;
        }

        private double IncrementArithmetic(double value)
        {
            return value + 0.1;
        }

        private double DecrementDecimal(double value)
        {
            return value - 1.0;
        }

        private double DecrementRelative(double value)
        {
            return value - 1.0;
        }

        private double DecrementArithmetic(double value)
        {
            return value - 0.1;
        }

        #endregion

        #region Binding Handling

        /// <summary>
        /// An outside change of Color refreshes every derived field, both cursors and the gradient.
        /// The slider texture does not depend on the color and is left alone.
        /// </summary>
        private void HandleColorChanged(object sender, ValueChangedArgs<Color> e)
        {
            if (UpdateSection.TryEnter())
            {
                UpdateRGBA();
                UpdateHSL();
                UpdateHexcode();
                UpdateGradientCursor();
                UpdateSliderCursor();
                UpdateGradientTexture();

                UpdateSection.Exit();
            }
        }

        /// <summary>
        /// Re-expresses the seven numeric fields in the newly chosen scale, so the displayed
        /// numbers change while the Color they describe stays the same.
        /// </summary>
        private void HandleRepresentationChanged(object sender, ValueChangedArgs<ulong> e)
        {
            if (UpdateSection.TryEnter())
            {
                // The previous scale comes from the event args, because Representation already
                // holds the new value at this point.
                GetConversionFactors((NumericRepresentation)e.PreviousValue,
                                     (NumericRepresentation)e.CurrentValue,
                                     out Real4 conversionRGBA,
                                     out Real3 conversionHSL
                                     );

                // The values are read and converted before UpdateRepresentation. That way the new
                // scale's coercions only apply to the converted numbers. For example, Red 255
                // going from Decimal to Arithmetic becomes 1.0 rather than being clamped first.
                double r = Red * conversionRGBA.R;
                double g = Green * conversionRGBA.G;
                double b = Blue * conversionRGBA.B;
                double a = Alpha * conversionRGBA.A;
                double h = Hue * conversionHSL.X1;
                double s = Saturation * conversionHSL.X2;
                double l = Lightness * conversionHSL.X3;

                UpdateRepresentation();

                Red = r;
                Green = g;
                Blue = b;
                Alpha = a;
                Hue = h;
                Saturation = s;
                Lightness = l;

                UpdateSection.Exit();
            }
        }

        /// <summary>
        /// Treats the four channel fields as the source: converts them to 0 to 1, builds the Color,
        /// and refreshes everything else except the channels themselves.
        /// </summary>
        private void HandleRGBAChanged(object sender, ValueChangedArgs<double> e)
        {
            if (UpdateSection.TryEnter())
            {
                GetConversionFactors(Representation, NumericRepresentation.Arithmetic, out Real4 conversionRGBA, out Real3 conversionHSL);

                // Setting Color raises HandleColorChanged while the guard is held.
                Color = Color.FromRGB(Red * conversionRGBA.R, Green * conversionRGBA.G, Blue * conversionRGBA.B, Alpha * conversionRGBA.A);

                UpdateHSL();
                UpdateHexcode();
                UpdateGradientCursor();
                UpdateSliderCursor();
                UpdateGradientTexture();

                UpdateSection.Exit();
            }
        }

        /// <summary>
        /// Treats the HSL fields as the source. Alpha is carried over from the Alpha field. For
        /// example, Hue 180 degrees in Relative enters FromHSL as 0.5.
        /// </summary>
        private void HandleHSLChanged(object sender, ValueChangedArgs<double> e)
        {
            if (UpdateSection.TryEnter())
            {
                GetConversionFactors(Representation, NumericRepresentation.Arithmetic, out Real4 conversionRGBA, out Real3 conversionHSL);

                // The Color is rebuilt first so that UpdateRGBA and the cursor updates below read
                // the new values.
                Color = Color.FromHSL(Hue * conversionHSL.X1, Saturation * conversionHSL.X2, Lightness * conversionHSL.X3, Alpha * conversionRGBA.A);

                UpdateRGBA();
                UpdateHexcode();
                UpdateGradientCursor();
                UpdateSliderCursor();
                UpdateGradientTexture();

                UpdateSection.Exit();
            }
        }

        /// <summary>
        /// Parses the hex text into Color and refreshes the numeric fields, cursors and gradient
        /// from it.
        /// </summary>
        private void HandleHexCodeChanged(object sender, ValueChangedArgs<string> e)
        {
            if (UpdateSection.TryEnter())
            {
                GetConversionFactors(NumericRepresentation.Arithmetic, Representation, out Real4 conversionRGBA, out Real3 conversionHSL);

                try
                {
                    // On an ArgumentException or FormatException, Color keeps its previous value,
                    // and the steps below refresh the fields from that value.
                    Color = Color.FromHexCode(HexCode);
                }
                catch (ArgumentException)
                {
                    // Bad value...
                }
                catch (FormatException)
                {
                    // Bad value...
                }

                UpdateRGBA();
                UpdateHSL();
                UpdateGradientCursor();
                UpdateSliderCursor();
                UpdateGradientTexture();

                UpdateSection.Exit();
            }
        }

        /// <summary>
        /// Converts the gradient cursor's pixel position into saturation and lightness, takes the
        /// hue from the slider cursor, and keeps the current alpha.
        /// </summary>
        private void HandleGradientCursorChanged(object sender, ValueChangedArgs<Real2> e)
        {
            if (UpdateSection.TryEnter())
            {
                ulong gradientCountX = GradientResolution.X;
                ulong gradientCountY = GradientResolution.Y;

                // For example, cursor (159.5, 319) gives s = 159.5 / 319 = 0.5 and l = 1.0.
                double s = GradientCursor.X / (gradientCountX - 1);
                double l = GradientCursor.Y / (gradientCountY - 1);

                ulong sliderCountX = SliderResolution.X;

                double h = SliderCursor.X / (sliderCountX - 1);

                // The cursors and the gradient texture are not refreshed, since the gradient
                // cursor is the source and the hue is unchanged.
                Color = Color.FromHSL(h, s, l, Color.Af);

                UpdateRGBA();
                UpdateHSL(false);
                UpdateHexcode();

                UpdateSection.Exit();
            }
        }

        /// <summary>
        /// Takes the hue from the slider cursor's X and keeps the color's saturation, lightness and
        /// alpha.
        /// </summary>
        private void HandleSliderCursorChanged(object sender, ValueChangedArgs<Real2> e)
        {
            if (UpdateSection.TryEnter())
            {
                ulong sliderCountX = SliderResolution.X;
                // For example, X = 263.5 gives h = 263.5 / 527 = 0.5.
                double h = SliderCursor.X / (sliderCountX - 1);

                Color = Color.FromHSL(h, Color.SaturationHSL, Color.Lightness, Color.Af);

                GetConversionFactors(NumericRepresentation.Arithmetic, Representation, out Real4 conversionRGBA, out Real3 conversionHSL);

                // Hue is written straight from h in the displayed scale instead of through
                // UpdateHSL. For example, h = 0.5 becomes 180 degrees in Relative or 120 in
                // Decimal.
                Hue = h * conversionHSL.X1;

                UpdateRGBA();
                UpdateHexcode();
                // The gradient is redrawn because its pixels depend on the new Hue. The gradient
                // cursor stays put, since saturation and lightness are unchanged.
                UpdateGradientTexture();

                UpdateSection.Exit();
            }
        }

        #endregion
    }
}
