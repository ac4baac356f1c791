/*
 * Holds a pointer's settings as four bound properties: an on/off flag, a tint, a 3D position and a
 * radius. The constructor builds each property object with a caption and a default value, stores
 * it in a get-only property and passes it to AddFeature on the base entity. The plain accessors
 * read and write the Value of those stored objects, so both routes share one state.
 */
using Ixbera.Main.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Engine
{
    public sealed class PointerConfig : PresentableEntity
    {
        /// <summary>
        /// Reads and writes go straight through EnabledProperty.Value and keep no copy here, so
        /// this accessor and the property object cannot disagree.
        /// </summary>
        public Base.Logical Enabled
        {
            get
            {
                return EnabledProperty.Value;
            }
            set
            {
                EnabledProperty.Value = value;
            }
        }

        public Base.Color Tint
        {
            get
            {
                return TintProperty.Value;
            }
            set
            {
                TintProperty.Value = value;
            }
        }

        public Real3 Position
        {
            get
            {
                return PositionProperty.Value;
            }
            set
            {
                PositionProperty.Value = value;
            }
        }

        public double Radius
        {
            get
            {
                return RadiusProperty.Value;
            }
            set
            {
                RadiusProperty.Value = value;
            }
        }

        /// <summary>
        /// Get-only and assigned once in the constructor, so the same property object stays
        /// attached for the entity's whole life.
        /// </summary>
        public PropertyLogical EnabledProperty
        {
            get;
        }

        public PropertyColor TintProperty
        {
            get;
        }

        public PropertyReal3 PositionProperty
        {
            get;
        }

        public PropertyReal RadiusProperty
        {
            get;
        }

        /// <summary>
        /// Each construction passes a new UniqueId.CreateFromPRNG result to the base before the
        /// body runs, so the id exists before any AddFeature call.
        /// </summary>
        public PointerConfig
        (
        ) : base
        (
            Base.UniqueId.CreateFromPRNG()
        )
        {
            // The defaults are disabled (Logical.False), a green tint, the origin Real3.Zero and
            // radius 1.
            PropertyLogical enabledProperty = new Base.Binding.PropertyLogical
            {
                Caption = "Enabled",
                Value = Base.Logical.False
            };

            EnabledProperty = enabledProperty;
            AddFeature(enabledProperty);

            PropertyColor tintProperty = new Base.Binding.PropertyColor
            {
                Caption = "Tint",
                Value = Base.Color.Green
            };

            TintProperty = tintProperty;
            AddFeature(tintProperty);

            PropertyReal3 positionProperty = new Base.Binding.PropertyReal3
            {
                Caption = "Position",
                Value = Real3.Zero
            };

            PositionProperty = positionProperty;
            AddFeature(positionProperty);

            PropertyReal radiusProperty = new Base.Binding.PropertyReal
            {
                Caption = "Radius",
                Value = 1
            };

            RadiusProperty = radiusProperty;
            AddFeature(radiusProperty);
        }
    }
}
