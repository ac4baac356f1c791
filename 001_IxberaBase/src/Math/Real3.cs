/*
 * Immutable three-component double vector. Its arithmetic, derived properties and equality all
 * hand off to the static Function routines, while construction, component access, axis lookup and
 * ordering are computed inline. Every operation returns a new Real3 instead of changing an
 * existing one. Ordering is a partial rule that holds only when all components agree, and the four
 * relational operators build on it. Hashing folds the three component hashes together.
 */
using System;

namespace Ixbera.Base.Math 
{
    public struct Real3 : IComparable<Real3>, IEquatable<Real3> 
    {
        #region Fields

        /// <summary>
        /// Readonly storage. X/Y/Z and R/G/B are aliases that read these same three fields.
        /// </summary>
        private readonly double _x1, _x2, _x3;

        #endregion

        #region Properties

        public double X1 => _x1;
        public double X2 => _x2;
        public double X3 => _x3;
        public double X => _x1;
        public double Y => _x2;
        public double Z => _x3;
        public double R => _x1;
        public double G => _x2;
        public double B => _x3;
        public Real2 XY => new Real2(X1, X2);
        public Real3 XYZ => new Real3(X1, X2, X3);

        /// <summary>
        /// Because the index is unsigned, only the upper bound needs a check: 0 → X1, 1 → X2, 2 →
        /// X3, and anything above 2 throws ArgumentException.
        /// </summary>
        public double this [ulong index] => 
            index <= 2 ? index == 0 ? X1 : index == 1 ? X2 : X3 : throw new ArgumentException();

        public double ComponentMin => Function.ComponentMin(this);
        public double ComponentMax => Function.ComponentMax(this);
        public double ComponentSum => Function.ComponentSum(this);
        public double ComponentProduct => Function.ComponentProduct(this);
        public double MagnitudeSquared => Function.MagnitudeSquared(this);
        public double Magnitude => Function.Magnitude(this);
        public Real3 Unsigned => Function.Abs(this);
        public Real3 Reversed => Function.Negation(this);
        public Real3 Inverted => Function.Inverse(this);
        public Real3 Normalized => Function.Normalization(this);
        /// <summary>
        /// Passes Zero and One as the bounds for Function.Clamp.
        /// </summary>
        public Real3 Clamped => Function.Clamp(this, Zero, One);
        public Real3 Rounded => Function.Round(this);
        public Real3 Ceiling => Function.Ceiling(this);
        public Real3 Floor => Function.Floor(this);
        public bool IsZero => Function.IsZero(this);
        public bool IsUnit => Function.IsUnit(this);
        public bool IsValid => Function.IsValid(this);
        /// <summary>
        /// Uses a fixed tolerance of 1e-06, while IsApproxUnit passes no tolerance.
        /// </summary>
        public bool IsApproxZero => Function.IsApproxZero(this, 1e-06);
        public bool IsApproxUnit => Function.IsApproxUnit(this);

        #endregion

        #region Static Properties

        public static Real3 Zero => new Real3(
                0, 0, 0);

        public static Real3 One => new Real3(
                1, 1, 1);
        
        public static Real3 Half => new Real3(
                0.5, 0.5, 0.5);

        /// <summary>
        /// Each component is double.MinValue, the most negative finite double, not the smallest
        /// positive one.
        /// </summary>
        public static Real3 MinValue => All(double.MinValue);
        public static Real3 MaxValue => All(double.MaxValue);
        public static Real3 PositiveX1 => new Real3(+1, 0, 0);
        public static Real3 PositiveX2 => new Real3(0, +1, 0);
        public static Real3 PositiveX3 => new Real3(0, 0, +1);
        public static Real3 NegativeX1 => new Real3(-1, 0, 0);
        public static Real3 NegativeX2 => new Real3(0, -1, 0);
        public static Real3 NegativeX3 => new Real3(0, 0, -1);

        #endregion

        #region Public Methods

        public double[] ToArray() =>
            new[] { X1, X2, X3 };

        #endregion

        #region IEquatable<Real3> Methods

        public bool Equals(Real3 other) =>
            Function.IsEqual(this, other);

        public override bool Equals(object other) =>
            other is Real3 value && Equals(value);

        #endregion

        #region IComparable<Real3> Methods

        /// <summary>
        /// Returns -1 only when every component is strictly smaller and +1 only when every
        /// component is strictly larger. Any mix gives 0. For example, (1,5,0) against (2,3,0) has
        /// X1 smaller and X2 larger, so the result is 0. A result of 0 therefore does not mean
        /// equal, and both &lt;= and &gt;= report true for such a pair.
        /// </summary>
        public int CompareTo(Real3 other) =>
            X1.CompareTo(other.X1) == -1 && X2.CompareTo(other.X2) == -1 && X3.CompareTo(other.X3) == -1 ? -1 :
            X1.CompareTo(other.X1) == +1 && X2.CompareTo(other.X2) == +1 && X3.CompareTo(other.X3) == +1 ? +1 : 0;

        /// <summary>
        /// Any argument that is not a Real3, null included, fails the pattern and throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object other) =>
            other is Real3 value ? CompareTo(value) : throw new ArgumentException();

        #endregion
        
        #region Object Overrides

        /// <summary>
        /// Starts from 397, then for each component in order multiplies by 397 and XORs in that
        /// component's hash. Swapping components therefore usually changes the hash.
        /// </summary>
        public override int GetHashCode() =>
            unchecked(((1 * 397) ^ X1.GetHashCode()) * 397 ^ X2.GetHashCode()) * 397 ^ X3.GetHashCode();

        /// <summary>
        /// "0.##" keeps at most two decimals and drops trailing zeros, so (1, 2.5, -2.75) prints "(
        /// 1 | 2.5 | -2.75 )".
        /// </summary>
        public override string ToString() =>
            string.Format("( {0:0.##} | {1:0.##} | {2:0.##} )", X1, X2, X3);

        #endregion

        #region Each Methods

        public static double Get(Real3 v, ulong index) =>
            v[index];

        /// <summary>
        /// Replaces a single component. An index above 2 matches none of the three tests and
        /// returns v unchanged, whereas the indexer throws.
        /// </summary>
        public static Real3 Set(Real3 v, ulong index, double x) =>
            new Real3(
                    index == 0 ? x : v.X1, 
                    index == 1 ? x : v.X2, 
                    index == 2 ? x : v.X3);

        public static Real3 All(double x) =>
            new Real3(
                    x, x, x);

        #endregion

        #region Axes and Directions

        /// <summary>
        /// Each member's value equals its indexer position, so (ulong)axis can index a Real3
        /// directly.
        /// </summary>
        public enum Axis : ulong 
        {
            X1       = 0,
            X2       = 1,
            X3       = 2,
        }

        /// <summary>
        /// Members alternate negative then positive for each axis. The value divided by 2 is the
        /// axis position, and the remainder is the sign (0 negative, 1 positive); for example
        /// PositiveX2 = 3 gives axis 1, positive.
        /// </summary>
        public enum Direction : ulong 
        {
            NegativeX1       = 0,
            PositiveX1       = 1,
            NegativeX2       = 2,
            PositiveX2       = 3,
            NegativeX3       = 4,
            PositiveX3       = 5,
        }

        /// <summary>
        /// A value above X3 cast into Axis returns Zero instead of throwing.
        /// </summary>
        public static Real3 FromAxis(Axis axis) =>
            axis > Axis.X3 ? Zero : axis == Axis.X1 ? PositiveX1 : axis == Axis.X2 ? PositiveX2 : PositiveX3;

        /// <summary>
        /// Values above PositiveX3 map to Zero. Otherwise the chain maps each member to the unit
        /// vector along that axis with that sign.
        /// </summary>
        public static Real3 FromDirection(Direction direction) =>
            direction > Direction.PositiveX3 ? Zero : direction == Direction.NegativeX1 ? NegativeX1 : direction == Direction.PositiveX1 ? PositiveX1 : direction == Direction.NegativeX2 ? NegativeX2 : direction == Direction.PositiveX2 ? PositiveX2 : direction == Direction.NegativeX3 ? NegativeX3 : PositiveX3;

        #endregion

        #region Operators

        public static Real3 operator + (Real3 v) =>
            v;

        /// <summary>
        /// The operators only forward to Function. Note that * and / between two Real3 values go to
        /// the Hadamard routines.
        /// </summary>
        public static Real3 operator + (Real3 v1, Real3 v2) =>
            Function.SumStandard(v1, v2);

        public static Real3 operator + (Real3 v, double x) =>
            Function.SumScalar(v, x);

        public static Real3 operator + (double x, Real3 v) =>
            Function.SumScalar(x, v);

        public static Real3 operator - (Real3 v) =>
            Function.Negation(v);

        public static Real3 operator - (Real3 v1, Real3 v2) =>
            Function.DifferenceStandard(v1, v2);

        public static Real3 operator - (Real3 v, double x) =>
            Function.DifferenceScalar(v, x);

        public static Real3 operator - (double x, Real3 v) =>
            Function.DifferenceScalar(x, v);

        public static Real3 operator * (Real3 v1, Real3 v2) =>
            Function.ProductHadamard(v1, v2);

        public static Real3 operator * (Real3 v, double x) =>
            Function.ProductScalar(v, x);

        public static Real3 operator * (double x, Real3 v) =>
            Function.ProductScalar(x, v);

        public static Real3 operator / (Real3 v1, Real3 v2) =>
            Function.QuotientHadamard(v1, v2);

        public static Real3 operator / (Real3 v, double x) =>
            Function.QuotientScalar(v, x);

        public static Real3 operator / (double x, Real3 v) =>
            Function.QuotientScalar(x, v);

        /// <summary>
        /// These relations inherit CompareTo's all-components rule, so v1 &lt; v2 holds only when
        /// every component of v1 is smaller.
        /// </summary>
        public static bool operator < (Real3 v1, Real3 v2) =>
            v1.CompareTo(v2) < 0;
        
        public static bool operator > (Real3 v1, Real3 v2) =>
            v1.CompareTo(v2) > 0;
        
        public static bool operator <= (Real3 v1, Real3 v2) =>
            v1.CompareTo(v2) <= 0;
        
        public static bool operator >= (Real3 v1, Real3 v2) =>
            v1.CompareTo(v2) >= 0;

        /// <summary>
        /// Equality goes through Function.IsEqual, not CompareTo, so a pair can compare as 0 and
        /// still be unequal.
        /// </summary>
        public static bool operator == (Real3 v1, Real3 v2) =>
            v1.Equals(v2);
        
        public static bool operator != (Real3 v1, Real3 v2) =>
            !v1.Equals(v2);

        /// <summary>
        /// Copies N1..N3 into X1..X3. The conversion is explicit because it changes the component
        /// type.
        /// </summary>
        public static explicit operator Real3(Natural3 v) =>
            new Real3(v.N1, v.N2, v.N3);

        public static explicit operator Real3(Integer3 v) =>
            new Real3(v.N1, v.N2, v.N3);

        #endregion

        #region Constructors

        /// <summary>
        /// Extends a Real2 with a third component; for example, a Real2 of (1,2) with 5 gives
        /// (1,2,5).
        /// </summary>
        public Real3(Real2 v, double x3) {
            _x1 = v.X1;
            _x2 = v.X2;
            _x3 = x3;
        }

        public Real3(double x1, double x2, double x3) {
            _x1 = x1;
            _x2 = x2;
            _x3 = x3;            
        }

        /// <summary>
        /// Rejects null and any length other than 3 with ArgumentException before reading, so the
        /// three reads below are always in range.
        /// </summary>
        public Real3(double[] components) {
            if (components == null || components.Length != 3)
                throw new ArgumentException();
            
            _x1 = components[0];
            _x2 = components[1];
            _x3 = components[2];
        }

        #endregion
    }
}
