/*
 * Immutable pair of doubles used as a 2D vector or texture coordinate; X/Y and U/V are aliases of
 * X1/X2. Norms, clamping, rounding and arithmetic go through the Function helpers, while
 * comparison, hashing and formatting are done here over both components.
 */
using System;

namespace Ixbera.Base.Math
{
	#region Struct Real2

	public struct Real2 : IComparable<Real2>, IEquatable<Real2>
	{
		#region Fields, Properties

		private readonly double _x1, _x2;

		public double X1 => _x1;
		public double X2 => _x2;

		public double X => X1;
		public double Y => X2;

		public double U => X1;
		public double V => X2;

		public Real2 XY => new Real2(X1, X2);

		/// <summary>
		/// Index 0 returns X1 and index 1 returns X2; any other index throws ArgumentException.
		/// </summary>
		public double this[ulong index] => index == 0 ? X1 : (index == 1 ? X2 : throw new ArgumentException());

		public double ComponentMin => Function.ComponentMin(this);
		public double ComponentMax => Function.ComponentMax(this);
		public double ComponentSum => Function.ComponentSum(this);
		public double ComponentProduct => Function.ComponentProduct(this);

		public double MagnitudeSquared => Function.MagnitudeSquared(this);
		public double Magnitude => Function.Magnitude(this);

		public Real2 Unsigned => Function.Abs(this);

		public Real2 Reversed => Function.Negation(this);
		public Real2 Inverted => Function.Inverse(this);
		public Real2 Normalized => Function.Normalization(this);

		/// <summary>
		/// The bounds are Zero and One, so each component is limited to the range 0 to 1.
		/// </summary>
		public Real2 Clamped => Function.Clamp(this, Real2.Zero, Real2.One);
		public Real2 Rounded => Function.Round(this, 0);
		public Real2 Ceiling => Function.Ceiling(this);
		public Real2 Floor => Function.Floor(this);	

		public bool IsZero => Function.IsZero(this);
		public bool IsUnit => Function.IsUnit(this);
		public bool IsValid => Function.IsValid(this);

		public bool IsApproxZero => Function.IsApproxZero(this, 1.0E-06);
		public bool IsApproxUnit => Function.IsApproxUnit(this);

		public static Real2 Zero => new Real2(0.0, 0.0);
		public static Real2 One => new Real2(1.0, 1.0);
		public static Real2 Half => new Real2(0.5, 0.5);

		/// <summary>
		/// double.MinValue is the most negative finite double, not the smallest positive one.
		/// </summary>
		public static Real2 MinValue => Real2.All(double.MinValue);
		public static Real2 MaxValue => Real2.All(double.MaxValue);

		public static Real2 AxisX => new Real2(1.0, 0.0);
		public static Real2 AxisY => new Real2(0.0, 1.0);
		public static Real2 AxisNegativeX => new Real2(-1.0, 0.0);
		public static Real2 AxisNegativeY => new Real2(0.0, -1.0);

		public double[] ToArray() => new double[] { X1, X2 };

		#endregion

		#region Methods

		public bool Equals(Real2 other)
			=> Function.IsEqual(this, other);
		public override bool Equals(object other)
			=> other is Real2 && Equals((Real2) other);

		// a < b only if every component of a is smaller; a > b only if every component is greater.
		public int CompareTo(Real2 other)
		{
			// A return of 0 also covers mixed cases: (1, 5) against (2, 3) returns 0, so <= and >=
			// can both be true for unequal vectors.
			if (X1.CompareTo(other.X1) == -1 && X2.CompareTo(other.X2) == -1)
			{
				return -1;
			}
			else if (X1.CompareTo(other.X1) == 1 && X2.CompareTo(other.X2) == 1)
			{
				return 1;
			}

			return 0;
		}

		public int CompareTo(object other)
		{
			if (other is Real2)
			{
				return CompareTo((Real2)other);
			}
			throw new ArgumentException();
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = 1;
				hashCode = (hashCode * 397) ^ X1.GetHashCode();
				hashCode = (hashCode * 397) ^ X2.GetHashCode(); 
				return hashCode;
			}
		}

		/// <summary>
		/// Prints a value such as ( 1.5 | 2 ), with at most two decimals per component.
		/// </summary>
		public override string ToString()
			=> $"( {X1:0.##} | {X2:0.##} )";

		#endregion

		#region Static Methods

		public static double Get(Real2 v, ulong index)
			=> v[index];
		/// <summary>
		/// Unlike the indexer, an index above 1 does not throw; it returns an unchanged copy. For
		/// example, Set((3, 4), 5, 9) gives (3, 4).
		/// </summary>
		public static Real2 Set(Real2 v, ulong index, double x)
			=> new Real2(index == 0 ? x : v.X1, index == 1 ? x : v.X2);

		public static Real2 All(double x)
			=> new Real2(x, x);

		#endregion

		#region Operators

		public static Real2 operator +(Real2 v) => v;
		public static Real2 operator +(Real2 v1, Real2 v2) => Function.SumStandard(v1, v2);
		public static Real2 operator +(Real2 v, double x) => Function.SumScalar(v, x);
		public static Real2 operator +(double x, Real2 v) => Function.SumScalar(x, v);

		public static Real2 operator -(Real2 v) => Function.Negation(v);
		public static Real2 operator -(Real2 v1, Real2 v2) => Function.DifferenceStandard(v1, v2);
		public static Real2 operator -(Real2 v, double x) => Function.DifferenceScalar(v, x);
		public static Real2 operator -(double x, Real2 v) => Function.DifferenceScalar(x, v);

		/// <summary>
		/// The * and / operators between two vectors are component-wise, not dot products: (2, 3) *
		/// (4, 5) gives (8, 15).
		/// </summary>
		public static Real2 operator *(Real2 v1, Real2 v2) => Function.ProductHadamard(v1, v2);
		public static Real2 operator *(Real2 v, double x) => Function.ProductScalar(v, x);
		public static Real2 operator *(double x, Real2 v) => Function.ProductScalar(x, v);

		public static Real2 operator /(Real2 v1, Real2 v2) => Function.QuotientHadamard(v1, v2);
		public static Real2 operator /(Real2 v, double x) => Function.QuotientScalar(v, x);
		public static Real2 operator /(double x, Real2 v) => Function.QuotientScalar(x, v);

		public static bool operator <(Real2 v1, Real2 v2) => v1.CompareTo(v2) < 0;
		public static bool operator >(Real2 v1, Real2 v2) => v1.CompareTo(v2) > 0;
		public static bool operator <=(Real2 v1, Real2 v2) => v1.CompareTo(v2) <= 0;
		public static bool operator >=(Real2 v1, Real2 v2) => v1.CompareTo(v2) >= 0;

		public static bool operator ==(Real2 v1, Real2 v2) => v1.Equals(v2);
		public static bool operator !=(Real2 v1, Real2 v2) => !v1.Equals(v2);

		#endregion

		#region Cast Operators

		public static explicit operator Real2(Natural2 v)
			=> new Real2((double)v.N1, (double)v.N2);

		public static explicit operator Real2(Integer2 v)
			=> new Real2((double)v.N1, (double)v.N2);

		#endregion

		#region Constructors

		public Real2(double x1, double x2)
		{
			this._x1 = x1;
			this._x2 = x2;
		}

		public Real2(double[] components)
		{
			// A null array or any length other than 2 throws ArgumentException.
			if (components != null && components.Length == 2)
			{
				this._x1 = components[0];
				this._x2 = components[1];
			}
			else
			{
				throw new ArgumentException();
			}
		}

		#endregion
	}

	#endregion
}
