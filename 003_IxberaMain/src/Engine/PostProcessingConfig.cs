/*
 * Holds post-processing settings as eight bound properties: brightness, contrast, gamma, outline
 * tint, outline width and outline fade-out margin, plus two enumeration choices for anti-aliasing
 * and screen-space noise. The constructor creates each property with a caption and a default
 * value, gives brightness and contrast a coercion delegate, stores each one in a get-only property
 * and registers it with AddFeature. The plain accessors forward to the stored property's Value.
 * The two enum accessors convert between the enum and the ulong that the enumeration property
 * holds.
 */
using System;
using System.Linq;
using Ixbera.Main.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Engine
{
    public sealed class PostProcessingConfig : PresentableEntity
    {
        public double Brightness
        {
            get
            {
                return BrightnessProperty.Value;
            }
            set
            {
                BrightnessProperty.Value = value;
            }
        }

        public double Contrast
        {
            get
            {
                return ContrastProperty.Value;
            }
            set
            {
                ContrastProperty.Value = value;
            }
        }

        public double Gamma
        {
            get
            {
                return GammaProperty.Value;
            }
            set
            {
                GammaProperty.Value = value;
            }
        }

        public Base.Color OutlineTint
        {
            get
            {
                return OutlineTintProperty.Value;
            }
            set
            {
                OutlineTintProperty.Value = value;
            }
        }

        public double OutlineWidth
        {
            get
            {
                return OutlineWidthProperty.Value;
            }
            set
            {
                OutlineWidthProperty.Value = value;
            }
        }

        public double OutlineFadeoutMargin
        {
            get
            {
                return OutlineFadeoutMarginProperty.Value;
            }
            set
            {
                OutlineFadeoutMarginProperty.Value = value;
            }
        }

        /// <summary>
        /// The stored value is a ulong, so the getter casts it back to AntiAliasingMode and the
        /// setter casts the enum to ulong. A stored 0 reads as default(AntiAliasingMode), which is
        /// the member with value 0 if the enum has one.
        /// </summary>
        public AntiAliasingMode AntiAliasing
        {
            get
            {
                return (AntiAliasingMode)AntiAliasingProperty.Value;
            }
            set
            {
                AntiAliasingProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// This accessor uses the same ulong round trip as AntiAliasing, but against
        /// ScreenSpaceNoise.
        /// </summary>
        public ScreenSpaceNoise NoiseEffect
        {
            get
            {
                return (ScreenSpaceNoise)NoiseEffectProperty.Value;
            }
            set
            {
                NoiseEffectProperty.Value = (ulong)value;
            }
        }

        public PropertyReal BrightnessProperty
        {
            get;
        }

        public PropertyReal ContrastProperty
        {
            get;
        }

        public PropertyReal GammaProperty
        {
            get;
        }

        public PropertyColor OutlineTintProperty
        {
            get;
        }

        public PropertyReal OutlineWidthProperty
        {
            get;
        }

        public PropertyReal OutlineFadeoutMarginProperty
        {
            get;
        }

        /// <summary>
        /// Holds the raw number rather than the enum; the Type set in the constructor records which
        /// enum that number belongs to.
        /// </summary>
        public PropertyEnumeration AntiAliasingProperty
        {
            get;
        }

        public PropertyEnumeration NoiseEffectProperty
        {
            get;
        }

        public PostProcessingConfig
        (
        ) : base
        (
            Base.UniqueId.CreateFromPRNG()
        )
        {
            // Brightness starts at 0, halfway between the bounds -1 and 1 that its coercion
            // delegate hands to Function.Clamp.
            PropertyReal brightnessProperty = new Base.Binding.PropertyReal
            {
                Caption = "Brightness",
                Value = 0,
                Coercion = x => Function.Clamp(x, -1, 1)
            };

            BrightnessProperty = brightnessProperty;
            AddFeature(brightnessProperty);

            // Contrast starts at 1 and carries a coercion delegate, Function.Max(0, x), with 0
            // given as the first argument.
            PropertyReal contrastProperty = new Base.Binding.PropertyReal
            {
                Caption = "Contrast",
                Value = 1,
                Coercion = x => Function.Max(0, x)
            };

            ContrastProperty = contrastProperty;
            AddFeature(contrastProperty);

            // Gamma, outline width and fade-out margin are created with no Coercion delegate here.
            PropertyReal gammaProperty = new Base.Binding.PropertyReal
            {
                Caption = "Gamma",
                Value = 1
            };

            GammaProperty = gammaProperty;
            AddFeature(gammaProperty);

            // The default outline tint is a grey with all three channels at 0.6.
            PropertyColor outlineTintProperty = new Base.Binding.PropertyColor
            {
                Caption = "OutlineTint",
                Value = new Base.Color(0.6, 0.6, 0.6)
            };

            OutlineTintProperty = outlineTintProperty;
            AddFeature(outlineTintProperty);

            PropertyReal outlineWidthProperty = new Base.Binding.PropertyReal
            {
                Caption = "OutlineWidth",
                Value = 3
            };

            OutlineWidthProperty = outlineWidthProperty;
            AddFeature(outlineWidthProperty);

            PropertyReal outlineFadeoutMarginProperty = new Base.Binding.PropertyReal
            {
                Caption = "OutlineFadeoutMargin",
                Value = 0.5
            };

            OutlineFadeoutMarginProperty = outlineFadeoutMarginProperty;
            AddFeature(outlineFadeoutMarginProperty);

            // Type is set to typeof(AntiAliasingMode), the same enum the AntiAliasing accessor
            // casts to, and Value 0 makes the property start at that enum's zero value. Changing
            // either the Type or the accessor's cast without the other would make them refer to
            // different enums.
            PropertyEnumeration antiAliasingProperty = new Base.Binding.PropertyEnumeration
            {
                Caption = "AntiAliasing",
                Type = typeof(AntiAliasingMode),
                Value = 0
            };

            AntiAliasingProperty = antiAliasingProperty;
            AddFeature(antiAliasingProperty);

            // Mirrors the anti-aliasing setup with typeof(ScreenSpaceNoise), again starting at 0.
            PropertyEnumeration noiseEffectProperty = new Base.Binding.PropertyEnumeration
            {
                Caption = "NoiseEffect",
                Type = typeof(ScreenSpaceNoise),
                Value = 0
            };

            NoiseEffectProperty = noiseEffectProperty;
            AddFeature(noiseEffectProperty);
        }
    }
}
