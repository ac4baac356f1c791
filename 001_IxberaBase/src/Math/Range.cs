/*
 * Generic closed interval over any IComparable type; the constructor stores both bounds as given
 * and does not check that Min is at most Max.
 */
using System;

namespace Ixbera.Base.Math
{
	// Min: Inclusive lower bound.
	// Max: Inclusive upper bound.
	public struct Range<NumericType> : IEquatable<Range<NumericType>> where NumericType : IComparable<NumericType>
	{
		#region Fields, Properties

		private readonly NumericType _min, _max;

		public NumericType Min => _min;
		public NumericType Max => _max;

		#endregion

		#region Function Definitions

		/// <summary>
		/// Both bounds are inclusive, so Contains(Max) is true. If Min is greater than Max, no
		/// value is contained.
		/// </summary>
		public bool Contains(NumericType value)
			=> ((Min.CompareTo(value) <= 0) && (Max.CompareTo(value) >= 0));

		#endregion

		#region Methods

		/// <summary>
		/// This calls the static object.Equals, which handles null bounds and boxes value types.
		/// </summary>
		public bool Equals(Range<NumericType> other)
			=> Equals(Min, other.Min) && Equals(Max, other.Max);

		public override bool Equals(object other)
			=> other is Range<NumericType> && Equals((Range<NumericType>) other);

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = 1;
				hashCode = (hashCode * 397) ^ Min.GetHashCode();
				hashCode = (hashCode * 397) ^ Max.GetHashCode();
				return hashCode;
			}
		}

		public override string ToString()
			=> $"(Min: {Min:0.##}, Max: {Max:0.##})";

		#endregion

		#region Constructors

		public Range(NumericType min, NumericType max)
		{
			this._min = min;
			this._max = max;
		}

		#endregion
	}
}
