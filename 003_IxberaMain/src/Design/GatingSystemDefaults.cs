/*
 * Holds default values for gating system parts: draft angle, parting ratio, area, diameter, fillet
 * radius and path length. The constructor creates each one as a bindable PropertyReal or
 * PropertyReal2 with a starting value, a display unit and a coercion that keeps it in range, and
 * the public getters and setters go straight through to those properties.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using System;

namespace Ixbera.Main.Design
{
    public sealed class GatingSystemDefaults : PresentableEntity
    {
        #region Properties

        public double DraftAngle
        {
            get => DraftAngleProperty.Value;
            set => DraftAngleProperty.Value = value;
        }

        public double PartingRatio
        {
            get => PartingRatioProperty.Value;
            set => PartingRatioProperty.Value = value;
        }

        public double Area
        {
            get => AreaProperty.Value;
            set => AreaProperty.Value = value;
        }

        public double Diameter
        {
            get => DiameterProperty.Value;
            set => DiameterProperty.Value = value;
        }

        public Real2 FilletRadius
        {
            get => FilletRadiusProperty.Value;
            set => FilletRadiusProperty.Value = value;
        }

        public double PathLength
        {
            get => PathLengthProperty.Value;
            set => PathLengthProperty.Value = value;
        }

        /// <summary>
        /// The property objects are exposed so that views can bind to them directly; the plain
        /// properties above only pass values through.
        /// </summary>
        public PropertyReal DraftAngleProperty { get; }
        public PropertyReal PartingRatioProperty { get; }
        public PropertyReal AreaProperty { get; }
        public PropertyReal DiameterProperty { get; }
        public PropertyReal2 FilletRadiusProperty { get; }
        public PropertyReal PathLengthProperty { get; }

        #endregion Properties

        #region Methods

        public void Reset()
        {
        }

        #endregion Methods

        #region Types

        /// <summary>
        /// Each instance gets its own random id from a pseudo-random generator.
        /// </summary>
        public GatingSystemDefaults() :
            base(UniqueId.CreateFromPRNG())
        {
            // Clamped to 1..15 degrees, so 20 becomes 15 and 0 becomes 1, with a default of 10.
            AddFeature(DraftAngleProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(DraftAngle)),
                Value = 10,
                Unit = "deg",
                Precision = 1,
                Coercion = x => Function.Clamp(x, min: 1, max: 15),
            });

            // A percentage clamped to 0..100 that starts at the full 100.
            AddFeature(PartingRatioProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(PartingRatio)),
                Value = 100,
                Unit = "%",
                Precision = 0,
                Coercion = x => Function.Clamp(x, min: 0, max: 100),
            });

            // The upper bound is Double.MaxValue, so only negative areas change, e.g. -3 becomes
            // 0.
            AddFeature(AreaProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(Area)),
                Value = 1.0,
                Unit = "cm²",
                Coercion = x => Function.Clamp(x, min: 0.0, max: Double.MaxValue),
            });

            AddFeature(DiameterProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(Diameter)),
                Value = 1.0,
                Unit = "cm",
                Coercion = x => Function.Clamp(x, min: 0.0, max: Double.MaxValue),
            });

            // Starts at 0.1 in both components; Function.Clamp with bounds 0 and 100 is applied to
            // the Real2 value, and the step actions move it by one.
            AddFeature(FilletRadiusProperty = new PropertyReal2()
            {
                Caption = Format.Caption(nameof(FilletRadius)),
                Value = Real2.One * 0.1,
                Precision = 1,
                Unit = "%",
                Coercion = x => Function.Clamp(x, 0.0, 100.0),
                Increment = x => x + 1,
                Decrement = x => x - 1,
            });

            // Same lower floor of zero as Area and Diameter, with a default of 10.
            AddFeature(PathLengthProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(PathLength)),
                Value = 10.0,
                Unit = "units",
                Coercion = x => Function.Clamp(x, min: 0.0, max: Double.MaxValue),
            });
        }

        #endregion Types
    }
}
