/*
 * Immutable 2x2 matrix of doubles stored row-major as X11, X12, X21, X22, where the first digit is
 * the row. The constructors, indexers, ToArray and serialization all follow that order, and
 * FromColumns/FromRows rearrange vectors into it. Trace, determinant, inverse and arithmetic go
 * through the Function helpers. The * and / operators between two matrices work component-wise
 * rather than as matrix products.
 */
using System;
using System.IO;

namespace Ixbera.Base.Math
{
	#region Struct Real2x2

	public struct Real2x2 : IEquatable<Real2x2>, IComparable<Real2x2>
	{
		private readonly double _x11, _x12, _x21, _x22;

		#region Properties

		public double X11 => _x11;
		public double X12 => _x12;
		public double X21 => _x21;
		public double X22 => _x22;
		
		/// <summary>
		/// Row and column are zero-based and map to the row-major flat index: [1, 0] gives 1·2 + 0
		/// = 2, which is X21.
		/// </summary>
		public double this[ulong row, ulong column] => this[row*2 + column];
		public double this[ulong index] => index == 0 ? X11 : (index == 1 ? X12 : (index == 2 ? X21 : (index == 3 ? X22 : throw new ArgumentException())));

		public double Trace => Function.Trace(this);
		public double Determinant => Function.Determinant(this);

		public double ComponentMin => Function.ComponentMin(this);
		public double ComponentMax => Function.ComponentMax(this);
		public double ComponentSum => Function.ComponentSum(this);
		public double ComponentProduct => Function.ComponentProduct(this);

		public Real2x2 Negated => Function.Negation(this);
		public Real2x2 Transposed => Function.Transpose(this);
		public Real2x2 Inverted => Function.Inverse(this);

		public bool IsZero => Function.IsZero(this);
		public bool IsIdentity => Function.IsIdentity(this);

		public bool IsSymmetric => Function.IsSymmetric(this);
		public bool IsAntiSymmetric => Function.IsAntiSymmetric(this);
		public bool IsOrthogonal => Function.IsOrthogonal(this);

		public bool IsValid => Function.IsValid(this);

		public static Real2x2 Zero => new Real2x2(0.0, 0.0, 0.0, 0.0);
		public static Real2x2 Identity => new Real2x2(1.0, 0.0, 0.0, 1.0);

		/// <summary>
		/// GetColumn(0) is (X11, X21) and GetRow(0) is (X11, X12); any index above 1 throws
		/// ArgumentException.
		/// </summary>
		public Real2 GetColumn(ulong index) => index == 0 ? new Real2(X11, X21) : (index == 1 ? new Real2(X12, X22) : throw new ArgumentException());
		public Real2 GetRow(ulong index) => index == 0 ? new Real2(X11, X12) : (index == 1 ? new Real2(X21, X22) : throw new ArgumentException());

		public double[] ToArray() => new double[] { X11, X12, X21, X22 };

		#endregion

		#region Methods

		public bool Equals(Real2x2 other)
			=> Function.IsEqual(this, other);
		public override bool Equals(object other)
			=> other is Real2x2 && Equals((Real2x2)other);

		// a < b only if every component of a is smaller; a > b only if every component is greater.
		public int CompareTo(Real2x2 other)
		{
			// A return of 0 also covers mixed cases, so <= and >= can both be true for unequal
			// matrices.
			if (X11.CompareTo(other.X11) == -1 && X12.CompareTo(other.X12) == -1 && X21.CompareTo(other.X21) == -1 && X22.CompareTo(other.X22) == -1)
			{
				return -1;
			}
			else if (X11.CompareTo(other.X11) == 1 && X12.CompareTo(other.X12) == 1 && X21.CompareTo(other.X21) == 1 && X22.CompareTo(other.X22) == 1)
			{
				return 1;
			}

			return 0;
		}

		public int CompareTo(object other)
		{
			if (other is Real2x2)
			{
				return CompareTo((Real2x2)other);
			}
			throw new ArgumentException();
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = 1;
				hashCode = (hashCode * 397) ^ X11.GetHashCode();
				hashCode = (hashCode * 397) ^ X12.GetHashCode();
				hashCode = (hashCode * 397) ^ X21.GetHashCode();
				hashCode = (hashCode * 397) ^ X22.GetHashCode();
				return hashCode;
			}
		}

		public override string ToString()
		{
			// The column width is the longer of ComponentMin and ComponentMax formatted with two
			// decimals, and each entry is right-aligned to it. Example: entries −12.5, 1, 1, 1
			// give "-12.50" with length 6 and "1.00" with length 4, so the width is 6.
			int lhsCharCount = string.Format("{0:0.00}", ComponentMin).Length;
			int rhsCharCount = string.Format("{0:0.00}", ComponentMax).Length;
			int charCount = (rhsCharCount > lhsCharCount) ? rhsCharCount : lhsCharCount;
			string componentLine = new string('─', charCount);
			string format = "," + charCount + ":0.00";

			// The result spans three lines drawn with box characters: the top border, two rows of
			// entries, and the bottom border.
			return string.Format("┌─" + componentLine + "─" + componentLine + "─┐\n│ {0" + format + "} {1" + format + "} │\n│ {2" + format + "} {3" + format + "} │\n└─" + componentLine + "─" + componentLine + "─┘",
				X11, X12, X21, X22);
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// FromColumns((1, 2), (3, 4)) gives rows (1, 3) and (2, 4), while FromRows uses the
		/// vectors as rows unchanged.
		/// </summary>
		public static Real2x2 FromColumns(Real2 c1, Real2 c2)
			=> new Real2x2(c1.X1, c2.X1, c1.X2, c2.X2);
		public static Real2x2 FromRows(Real2 r1, Real2 r2)
			=> new Real2x2(r1.X1, r1.X2, r2.X1, r2.X2);

		public static Real2x2 FromDiagonal(Real2 d)
			=> new Real2x2(d.X1, 0, 0, d.X2);
		
		/// <summary>
		/// Computes I − 2·v·vᵀ, which is a reflection only when v has unit length. Example: v = (1,
		/// 0) gives rows (−1, 0) and (0, 1), which flips the X component.
		/// </summary>
		public static Real2x2 HouseholderReflection(Real2 v)
			=> Identity - Function.ProductDyadic(v, v) * 2;

		#endregion

		#region Operators

		public static Real2x2 operator +(Real2x2 m) => m;
		public static Real2x2 operator +(Real2x2 m1, Real2x2 m2) => Function.SumStandard(m1, m2);
		public static Real2x2 operator +(Real2x2 m, double x) => Function.SumScalar(m, x);
		public static Real2x2 operator +(double x, Real2x2 m) => Function.SumScalar(x, m);

		public static Real2x2 operator -(Real2x2 m) => Function.Negation(m);
		public static Real2x2 operator -(Real2x2 m1, Real2x2 m2) => Function.DifferenceStandard(m1, m2);
		public static Real2x2 operator -(Real2x2 m, double x) => Function.DifferenceScalar(m, x);
		public static Real2x2 operator -(double x, Real2x2 m) => Function.DifferenceScalar(x, m);

		/// <summary>
		/// Because the product is component-wise, Identity * m keeps only the diagonal of m rather
		/// than returning m.
		/// </summary>
		public static Real2x2 operator *(Real2x2 m1, Real2x2 m2) => Function.ProductHadamard(m1, m2);
		public static Real2x2 operator *(Real2x2 m, double x) => Function.ProductScalar(m, x);
		public static Real2x2 operator *(double x, Real2x2 m) => Function.ProductScalar(x, m);

		public static Real2x2 operator /(Real2x2 m1, Real2x2 m2) => Function.QuotientHadamard(m1, m2);
		public static Real2x2 operator /(Real2x2 m, double x) => Function.QuotientScalar(m, x);
		public static Real2x2 operator /(double x, Real2x2 m) => Function.QuotientScalar(x, m);

		public static bool operator <(Real2x2 m1, Real2x2 m2) => m1.CompareTo(m2) < 0;
		public static bool operator >(Real2x2 m1, Real2x2 m2) => m1.CompareTo(m2) > 0;
		public static bool operator <=(Real2x2 m1, Real2x2 m2) => m1.CompareTo(m2) <= 0;
		public static bool operator >=(Real2x2 m1, Real2x2 m2) => m1.CompareTo(m2) >= 0;

		public static bool operator ==(Real2x2 m1, Real2x2 m2) => m1.Equals(m2);
		public static bool operator !=(Real2x2 m1, Real2x2 m2) => !m1.Equals(m2);

		#endregion

		#region Serialization

		/// <summary>
		/// Writes 32 bytes in row-major order, which Deserialize reads back in the same order.
		/// </summary>
		public static void Serialize(Real2x2 instance, BinaryWriter writer)
		{
			writer.Write(instance.X11);
			writer.Write(instance.X12);
			writer.Write(instance.X21);
			writer.Write(instance.X22);
		}

		public static Real2x2 Deserialize(BinaryReader reader)
		{
			double x11 = reader.ReadDouble();
			double x12 = reader.ReadDouble();
			double x21 = reader.ReadDouble();
			double x22 = reader.ReadDouble();

			return new Real2x2(x11, x12, x21, x22);
		}
		#endregion

		#region Constructors

		public Real2x2(double x11, double x12, double x21, double x22)
		{
			this._x11 = x11;
			this._x12 = x12;
			this._x21 = x21;
			this._x22 = x22;
		}

		public Real2x2(double[] array)
		{
			// A null array throws NullReferenceException at Length; any length other than 4 throws
			// ArgumentException.
			if (array.Length == 4)
			{
				this._x11 = array[0]; this._x12 = array[1];
				this._x21 = array[2]; this._x22 = array[3];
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
