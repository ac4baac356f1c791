/*
 * Holds a threshold value with a fixed range and an adjustable step, exposed both as editable
 * properties and through a labeled slider. The constructor creates the slider model first, then
 * registers the properties, and finally points the slider's value, minimum and maximum at those
 * properties so the slider and the fields show the same numbers. Minimum and Maximum are not
 * user-editable and start at 0 and 10.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    public sealed class IsosurfaceConfig : PresentableEntity
    {
        #region Feature

        public LabeledSliderView SliderView { get; }

        private LabeledSliderModel Slider { get; }

        public PropertyReal ValueProperty { get; }
        public PropertyReal MinimumProperty { get; }
        public PropertyReal MaximumProperty { get; }
        public PropertyReal IncrementProperty { get; }

        public double Value { get => ValueProperty.Value; set => ValueProperty.Value = value; }
        public double Minimum { get => MinimumProperty.Value; set => MinimumProperty.Value = value; }
        public double Maximum { get => MaximumProperty.Value; set => MaximumProperty.Value = value; }
        public double Increment { get => IncrementProperty.Value; set => IncrementProperty.Value = value; }

        /// <summary>
        /// Coercion for Value: with the default range, an input of 12 becomes 10 and -1 becomes 0.
        /// </summary>
        private double ClampToRange(double v) => Function.Clamp(v, Minimum, Maximum);
        /// <summary>
        /// These step functions read Increment each time they run, so changing the step changes how
        /// far Value moves; with the default 0.01, 5.0 becomes 5.01.
        /// </summary>
        private double AddIncrement(double x) => x + Increment;
        private double SubtractIncrement(double x) => x - Increment;

        #endregion

        #region Action
        /// <summary>
        /// Applies one unit string to all four properties so the value, its bounds and its step
        /// show the same unit.
        /// </summary>
        public void SetUnit(string value)
        {
            ValueProperty.Unit = value;
            MinimumProperty.Unit = value;
            MaximumProperty.Unit = value;
            IncrementProperty.Unit = value;
        }

        public void OnShowToolBar()
        {

        }

        public void OnHideToolBar()
        {

        }

        #endregion

        public IsosurfaceConfig()
        : base(UniqueId.CreateFromPRNG())
        {
            Slider = new LabeledSliderModel()
            {
                Intervals = 5,
                Subdivision = 10,
            };

            SliderView = AddFeature<LabeledSliderView>(0, x =>
            {
                x.Caption = "Threshold";
                x.Value = Slider;
            });

            MinimumProperty = AddFeature<PropertyReal>(0, x =>
            {
                x.Caption = "Minimum";
                x.Value = 0.0;
                x.Precision = 3;
                x.Editable = false;
            });

            MaximumProperty = AddFeature<PropertyReal>(0, x =>
            {
                x.Caption = "Maximum";
                x.Value = 10.0;
                x.Precision = 3;
                x.Editable = false;
            });

            ValueProperty = AddFeature<PropertyReal>(0, x =>
            {
                x.Caption = "Value";
                // Minimum and Maximum are registered above, so this reads 0 and 10 and starts
                // Value at 5.0; moving this block earlier would read properties not yet assigned.
                x.Value = (Maximum - Minimum) / 2.0;
                x.Precision = 3;
                x.Coercion = ClampToRange;
                x.Increment = AddIncrement;
                x.Decrement = SubtractIncrement;
            });

            IncrementProperty = AddFeature<PropertyReal>(0, x =>
            {
                x.Caption = "Increment";
                x.Value = 0.01;
                x.Editable = true;
                x.Precision = 3;
                // The step changes by factors of ten and is clamped to [0.001, 10]: from 0.01 one
                // increment gives 0.1, and from 10 an increment gives 100, clamped back to 10.
                x.Increment = y => y * 10;
                x.Decrement = y => y / 10;
                x.Coercion = z => Function.Clamp(z, 0.001, 10);
            });

            // Only value, minimum and maximum are bound here; no binding is made for Increment.
            Slider.ValueProperty.Source = ValueProperty;
            Slider.MinimumProperty.Source = MinimumProperty;
            Slider.MaximumProperty.Source = MaximumProperty;
        }
    }
}
