/*
 * Holds shading settings as ten bound properties: a matcap texture and its brightness, a lighting
 * direction, and colour-and-intensity pairs for ambient, diffuse and specular light, plus a
 * specular hardness. The constructor first loads a default matcap image through
 * TextureHelper.ReadFromResource. It then creates each property with a caption and a default
 * value, stores it in a get-only property and registers it with AddFeature in the order listed.
 * Each plain accessor reads or writes the Value of its stored property object, so both routes
 * share one state.
 */
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Engine
{
    public sealed class ShadingConfig : PresentableEntity
    {
        /// <summary>
        /// Setting this replaces the texture reference held by MatcapTextureProperty; this class
        /// keeps no other reference to the default texture loaded in the constructor.
        /// </summary>
        public ITexture2d MatcapTexture
        {
            get
            {
                return MatcapTextureProperty.Value;
            }
            set
            {
                MatcapTextureProperty.Value = value;
            }
        }

        public double MatcapBrightness
        {
            get
            {
                return MatcapBrightnessProperty.Value;
            }
            set
            {
                MatcapBrightnessProperty.Value = value;
            }
        }

        /// <summary>
        /// Reads and writes the raw Real3; this accessor does no normalization, so a set vector is
        /// passed on with whatever length it has.
        /// </summary>
        public Real3 LightingDirection
        {
            get
            {
                return LightingDirectionProperty.Value;
            }
            set
            {
                LightingDirectionProperty.Value = value;
            }
        }

        public Base.Color AmbientColor
        {
            get
            {
                return AmbientColorProperty.Value;
            }
            set
            {
                AmbientColorProperty.Value = value;
            }
        }

        public double AmbientIntensity
        {
            get
            {
                return AmbientIntensityProperty.Value;
            }
            set
            {
                AmbientIntensityProperty.Value = value;
            }
        }

        public Base.Color DiffuseColor
        {
            get
            {
                return DiffuseColorProperty.Value;
            }
            set
            {
                DiffuseColorProperty.Value = value;
            }
        }

        public double DiffuseIntensity
        {
            get
            {
                return DiffuseIntensityProperty.Value;
            }
            set
            {
                DiffuseIntensityProperty.Value = value;
            }
        }

        public Base.Color SpecularColor
        {
            get
            {
                return SpecularColorProperty.Value;
            }
            set
            {
                SpecularColorProperty.Value = value;
            }
        }

        public double SpecularIntensity
        {
            get
            {
                return SpecularIntensityProperty.Value;
            }
            set
            {
                SpecularIntensityProperty.Value = value;
            }
        }

        public double SpecularHardness
        {
            get
            {
                return SpecularHardnessProperty.Value;
            }
            set
            {
                SpecularHardnessProperty.Value = value;
            }
        }

        public PropertyTexture MatcapTextureProperty
        {
            get;
        }

        public PropertyReal MatcapBrightnessProperty
        {
            get;
        }

        public PropertyReal3 LightingDirectionProperty
        {
            get;
        }

        public PropertyColor AmbientColorProperty
        {
            get;
        }

        public PropertyReal AmbientIntensityProperty
        {
            get;
        }

        public PropertyColor DiffuseColorProperty
        {
            get;
        }

        public PropertyReal DiffuseIntensityProperty
        {
            get;
        }

        public PropertyColor SpecularColorProperty
        {
            get;
        }

        public PropertyReal SpecularIntensityProperty
        {
            get;
        }

        public PropertyReal SpecularHardnessProperty
        {
            get;
        }

        /// <summary>
        /// Each instance passes a fresh UniqueId.CreateFromPRNG result to the base before the body
        /// runs, so the id exists before the texture load or any AddFeature call.
        /// </summary>
        public ShadingConfig
        (
        ) : base
        (
            Base.UniqueId.CreateFromPRNG()
        )
        {
            // Runs on every construction and before any property is created, so if this call
            // throws, the constructor fails with no features registered. In the C# literal, "\\"
            // is a single backslash character.
            ITexture2d defaultMatcapTexture = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\MatcapDefault.png");

            PropertyTexture matcapTextureProperty = new PropertyTexture
            {
                Caption = "MatcapTexture",
                Value = defaultMatcapTexture
            };

            MatcapTextureProperty = matcapTextureProperty;
            AddFeature(matcapTextureProperty);

            // This local backs MatcapBrightnessProperty and the MatcapBrightness accessor; its
            // default is 1.
            PropertyReal matcapSpecularProperty = new Base.Binding.PropertyReal
            {
                Caption = "MatcapBrightness",
                Value = 1
            };

            MatcapBrightnessProperty = matcapSpecularProperty;
            AddFeature(matcapSpecularProperty);

            // The default direction (0, 1, 1) has length √2 ≈ 1.414, not 1, and it is stored as
            // written.
            PropertyReal3 lightingDirectionProperty = new Base.Binding.PropertyReal3()
            {
                Caption = "LightingDirection",
                Value = new Real3(0, 1, 1)
            };

            LightingDirectionProperty = lightingDirectionProperty;
            AddFeature(lightingDirectionProperty);

            PropertyColor ambientColorProperty = new Base.Binding.PropertyColor()
            {
                Caption = "AmbientColor",
                Value = Base.Color.White
            };

            AmbientColorProperty = ambientColorProperty;
            AddFeature(ambientColorProperty);

            // The ambient intensity of 0.4 and the diffuse intensity of 0.6 add up to 1.0, and the
            // ambient, diffuse and specular colours all start white.
            PropertyReal ambientIntensityProperty = new Base.Binding.PropertyReal
            {
                Caption = "AmbientIntensity",
                Value = 0.4
            };

            AmbientIntensityProperty = ambientIntensityProperty;
            AddFeature(ambientIntensityProperty);

            PropertyColor diffuseColorProperty = new Base.Binding.PropertyColor()
            {
                Caption = "DiffuseColor",
                Value = Base.Color.White
            };

            DiffuseColorProperty = diffuseColorProperty;
            AddFeature(diffuseColorProperty);

            PropertyReal diffuseIntensityProperty = new Base.Binding.PropertyReal
            {
                Caption = "DiffuseIntensity",
                Value = 0.6
            };

            DiffuseIntensityProperty = diffuseIntensityProperty;
            AddFeature(diffuseIntensityProperty);

            PropertyColor specularColorProperty = new Base.Binding.PropertyColor()
            {
                Caption = "SpecularColor",
                Value = Base.Color.White
            };

            SpecularColorProperty = specularColorProperty;
            AddFeature(specularColorProperty);

            // Specular defaults to intensity 0.8. Unlike brightness and contrast in the
            // post-processing settings, none of the intensities here has a coercion delegate.
            PropertyReal specularIntensityProperty = new Base.Binding.PropertyReal
            {
                Caption = "SpecularIntensity",
                Value = 0.8
            };

            SpecularIntensityProperty = specularIntensityProperty;
            AddFeature(specularIntensityProperty);

            // Hardness 50 is stored as a plain real with no bounds given here.
            PropertyReal specularHardnessProperty = new Base.Binding.PropertyReal
            {
                Caption = "SpecularHardness",
                Value = 50
            };

            SpecularHardnessProperty = specularHardnessProperty;
            AddFeature(specularHardnessProperty);
        }
    }
}
