/*
 * Holds the numbers a labeled slider needs: a value kept between Minimum and Maximum, the count of
 * labeled intervals, and the subdivisions per interval. Minimum and Maximum are read-only features
 * with defaults 0 and 10. Intervals is clamped to 1..20 and Subdivision to 1..10, and both are
 * hidden.
 */
namespace Ixbera.Main.Binding
{
	using Ixbera.Base;
	using Ixbera.Base.Binding;
	using Ixbera.Base.Math;
	using Ixbera.Base.Text;
	
	public sealed class LabeledSliderModel : PresentableEntity
	{
		public double Value
		{
			get
			{
				return ValueProperty.Value;
			}
			set
			{
				ValueProperty.Value = value;
			}
		}
		
		public double Minimum
		{
			get
			{
				return MinimumProperty.Value;
			}
			set
			{
				MinimumProperty.Value = value;
			}
		}
		
		public double Maximum
		{
			get
			{
				return MaximumProperty.Value;
			}
			set
			{
				MaximumProperty.Value = value;
			}
		}
		
		public ulong Intervals
		{
			get
			{
				return IntervalsProperty.Value;
			}
			set
			{
				IntervalsProperty.Value = value;
			}
		}
		
		public ulong Subdivision
		{
			get
			{
				return SubdivisionProperty.Value;
			}
			set
			{
				SubdivisionProperty.Value = value;
			}
		}
		
		public PropertyReal ValueProperty
		{
			get;
		}
		
		public PropertyReal MinimumProperty
		{
			get;
		}
		
		public PropertyReal MaximumProperty
		{
			get;
		}
		
		public PropertyNatural IntervalsProperty
		{
			get;
		}
		
		public PropertyNatural SubdivisionProperty
		{
			get;
		}

		public LabeledSliderModel() : base(UniqueId.CreateFromPRNG())
		{
			PropertyReal pcr;
			AddFeature(pcr = new PropertyReal() { Caption = Format.Caption(nameof(Minimum)), Precision = 3, Editable = false, Value = 0.0d });
			MinimumProperty = pcr;
			AddFeature(pcr = new PropertyReal() { Caption = Format.Caption(nameof(Maximum)), Precision = 3, Editable = false, Value = 10.0d });
			MaximumProperty = pcr;
			// This must follow the Minimum and Maximum features, since both the initial value and
			// the clamp read them. With the defaults, the start value is (10 - 0) / 2 = 5, and the
			// clamp lambda reads the current bounds whenever it runs.
			AddFeature(pcr = new PropertyReal() { Caption = Format.Caption(nameof(Value)), Precision = 3, Coercion = (v) => Function.Clamp(v, Minimum, Maximum), Value = (Maximum - Minimum) / 2.0d });
			ValueProperty = pcr;
			PropertyNatural pnt;
			AddFeature(pnt = new PropertyNatural() { Caption = Format.Caption(nameof(Intervals)), Coercion = (n) => Function.Clamp(n, 1UL, 20UL), Editable = false, Visible = false, Value = 10UL });
			IntervalsProperty = pnt;
			AddFeature(pnt = new PropertyNatural() { Caption = Format.Caption(nameof(Subdivision)), Coercion = (n) => Function.Clamp(n, 1UL, 10UL), Editable = false, Visible = false, Value = 5UL });
			SubdivisionProperty = pnt;
		}
		
		private double Coerce(double v)
		{
			return Function.Clamp(v, Minimum, Maximum);
		}
	}
}
