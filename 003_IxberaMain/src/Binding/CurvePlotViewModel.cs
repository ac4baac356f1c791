/*
 * Holds the settings and view state for plotting one curve and turns the curve into normalized
 * screen geometry and axis ticks. Assigning a spline curve, or changing the sample count or the
 * data shown on either axis, re-samples the curve into value arrays with their full data ranges.
 * Scale and translation narrow those data ranges to the visible window. The geometry, tick and
 * zoom methods read that window and map values to the 0..1 interval across it. The tick step
 * search keeps its chosen factor index and power of ten in fields, so each call starts from the
 * previous result.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;
using ICurve = Ixbera.Main.Data.ICurve;
using ICurveReal = Ixbera.Main.Data.ICurveReal;
using ICurveReal2 = Ixbera.Main.Data.ICurveReal2;

namespace Ixbera.Main.Binding
{
	public class CurvePlotViewModel : Entity
	{
		private static readonly Color _CurveColor = Color.FromRGB(168, 136, 200, 255);

		public ICurve Curve
		{
			get => _Curve;
			set
			{
				// The handler is removed from the old spline before the field is replaced, so
				// edits to a curve no longer shown do not re-sample this plot.
				if (_Curve is ISplineReal spline)
					spline.Modified -= HandleCurveModified;
				_Curve = value;
				// Only a spline gets a subscription and an immediate sample; for any other curve
				// the sampled arrays and ranges keep their previous contents.
				if (_Curve is ISplineReal s)
				{
					s.Modified += HandleCurveModified;
					InitializeCurve();
				}
			}
		}

		public IPropertyColor CurveColorProperty;

		public Color CurveColor
		{
			get => CurveColorProperty.Value;
			set => CurveColorProperty.Value = value;
		}

		public IPropertyReal CurveThicknessProperty;

		public double CurveThickness
		{
			get => CurveThicknessProperty.Value;
			set => CurveThicknessProperty.Value = value;
		}

		public IPropertyString XAxisLabelProperty;

		public IPropertyString YAxisLabelProperty;

		public IPropertyLogical EnableTicksProperty;
		public bool EnableTicks
		{
			get => EnableTicksProperty.Boolean;
			set => EnableTicksProperty.Boolean = value;
		}

		public IPropertyNatural SubtickCountProperty;
		public ulong SubtickCount
		{
			get => SubtickCountProperty.Value;
			set => SubtickCountProperty.Value = value;
		}

		public IPropertyNatural LabelValuePrecisionProperty;
		public ulong LabelValuePrecision
		{
			get => LabelValuePrecisionProperty.Value;
			set => LabelValuePrecisionProperty.Value = value;
		}

		public double ScaleY { get; set; } = 1;
		public double TranslationY { get; set; } = 0;

		public double ScaleX { get; set; } = 1;
		public double TranslationX { get; set; } = 0;

		/// <summary>
		/// Tick distances are compared with the width of one step as a fraction of the visible
		/// range, because the step search measures it in the normalized units of
		/// CurveToScreenHorizontal and CurveToScreenVertical.
		/// </summary>
		public double MinTickDistanceX { get; set; }
		public double MaxTickDistanceX { get; set; }

		public double MinTickDistanceY { get; set; }
		public double MaxTickDistanceY { get; set; }

		public IPropertyReal ZoomFactorProperty;
		public double ZoomFactor
		{
			get => ZoomFactorProperty.Value;
			set => ZoomFactorProperty.Value = value;
		}

		public double SubtickLength { get; set; }
		public double TickLength { get; set; }

		public IPropertyNatural SampleCountProperty;
		public ulong SampleCount
		{
			get => SampleCountProperty.Value;
			// The value is stored before re-sampling, so if InitializeCurve throws (no curve, or
			// an axis the curve lacks), the new count still stays in the property.
			set
			{
				SampleCountProperty.Value = value;
				InitializeCurve();
			}
		}

		public IPropertyEnumeration HorizontalDataProperty;
		public AxisData HorizontalData
		{
			get => (AxisData)HorizontalDataProperty.Value;
			// Re-samples at once; InitializeCurve throws if the chosen axis exceeds the curve's
			// dimension, e.g. ValueY on a one-dimensional curve.
			set
			{
				HorizontalDataProperty.Value = (ulong)value;
				InitializeCurve();
			}
		}

		public IPropertyEnumeration VerticalDataProperty;
		public AxisData VerticalData
		{
			get => (AxisData)VerticalDataProperty.Value;
			set
			{
				VerticalDataProperty.Value = (ulong)value;
				InitializeCurve();
			}
		}

		#region SplinePlotData

		ICurve _Curve;

		/// <summary>
		/// Sampled values for each axis, filled by InitializeCurve; each holds SampleCount entries
		/// from the last sample.
		/// </summary>
		double[] _HorizontalValues;
		double[] _VerticalValues;
		/// <summary>
		/// Full data ranges of the sampled values; the visible ranges are derived from these with
		/// scale and translation.
		/// </summary>
		Range<double> _VerticalRange;
		Range<double> _HorizontalRange;

		/// <summary>
		/// Power of ten and signed index into the factor table for the current X tick step; the
		/// index stays within -2..2, and a negative index divides by the table entry instead of
		/// multiplying.
		/// </summary>
		int _PowerX;
		int _FactorXIndex;

		double[] _FactorXArray;

		int _PowerY;
		int _FactorYIndex;

		double[] _FactorYArray;

		#endregion SplinePlotData

		public Real2[] GetYTickPositions()
		{
			var range = GetVisibleRangeVertical();
			var from = range.Min;
			var to = range.Max;

			var step = GetStepSizeOfY();

			// One tick before the first visible step and one past the last are included. For range
			// 0.3..2.7 with step 1: floor(2.4)+2 = 4 ticks at 0, 1, 2, 3.
			int tickCount = (int)Function.Floor((to - from) / step) + 2;
			var ticks = new Real2[tickCount * ((int)SubtickCount + 1)];
			int j = 0;
			for (int i = 0; i < tickCount; i++)
			{
				// Ceiling(from / step) * step is the first multiple of step at or above from;
				// subtracting one step puts tick 0 just below the window.
				double pos = (i - 1) * step + Function.Ceiling(from / step) * step;
				double yScreenPos = CurveToScreenVertical(pos, range);

				// The subticks for each major tick come first in the array, followed by the tick
				// itself. With SubtickCount 3 and step 1 they sit at pos + 0.25, 0.5, 0.75.
				for (int k = 0; k < (int)SubtickCount; k++)
				{
					double subpos = pos + (k + 1) * step / (SubtickCount + 1);
					double subyScreenPos = CurveToScreenVertical(subpos, range);

					// Each entry pairs the curve value with its normalized position; positions
					// outside 0..1 fall outside the visible window.
					ticks[j++] = new Real2(subpos, subyScreenPos);
				}

				ticks[j++] = new Real2(pos, yScreenPos);
			}

			return ticks;
		}

		public Real2[] GetXTickPositions()
		{
			var range = GetVisibleRangeHorizontal();
			var from = range.Min;
			var to = range.Max;

			var step = GetStepSizeOfX();

			int tickCount = (int)Function.Floor((to - from) / step) + 2;
			var ticks = new Real2[tickCount * ((int)SubtickCount + 1)];
			int j = 0;
			for (int i = 0; i < tickCount; i++)
			{
				double pos = (i - 1) * step + Function.Ceiling(from / step) * step;
				double xScreenPos = CurveToScreenHorizontal(pos, range);

				for (int k = 0; k < (int)SubtickCount; k++)
				{
					double subpos = pos + (k + 1) * step / (SubtickCount + 1);
					double subxScreenPos = CurveToScreenHorizontal(subpos, range);

					ticks[j++] = new Real2(subpos, subxScreenPos);
				}

				ticks[j++] = new Real2(pos, xScreenPos);
			}

			return ticks;
		}

		public Real2[] GetCurveGeometry()
		{
			// Relies on the sampled arrays holding at least SampleCount entries, which
			// InitializeCurve provides.
			var geometry = new Real2[SampleCount];
			var visibleRangeHorizontal = GetVisibleRangeHorizontal();
			var visibleRangeVertical = GetVisibleRangeVertical();

			// A window with zero or negative width on either axis, as for a constant curve where
			// min equals max, would divide by zero in the mapping; the array is returned with
			// default entries instead.
			if (visibleRangeHorizontal.Max - visibleRangeHorizontal.Min > 0 && visibleRangeVertical.Max - visibleRangeVertical.Min > 0)
			{
				for (ulong i = 0; i < SampleCount; i++)
				{
					geometry[i] = new Real2(CurveToScreenHorizontal(_HorizontalValues[i], visibleRangeHorizontal), CurveToScreenVertical(_VerticalValues[i], visibleRangeVertical));
				}
			}
			return geometry;
		}

		public void ZoomInX(Real2 mousePosition)
		{
			var visibleRangeHorizontal = GetVisibleRangeHorizontal();
			// ZoomFactor is coerced to 0.1..0.9, so dividing by it always enlarges ScaleX; with
			// 0.5, ScaleX goes from 1 to 2 and the visible width halves.
			double zoomingX = ScaleX / ZoomFactor;
			double curveX = ScreenToCurveHorizontal(mousePosition.X, visibleRangeHorizontal);
			// The window the new scale would give with no translation, starting at the data
			// minimum.
			var normalizedZoomRange = new Range<double>(_HorizontalRange.Min, _HorizontalRange.Min + (_HorizontalRange.Max - _HorizontalRange.Min) / zoomingX);
			double screenX = CurveToScreenHorizontal(curveX, normalizedZoomRange);
			ScaleX /= ZoomFactor;
			// The translation puts the offset between the cursor and the point's position in that
			// untranslated window back in, so the curve value under the cursor keeps its screen
			// position after the zoom.
			TranslationX = (mousePosition.X - screenX);
		}

		public void ZoomInY(Real2 mousePosition)
		{
			var visibleRangeVertical = GetVisibleRangeVertical();
			double zoomingY = ScaleY / ZoomFactor;
			double curveY = ScreenToCurveVertical(mousePosition.Y, visibleRangeVertical);
			// The vertical windows are anchored at the data maximum rather than the minimum,
			// matching GetVisibleRangeVertical.
			var normalizedZoomRange = new Range<double>(_VerticalRange.Max - (_VerticalRange.Max - _VerticalRange.Min) / zoomingY, _VerticalRange.Max);
			double screenX = CurveToScreenVertical(curveY, normalizedZoomRange);
			ScaleY /= ZoomFactor;
			// The sign is the reverse of the horizontal case, because GetVisibleRangeVertical
			// negates the scroll amount; the value under the cursor still stays in place.
			TranslationY = (screenX - mousePosition.Y);
		}

		public void ZoomOutX(Real2 mousePosition)
		{
			var visibleRangeHorizontal = GetVisibleRangeHorizontal();
			// Multiplying by a factor below 1 shrinks ScaleX, widening the visible range.
			double zoomingX = ScaleX * ZoomFactor;
			double curveX = ScreenToCurveHorizontal(mousePosition.X, visibleRangeHorizontal);
			var normalizedZoomRange = new Range<double>(_HorizontalRange.Min, _HorizontalRange.Min + (_HorizontalRange.Max - _HorizontalRange.Min) / zoomingX);
			double screenX = CurveToScreenHorizontal(curveX, normalizedZoomRange);
			ScaleX *= ZoomFactor;
			TranslationX = (mousePosition.X - screenX);
		}

		public void ZoomOutY(Real2 mousePosition)
		{
			var visibleRangeVertical = GetVisibleRangeVertical();
			double zoomingY = ScaleY * ZoomFactor;
			double curveY = ScreenToCurveVertical(mousePosition.Y, visibleRangeVertical);
			var normalizedZoomRange = new Range<double>(_VerticalRange.Max - (_VerticalRange.Max - _VerticalRange.Min) / zoomingY, _VerticalRange.Max);
			double screenX = CurveToScreenVertical(curveY, normalizedZoomRange);
			ScaleY *= ZoomFactor;
			TranslationY = (screenX - mousePosition.Y);
		}

		public Range<double> GetVisibleRangeHorizontal()
		{
			var min = _HorizontalRange.Min;
			var max = _HorizontalRange.Max;

			// Example: data range 0..10, ScaleX 2, TranslationX 0.1 gives width 5, a scroll amount
			// of 1 / 2 = 0.5, and a visible range of -0.5..4.5.
			double width = (max - min) / ScaleX;
			double xScrollAmount = (ScreenToCurveHorizontal(TranslationX, _HorizontalRange) - min) / ScaleX;
			min -= xScrollAmount;
			max = min + width;
			var newRange = new Range<double>(min, max);
			return newRange;
		}

		public Range<double> GetVisibleRangeVertical()
		{
			var min = _VerticalRange.Min;
			var max = _VerticalRange.Max;
			double height = (max - min) / ScaleY;
			// With data range 0..10, ScaleY 2, TranslationY 0.1: height 5, scroll amount -0.5, so
			// max becomes 10.5 and the visible range is 5.5..10.5.
			double yScrollAmount = -(ScreenToCurveVertical(TranslationY, _VerticalRange) - min) / ScaleY;
			max -= yScrollAmount;
			min = max - height;
			var newRange = new Range<double>(min, max);
			return newRange;
		}

		public double CurveToScreenHorizontal(double curveX, Range<double> range)
		{
			// Maps a value linearly to its fraction of the range: for range 2..6, 3 maps to 0.25.
			// ScreenToCurveHorizontal is the inverse.
			return (curveX - range.Min) / (range.Max - range.Min);
		}

		public double ScreenToCurveHorizontal(double screenX, Range<double> range)
		{
			double min = range.Min;
			double max = range.Max;
			return screenX * (max - min) + min;
		}

		public double CurveToScreenVertical(double curveY, Range<double> range)
		{
			return (curveY - range.Min) / (range.Max - range.Min);
		}

		public double ScreenToCurveVertical(double screenY, Range<double> range)
		{
			double min = range.Min;
			double max = range.Max;
			return screenY * (max - min) + min;
		}

		void HandleCurveModified(object sender, SplineModifiedArgs e)
		{
			InitializeCurve();
		}

		/// <summary>
		/// Starts from the extreme doubles so any first value replaces both bounds; SampleCurve
		/// never passes an empty array.
		/// </summary>
		Range<double> FindRange(double[] values)
		{
			double min = double.MaxValue;
			double max = double.MinValue;
			foreach (var val in values)
			{
				min = Function.Min(val, min);
				max = Function.Max(val, max);
			}
			return new Range<double>(min, max);
		}

		double[] EvaluateCurve(ICurve curve, double[] parameters, ulong axis)
		{
			double[] target = new double[parameters.Length];
			// The pattern checks decide the curve's dimension, and the axis index must be lower
			// than it: 0 for a scalar curve, up to 3 for a four-component one.
			if (curve is ICurveReal c)
			{
				if (axis > 0)
				{
					throw new ArgumentException("Invalid axis data.");
				}
				for (int i = 0; i < parameters.Length; i++)
				{
					target[i] = c.Evaluate(parameters[i]);
				}
			}
			else if (curve is ICurveReal2 c2)
			{
				if (axis > 1)
				{
					throw new ArgumentException("Invalid axis data.");
				}
				for (int i = 0; i < parameters.Length; i++)
				{
					target[i] = c2.Evaluate(parameters[i])[axis];
				}
			}
			else if (curve is ICurveReal3 c3)
			{
				if (axis > 2)
				{
					throw new ArgumentException("Invalid axis data.");
				}
				for (int i = 0; i < parameters.Length; i++)
				{
					target[i] = c3.Evaluate(parameters[i])[axis];
				}
			}
			else if (curve is ICurveReal4 c4)
			{
				if (axis > 3)
				{
					throw new ArgumentException("Invalid axis data.");
				}
				for (int i = 0; i < parameters.Length; i++)
				{
					target[i] = c4.Evaluate(parameters[i])[axis];
				}
			}
			else
			{
				throw new ArgumentException("Unknown curve type.");
			}

			return target;
		}

		void SampleCurve(ICurve curve, ulong samples, AxisData data, out double[] values, out Range<double> range)
		{
			if (curve == null)
			{
				throw new ArgumentNullException(nameof(curve));
			}
			if (samples < 1)
			{
				throw new ArgumentException($"Sample count must be greater than zero.", nameof(samples));
			}

			// Evenly spaced parameters including both ends. For ParameterMin 0, ParameterMax 1 and
			// 5 samples the step is 0.25, giving 0, 0.25, 0.5, 0.75, 1.
			double[] parameters = new double[samples];
			double step = (curve.ParameterMax - curve.ParameterMin) / (samples - 1);
			for (int i = 0; i < parameters.Length; i++)
			{
				parameters[i] = curve.ParameterMin + i * step;
			}
			switch (data)
			{
				case AxisData.ParameterT:
					// The parameter array itself becomes the values, and the range is the
					// parameter interval instead of a scan of the values.
					values = parameters;
					range = new Range<double>(curve.ParameterMin, curve.ParameterMax);
					return;
				case AxisData.ValueX:
					values = EvaluateCurve(curve, parameters, 0);
					range = FindRange(values);
					return;
				case AxisData.ValueY:
					values = EvaluateCurve(curve, parameters, 1);
					range = FindRange(values);
					return;
				case AxisData.ValueZ:
					values = EvaluateCurve(curve, parameters, 2);
					range = FindRange(values);
					return;
				case AxisData.ValueW:
					values = EvaluateCurve(curve, parameters, 3);
					range = FindRange(values);
					return;
				default:
					throw new ArgumentException("Invalid axis data.");
			}
		}

		/// <summary>
		/// Throws ArgumentNullException when no curve is set, so the setters that call this need a
		/// curve first.
		/// </summary>
		void InitializeCurve()
		{
			SampleCurve(Curve, SampleCount, HorizontalData, out _HorizontalValues, out _HorizontalRange);
			SampleCurve(Curve, SampleCount, VerticalData, out _VerticalValues, out _VerticalRange);
		}

		double InitializeStepSizeOfY()
		{
			var curveRangeHorizontal = GetVisibleRangeVertical();
			double factor = _FactorYArray[Function.Abs(_FactorYIndex)];
			// The step in curve units: 10 to the power times the table entry, or divided by it
			// when the index is negative.
			double newStepY = (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
			double step = CurveToScreenVertical(curveRangeHorizontal.Min + newStepY, curveRangeHorizontal);

			int counter = 0;
			// Each pass moves one table entry coarser, and after two entries wraps the index to 0
			// and raises the power by one; the counter caps each loop at 1000 passes.
			while (step < MinTickDistanceY && (++counter) <= 1000)
			{
				_FactorYIndex++;
				if (_FactorYIndex == 3) { _FactorYIndex = 0; _PowerY++; }
				factor = _FactorYArray[Function.Abs(_FactorYIndex)];
				newStepY = (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenVertical(curveRangeHorizontal.Min + newStepY, curveRangeHorizontal);
			}
			counter = 0;
			// Runs after the growing loop, so a step that ended up wider than MaxTickDistanceY is
			// shrunk again, lowering the power when the index reaches -3.
			while (step > MaxTickDistanceY && (++counter) <= 1000)
			{
				_FactorYIndex--;
				if (_FactorYIndex == -3) { _FactorYIndex = 0; _PowerY--; }
				factor = _FactorYArray[Function.Abs(_FactorYIndex)];
				newStepY = (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenVertical(curveRangeHorizontal.Min + newStepY, curveRangeHorizontal);
			}

			return (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
		}

		double InitializeStepSizeOfX()
		{
			var curveRangeHorizontal = GetVisibleRangeHorizontal();
			double factor = _FactorXArray[Function.Abs(_FactorXIndex)];
			double newStepX = (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
			double step = CurveToScreenHorizontal(curveRangeHorizontal.Min + newStepX, curveRangeHorizontal);

			int counter = 0;
			while (step < MinTickDistanceX && (++counter) <= 1000)
			{
				_FactorXIndex++;
				if (_FactorXIndex == 3) { _FactorXIndex = 0; _PowerX++; }
				// The table entry read before the loop is kept while searching; it is read again
				// for the final index only after both loops.
				newStepX = (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenHorizontal(curveRangeHorizontal.Min + newStepX, curveRangeHorizontal);
			}
			counter = 0;
			while (step > MaxTickDistanceX && (++counter) <= 1000)
			{
				_FactorXIndex--;
				if (_FactorXIndex == -3) { _FactorXIndex = 0; _PowerX--; }
				newStepX = (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenHorizontal(curveRangeHorizontal.Min + newStepX, curveRangeHorizontal);
			}
			factor = _FactorXArray[Function.Abs(_FactorXIndex)];

			return (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
		}

		/// <summary>
		/// Unlike the drawing methods, this changes state: the chosen index and power stay in
		/// fields, so later calls start from the last step and usually finish without looping.
		/// </summary>
		public double GetStepSizeOfX()
		{
			var curveRangeHorizontal = GetVisibleRangeHorizontal();
			double factor = _FactorXArray[Function.Abs(_FactorXIndex)];
			double newStepX = (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
			double step = CurveToScreenHorizontal(curveRangeHorizontal.Min + newStepX, curveRangeHorizontal);

			int counter = 0;
			while (step < MinTickDistanceX && (++counter) <= 1000)
			{
				_FactorXIndex++;
				if (_FactorXIndex == 3) { _FactorXIndex = 0; _PowerX++; }
				factor = _FactorXArray[Function.Abs(_FactorXIndex)];
				newStepX = (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenHorizontal(curveRangeHorizontal.Min + newStepX, curveRangeHorizontal);
			}
			counter = 0;
			while (step > MaxTickDistanceX && (++counter) <= 1000)
			{
				_FactorXIndex--;
				if (_FactorXIndex == -3) { _FactorXIndex = 0; _PowerX--; }
				factor = _FactorXArray[Function.Abs(_FactorXIndex)];
				newStepX = (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenHorizontal(curveRangeHorizontal.Min + newStepX, curveRangeHorizontal);
			}

			return (Function.Pow(10, _PowerX) * (_FactorXIndex < 0 ? 1.0 / factor : factor));
		}

		public double GetStepSizeOfY()
		{
			var curveRangeVertical = GetVisibleRangeVertical();
			double factor = _FactorYArray[Function.Abs(_FactorYIndex)];
			double newStepY = (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
			double step = CurveToScreenVertical(curveRangeVertical.Min + newStepY, curveRangeVertical);

			int counter = 0;
			while (step < MinTickDistanceY && (++counter) <= 1000)
			{
				_FactorYIndex++;
				if (_FactorYIndex == 3) { _FactorYIndex = 0; _PowerY++; }
				factor = _FactorYArray[Function.Abs(_FactorYIndex)];
				newStepY = (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenVertical(curveRangeVertical.Min + newStepY, curveRangeVertical);
			}
			counter = 0;
			while (step > MaxTickDistanceY && (++counter) <= 1000)
			{
				_FactorYIndex--;
				if (_FactorYIndex == -3) { _FactorYIndex = 0; _PowerY--; }
				factor = _FactorYArray[Function.Abs(_FactorYIndex)];
				newStepY = (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
				step = CurveToScreenVertical(curveRangeVertical.Min + newStepY, curveRangeVertical);
			}

			return (Function.Pow(10, _PowerY) * (_FactorYIndex < 0 ? 1.0 / factor : factor));
		}

		/// <summary>
		/// Defaults for the properties created in the constructor; _ZoomDelta is the starting zoom
		/// factor, which the coercion keeps within the min and max bounds.
		/// </summary>
		private const ulong _SubtickCount = 3;
		private const double _ZoomDelta = 0.5;
		private const double _MinZoomFactor = 0.1;
		private const double _MaxZoomFactor = 0.9;
		private const ulong _LabelValuePrecision = 2;
		private const double _CurveThickness = 1.0;
		/// <summary>
		/// Every bound property is created and registered here before the wrapper properties can be
		/// used. No curve is sampled, so the value arrays stay null until a spline is assigned to
		/// Curve.
		/// </summary>
		public CurvePlotViewModel() : base(UniqueId.CreateFromPRNG())
		{
			AddFeature(CurveColorProperty = new PropertyColor()
			{
				Caption = Format.Caption(nameof(CurveColor)),
				Editable = false,
				Value = _CurveColor,
			});

			AddFeature(CurveThicknessProperty = new PropertyReal()
			{
				Caption = Format.Caption(nameof(CurveThickness)),
				Editable = false,
				Value = _CurveThickness,
			});

			AddFeature(EnableTicksProperty = new PropertyLogical()
			{
				Caption = Format.Caption(nameof(EnableTicks)),
				Editable = true,
				Boolean = true,
			});

			AddFeature(SubtickCountProperty = new PropertyNatural()
			{
				Caption = Format.Caption(nameof(SubtickCount)),
				Editable = true,
				Value = _SubtickCount,
			});

			AddFeature(LabelValuePrecisionProperty = new PropertyNatural()
			{
				Caption = Format.Caption(nameof(LabelValuePrecision)),
				Editable = true,
				Value = _LabelValuePrecision,
			}); 

			// The coercion clamps any assigned factor to 0.1..0.9, so zooming in always magnifies
			// and zooming out always shrinks the view.
			AddFeature(ZoomFactorProperty = new PropertyReal()
			{
				Caption = Format.Caption(nameof(ZoomFactor)),
				Editable = true,
				Coercion = (n) => Function.Clamp(n, _MinZoomFactor, _MaxZoomFactor),
				Value = _ZoomDelta,
			});

			AddFeature(SampleCountProperty = new PropertyNatural()
			{
				Caption = Format.Caption(nameof(SampleCount)),
				Editable = true,
				Value = 1000,
			});

			// The defaults plot the parameter horizontally against the first value component,
			// which every supported curve type has.
			AddFeature(
				HorizontalDataProperty = new PropertyEnumeration()
				{
					Caption = Format.Caption(nameof(HorizontalData)),
					Editable = true,
					Type = typeof(AxisData),
					Value = (ulong)AxisData.ParameterT,
				}
			);

			AddFeature(
				VerticalDataProperty = new PropertyEnumeration()
				{
					Caption = Format.Caption(nameof(VerticalData)),
					Editable = true,
					Type = typeof(AxisData),
					Value = (ulong)AxisData.ValueX,
				}
			);
		}
	}
}
