/*
 * Applies logarithms, powers, min/max, modulo and negation one component at a time to scalars,
 * vectors and matrices, and computes dot, cross and box products and vector magnitudes. Most
 * overloads build a new value of the same shape by calling one System.Math function or operator on
 * each matching pair of components. A matrix overload is therefore not a matrix logarithm or a
 * matrix power. ProductDot is the shared building block: Magnitude and MagnitudeSquared dot a
 * vector with itself, and ProductBox feeds a ProductCross result into ProductDot. No method reads
 * or writes shared state, so calls can come in any order.
 */
using System;

namespace Ixbera.Base.Math
{
	public static partial class Function
	{
		//
		//  ln(M)
		//
		public static Real3x3 Ln(Real3x3 m)
		{
			// Each of the nine entries gets its own natural logarithm, so an entry of e becomes 1.
			// Per System.Math.Log, an entry of 0 yields negative infinity and a negative entry
			// yields NaN, and neither affects the other entries.
			return new Real3x3(
				System.Math.Log(m.X11),
				System.Math.Log(m.X12),
				System.Math.Log(m.X13),
				System.Math.Log(m.X21),
				System.Math.Log(m.X22),
				System.Math.Log(m.X23),
				System.Math.Log(m.X31),
				System.Math.Log(m.X32),
				System.Math.Log(m.X33)
			);
		}

		public static Real4x4 Ln(Real4x4 m)
		{
			// Applies the same per-entry natural logarithm to sixteen entries, passed to the
			// constructor row by row from X11 to X44.
			return new Real4x4(
				System.Math.Log(m.X11),
				System.Math.Log(m.X12),
				System.Math.Log(m.X13),
				System.Math.Log(m.X14),
				System.Math.Log(m.X21),
				System.Math.Log(m.X22),
				System.Math.Log(m.X23),
				System.Math.Log(m.X24),
				System.Math.Log(m.X31),
				System.Math.Log(m.X32),
				System.Math.Log(m.X33),
				System.Math.Log(m.X34),
				System.Math.Log(m.X41),
				System.Math.Log(m.X42),
				System.Math.Log(m.X43),
				System.Math.Log(m.X44)
			);
		}

		//
		//  log[X1,X2](MI)
		//
		public static double Log(double x1, double x2)
		{
			// System.Math.Log treats x2 as the base, so Log(8, 2) returns 3. A negative base or a
			// base of 1 gives NaN.
			return System.Math.Log(x1, x2);
		}

		public static Real2 Log(Real2 v1, Real2 v2)
		{
			// Pairs components by position: X1 of v1 is taken in base X1 of v2, and X2 in base X2.
			// For example, Log((8, 9), (2, 3)) gives (3, 2).
			return new Real2(
				System.Math.Log(v1.X1, v2.X1),
				System.Math.Log(v1.X2, v2.X2)
			);
		}

		public static Real3 Log(Real3 v1, Real3 v2)
		{
			// Computes three independent logarithms, so a bad base in one component makes only
			// that component NaN.
			return new Real3(
				System.Math.Log(v1.X1, v2.X1),
				System.Math.Log(v1.X2, v2.X2),
				System.Math.Log(v1.X3, v2.X3)
			);
		}

		public static Real4 Log(Real4 v1, Real4 v2)
		{
			// Here v2 gives each of the four components its own base rather than one shared base.
			return new Real4(
				System.Math.Log(v1.X1, v2.X1),
				System.Math.Log(v1.X2, v2.X2),
				System.Math.Log(v1.X3, v2.X3),
				System.Math.Log(v1.X4, v2.X4)
			);
		}

		public static Real2x2 Log(Real2x2 m1, Real2x2 m2)
		{
			// Works entry by entry, not as a matrix logarithm: each entry of m1 uses the m2 entry
			// at the same row and column as its base.
			return new Real2x2(
				System.Math.Log(m1.X11, m2.X11),
				System.Math.Log(m1.X12, m2.X12),
				System.Math.Log(m1.X21, m2.X21),
				System.Math.Log(m1.X22, m2.X22)
			);
		}

		public static Real3x3 Log(Real3x3 m1, Real3x3 m2)
		{
			// Computes nine entry-wise logarithms, each m1 entry in the base of the matching m2
			// entry.
			return new Real3x3(
				System.Math.Log(m1.X11, m2.X11),
				System.Math.Log(m1.X12, m2.X12),
				System.Math.Log(m1.X13, m2.X13),
				System.Math.Log(m1.X21, m2.X21),
				System.Math.Log(m1.X22, m2.X22),
				System.Math.Log(m1.X23, m2.X23),
				System.Math.Log(m1.X31, m2.X31),
				System.Math.Log(m1.X32, m2.X32),
				System.Math.Log(m1.X33, m2.X33)
			);
		}

		public static Real4x4 Log(Real4x4 m1, Real4x4 m2)
		{
			// Computes sixteen entry-wise logarithms in row-major order, with m2 acting as a
			// matrix of bases, one per entry.
			return new Real4x4(
				System.Math.Log(m1.X11, m2.X11),
				System.Math.Log(m1.X12, m2.X12),
				System.Math.Log(m1.X13, m2.X13),
				System.Math.Log(m1.X14, m2.X14),
				System.Math.Log(m1.X21, m2.X21),
				System.Math.Log(m1.X22, m2.X22),
				System.Math.Log(m1.X23, m2.X23),
				System.Math.Log(m1.X24, m2.X24),

				System.Math.Log(m1.X31, m2.X31),
				System.Math.Log(m1.X32, m2.X32),
				System.Math.Log(m1.X33, m2.X33),
				System.Math.Log(m1.X34, m2.X34),
				System.Math.Log(m1.X41, m2.X41),
				System.Math.Log(m1.X42, m2.X42),
				System.Math.Log(m1.X43, m2.X43),
				System.Math.Log(m1.X44, m2.X44)
			);
		}

		//
		//  log10(M)
		//
		public static double Log10(double x)
		{
			// Base-10 logarithm: 1000 gives 3, and 0 gives negative infinity.
			return System.Math.Log10(x);
		}

		public static Real2 Log10(Real2 v)
		{
			// Applies the base-10 logarithm to each component separately, so (100, 10) becomes (2,
			// 1).
			return new Real2(
				System.Math.Log10(v.X1),
				System.Math.Log10(v.X2)
			);
		}

		public static Real3 Log10(Real3 v)
		{
			return new Real3(
				System.Math.Log10(v.X1),
				System.Math.Log10(v.X2),
				System.Math.Log10(v.X3)
			);
		}

		public static Real4 Log10(Real4 v)
		{
			return new Real4(
				System.Math.Log10(v.X1),
				System.Math.Log10(v.X2),
				System.Math.Log10(v.X3),
				System.Math.Log10(v.X4)
			);
		}

		public static Real2x2 Log10(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Log10(m.X11),
				System.Math.Log10(m.X12),
				System.Math.Log10(m.X21),
				System.Math.Log10(m.X22)
			);
		}

		public static Real3x3 Log10(Real3x3 m)
		{
			// Nine independent base-10 logarithms, one per entry.
			return new Real3x3(
				System.Math.Log10(m.X11),
				System.Math.Log10(m.X12),
				System.Math.Log10(m.X13),
				System.Math.Log10(m.X21),
				System.Math.Log10(m.X22),
				System.Math.Log10(m.X23),
				System.Math.Log10(m.X31),
				System.Math.Log10(m.X32),
				System.Math.Log10(m.X33)
			);
		}

		public static Real4x4 Log10(Real4x4 m)
		{
			// Sixteen independent base-10 logarithms in row-major order.
			return new Real4x4(
				System.Math.Log10(m.X11),
				System.Math.Log10(m.X12),
				System.Math.Log10(m.X13),
				System.Math.Log10(m.X14),
				System.Math.Log10(m.X21),
				System.Math.Log10(m.X22),
				System.Math.Log10(m.X23),
				System.Math.Log10(m.X24),
				System.Math.Log10(m.X31),
				System.Math.Log10(m.X32),
				System.Math.Log10(m.X33),
				System.Math.Log10(m.X34),
				System.Math.Log10(m.X41),
				System.Math.Log10(m.X42),
				System.Math.Log10(m.X43),
				System.Math.Log10(m.X44)
			);
		}

		//
		//  log2(M)
		//
		public static double Log2(double x)
		{
			// Gets the base-2 logarithm from the two-argument Log with base 2, so 8 gives 3 and
			// 0.5 gives -1.
			return System.Math.Log(x, 2);
		}

		public static Real2 Log2(Real2 v)
		{
			// Makes the same base-2 call per component, so (8, 1) becomes (3, 0).
			return new Real2(
				System.Math.Log(v.X1, 2),
				System.Math.Log(v.X2, 2)
			);
		}

		public static Real3 Log2(Real3 v)
		{
			return new Real3(
				System.Math.Log(v.X1, 2),
				System.Math.Log(v.X2, 2),
				System.Math.Log(v.X3, 2)
			);
		}

		public static Real4 Log2(Real4 v)
		{
			return new Real4(
				System.Math.Log(v.X1, 2),
				System.Math.Log(v.X2, 2),
				System.Math.Log(v.X3, 2),
				System.Math.Log(v.X4, 2)
			);
		}

		public static Real2x2 Log2(Real2x2 m)
		{
			// Applies the base-2 logarithm entry by entry, not to the matrix as a whole.
			return new Real2x2(
				System.Math.Log(m.X11, 2),
				System.Math.Log(m.X12, 2),
				System.Math.Log(m.X21, 2),
				System.Math.Log(m.X22, 2)
			);
		}

		public static Real3x3 Log2(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Log(m.X11, 2),
				System.Math.Log(m.X12, 2),
				System.Math.Log(m.X13, 2),
				System.Math.Log(m.X21, 2),
				System.Math.Log(m.X22, 2),
				System.Math.Log(m.X23, 2),
				System.Math.Log(m.X31, 2),
				System.Math.Log(m.X32, 2),
				System.Math.Log(m.X33, 2)
			);
		}

		public static Real4x4 Log2(Real4x4 m)
		{
			// Sixteen base-2 logarithms, one per entry in row-major order.
			return new Real4x4(
				System.Math.Log(m.X11, 2),
				System.Math.Log(m.X12, 2),
				System.Math.Log(m.X13, 2),
				System.Math.Log(m.X14, 2),
				System.Math.Log(m.X21, 2),
				System.Math.Log(m.X22, 2),
				System.Math.Log(m.X23, 2),
				System.Math.Log(m.X24, 2),
				System.Math.Log(m.X31, 2),
				System.Math.Log(m.X32, 2),
				System.Math.Log(m.X33, 2),
				System.Math.Log(m.X34, 2),
				System.Math.Log(m.X41, 2),
				System.Math.Log(m.X42, 2),
				System.Math.Log(m.X43, 2),
				System.Math.Log(m.X44, 2)
			);
		}

		//
		//  |MI|
		//
		public static double Magnitude(double x)
		{
			// For a scalar the magnitude is the absolute value, so -3 gives 3.
			return System.Math.Abs(x);
		}

		public static double Magnitude(Real2 v)
		{
			// Sums the squared components through ProductDot and passes that sum to Sqrt. For (3,
			// 4) the value passed is 25.
			return Sqrt(ProductDot(v, v));
		}

		public static double Magnitude(Real3 v)
		{
			// Follows the same path in three components: (2, 3, 6) passes 49 to Sqrt.
			return Sqrt(ProductDot(v, v));
		}

		public static double Magnitude(Real4 v)
		{
			// Four-component version: (1, 1, 1, 1) passes 4 to Sqrt.
			return Sqrt(ProductDot(v, v));
		}

		//
		//  MI2
		//
		public static double MagnitudeSquared(double x)
		{
			// Squares the value without taking a root, so -3 gives 9.
			return x * x;
		}

		public static double MagnitudeSquared(Real2 v)
		{
			// A vector dotted with itself gives its squared length without any Sqrt call: (3, 4)
			// gives 25.
			return ProductDot(v, v);
		}

		public static double MagnitudeSquared(Real3 v)
		{
			return ProductDot(v, v);
		}

		public static double MagnitudeSquared(Real4 v)
		{
			// Four-component squared length, for example 4 for (1, 1, 1, 1).
			return ProductDot(v, v);
		}

		//
		//  max[M1,M2](MI,MI)
		//
		public static long Max(long n1, long n2)
		{
			return System.Math.Max(n1, n2);
		}

		public static Integer2 Max(Integer2 v1, Integer2 v2)
		{
			// Picks the larger value in each component independently, so the result can mix
			// components from both inputs. For example, (1, 5) and (3, 2) give (3, 5).
			return new Integer2(
				System.Math.Max(v1.N1, v2.N1),
				System.Math.Max(v1.N2, v2.N2)
			);
		}

		public static Integer3 Max(Integer3 v1, Integer3 v2)
		{
			return new Integer3(
				System.Math.Max(v1.N1, v2.N1),
				System.Math.Max(v1.N2, v2.N2),
				System.Math.Max(v1.N3, v2.N3)
			);
		}

		public static Integer4 Max(Integer4 v1, Integer4 v2)
		{
			return new Integer4(
				System.Math.Max(v1.N1, v2.N1),
				System.Math.Max(v1.N2, v2.N2),
				System.Math.Max(v1.N3, v2.N3),
				System.Math.Max(v1.N4, v2.N4)
			);
		}

		public static ulong Max(ulong n1, ulong n2)
		{
			// Unsigned counterpart of the long maximum.
			return System.Math.Max(n1, n2);
		}

		public static Natural2 Max(Natural2 v1, Natural2 v2)
		{
			// Takes the maximum per component, so (7, 0) and (2, 9) give (7, 9).
			return new Natural2(
				System.Math.Max(v1.N1, v2.N1),
				System.Math.Max(v1.N2, v2.N2)
			);
		}

		public static Natural3 Max(Natural3 v1, Natural3 v2)
		{
			return new Natural3(
				System.Math.Max(v1.N1, v2.N1),
				System.Math.Max(v1.N2, v2.N2),
				System.Math.Max(v1.N3, v2.N3)
			);
		}

		public static Natural4 Max(Natural4 v1, Natural4 v2)
		{
			return new Natural4(
				System.Math.Max(v1.N1, v2.N1),
				System.Math.Max(v1.N2, v2.N2),
				System.Math.Max(v1.N3, v2.N3),
				System.Math.Max(v1.N4, v2.N4)
			);
		}

		/// <summary>
		/// Declared as an extension method on double, so it can also be called as x1.Max(x2).
		/// System.Math.Max returns NaN when either argument is NaN.
		/// </summary>
		public static double Max(this double x1, double x2)
		{
			return System.Math.Max(x1, x2);
		}

		public static Real2 Max(Real2 v1, Real2 v2)
		{
			// Takes the maximum per component on doubles. A NaN in either input component yields
			// NaN only in that output component.
			return new Real2(
				System.Math.Max(v1.X1, v2.X1),
				System.Math.Max(v1.X2, v2.X2)
			);
		}

		public static Real3 Max(Real3 v1, Real3 v2)
		{
			return new Real3(
				System.Math.Max(v1.X1, v2.X1),
				System.Math.Max(v1.X2, v2.X2),
				System.Math.Max(v1.X3, v2.X3)
			);
		}

		public static Real4 Max(Real4 v1, Real4 v2)
		{
			return new Real4(
				System.Math.Max(v1.X1, v2.X1),
				System.Math.Max(v1.X2, v2.X2),
				System.Math.Max(v1.X3, v2.X3),
				System.Math.Max(v1.X4, v2.X4)
			);
		}

		//
		//  min[X1,X2](MI,MI)
		//
		public static long Min(long n1, long n2)
		{
			return System.Math.Min(n1, n2);
		}

		public static Integer2 Min(Integer2 v1, Integer2 v2)
		{
			// Picks the smaller value in each component independently, so (1, 5) and (3, 2) give
			// (1, 2).
			return new Integer2(
				System.Math.Min(v1.N1, v2.N1),
				System.Math.Min(v1.N2, v2.N2)
			);
		}

		public static Integer3 Min(Integer3 v1, Integer3 v2)
		{
			return new Integer3(
				System.Math.Min(v1.N1, v2.N1),
				System.Math.Min(v1.N2, v2.N2),
				System.Math.Min(v1.N3, v2.N3)
			);
		}

		public static Integer4 Min(Integer4 v1, Integer4 v2)
		{
			return new Integer4(
				System.Math.Min(v1.N1, v2.N1),
				System.Math.Min(v1.N2, v2.N2),
				System.Math.Min(v1.N3, v2.N3),
				System.Math.Min(v1.N4, v2.N4)
			);
		}

		public static ulong Min(ulong n1, ulong n2)
		{
			return System.Math.Min(n1, n2);
		}

		public static Natural2 Min(Natural2 v1, Natural2 v2)
		{
			// Takes the unsigned minimum per component, so (7, 0) and (2, 9) give (2, 0).
			return new Natural2(
				System.Math.Min(v1.N1, v2.N1),
				System.Math.Min(v1.N2, v2.N2)
			);
		}

		public static Natural3 Min(Natural3 v1, Natural3 v2)
		{
			return new Natural3(
				System.Math.Min(v1.N1, v2.N1),
				System.Math.Min(v1.N2, v2.N2),
				System.Math.Min(v1.N3, v2.N3)
			);
		}

		public static Natural4 Min(Natural4 v1, Natural4 v2)
		{
			return new Natural4(
				System.Math.Min(v1.N1, v2.N1),
				System.Math.Min(v1.N2, v2.N2),
				System.Math.Min(v1.N3, v2.N3),
				System.Math.Min(v1.N4, v2.N4)
			);
		}

		public static double Min(this double x1, double x2)
		{
			// Extension method on double, callable as x1.Min(x2). As with Max, a NaN argument
			// gives NaN.
			return System.Math.Min(x1, x2);
		}

		public static Real2 Min(Real2 v1, Real2 v2)
		{
			// Takes the minimum per component on doubles; each component is compared only with its
			// counterpart.
			return new Real2(
				System.Math.Min(v1.X1, v2.X1),
				System.Math.Min(v1.X2, v2.X2)
			);
		}

		public static Real3 Min(Real3 v1, Real3 v2)
		{
			return new Real3(
				System.Math.Min(v1.X1, v2.X1),
				System.Math.Min(v1.X2, v2.X2),
				System.Math.Min(v1.X3, v2.X3)
			);
		}

		public static Real4 Min(Real4 v1, Real4 v2)
		{
			return new Real4(
				System.Math.Min(v1.X1, v2.X1),
				System.Math.Min(v1.X2, v2.X2),
				System.Math.Min(v1.X3, v2.X3),
				System.Math.Min(v1.X4, v2.X4)
			);
		}

		//
		//  mod[X1,X2](M,M)
		//
		public static ulong Modulo(ulong n1, ulong n2)
		{
			// Unsigned remainder: 7 % 3 gives 1, and an n2 of 0 throws DivideByZeroException.
			return n1 % n2;
		}
		
		public static Natural2 Modulo(Natural2 i1, Natural2 i2)
		{
			// Each component is divided by its own divisor, so (7, 9) mod (3, 4) gives (1, 1). A
			// zero divisor in any component throws DivideByZeroException for the whole call.
			return new Natural2(
				i1.N1 % i2.N1,
				i1.N2 % i2.N2
			);
		}

		public static Natural3 Modulo(Natural3 i1, Natural3 i2)
		{
			return new Natural3(
				i1.N1 % i2.N1,
				i1.N2 % i2.N2,
				i1.N3 % i2.N3
			);
		}

		public static Natural4 Modulo(Natural4 i1, Natural4 i2)
		{
			return new Natural4(
				i1.N1 % i2.N1,
				i1.N2 % i2.N2,
				i1.N3 % i2.N3,
				i1.N4 % i2.N4
			);
		}

		public static Natural2x2 Modulo(Natural2x2 m1, Natural2x2 m2)
		{
			// Computes the remainder entry by entry, each m1 entry divided by the m2 entry in the
			// same position.
			return new Natural2x2(
				m1.N11 % m2.N11,
				m1.N12 % m2.N12,
				m1.N21 % m2.N21,
				m1.N22 % m2.N22
			);
		}

		public static Natural3x3 Modulo(Natural3x3 m1, Natural3x3 m2)
		{
			return new Natural3x3(
				m1.N11 % m2.N11,
				m1.N12 % m2.N12,
				m1.N13 % m2.N13,
				m1.N21 % m2.N21,
				m1.N22 % m2.N22,
				m1.N23 % m2.N23,
				m1.N31 % m2.N31,
				m1.N32 % m2.N32,
				m1.N33 % m2.N33
			);
		}

		public static Natural4x4 Modulo(Natural4x4 m1, Natural4x4 m2)
		{
			// Computes sixteen entry-wise remainders in row-major order; a zero anywhere in m2
			// throws.
			return new Natural4x4(
				m1.N11 % m2.N11,
				m1.N12 % m2.N12,
				m1.N13 % m2.N13,
				m1.N14 % m2.N14,
				m1.N21 % m2.N21,
				m1.N22 % m2.N22,
				m1.N23 % m2.N23,
				m1.N24 % m2.N24,
				m1.N31 % m2.N31,
				m1.N32 % m2.N32,
				m1.N33 % m2.N33,
				m1.N34 % m2.N34,
				m1.N41 % m2.N41,
				m1.N42 % m2.N42,
				m1.N43 % m2.N43,
				m1.N44 % m2.N44
			);
		}

		//
		//  -M
		//
		public static long Negation(long n)
		{
			return -n;
		}

		public static Integer2 Negation(Integer2 v)
		{
			// Flips the sign of each component.
			return new Integer2(
				-v.N1,
				-v.N2
			);
		}

		public static Integer3 Negation(Integer3 v)
		{
			return new Integer3(
				-v.N1,
				-v.N2,
				-v.N3
			);
		}

		public static Integer4 Negation(Integer4 v)
		{
			return new Integer4(
				-v.N1,
				-v.N2,
				-v.N3,
				-v.N4
			);
		}

		public static Integer2x2 Negation(Integer2x2 m)
		{
			// Negates every entry, so the result added to m gives the zero matrix.
			return new Integer2x2(
				-m.N11,
				-m.N12,
				-m.N21,
				-m.N22
			);
		}

		public static Integer3x3 Negation(Integer3x3 m)
		{
			return new Integer3x3(
				-m.N11,
				-m.N12,
				-m.N13,
				-m.N21,
				-m.N22,
				-m.N23,
				-m.N31,
				-m.N32,
				-m.N33
			);
		}

		public static Integer4x4 Negation(Integer4x4 m)
		{
			return new Integer4x4(
				-m.N11,
				-m.N12,
				-m.N13,
				-m.N14,
				-m.N21,
				-m.N22,
				-m.N23,
				-m.N24,
				-m.N31,
				-m.N32,
				-m.N33,
				-m.N34,
				-m.N41,
				-m.N42,
				-m.N43,
				-m.N44
			);
		}

		public static long Negation(ulong n)
		{
			// The cast and the subtraction both sit inside checked. An n above long.MaxValue
			// therefore throws OverflowException instead of becoming a wrapped value. Below that
			// limit, subtracting from 0 cannot overflow, so 5 gives -5.
			return checked(0 - (long)n);
		}

		public static Integer2 Negation(Natural2 v)
		{
			// Widens each unsigned component to long before negating it. The checked scope covers
			// these argument expressions, so any component above long.MaxValue throws
			// OverflowException and no result is built.
			return checked(new Integer2(
				0 - (long)v.N1,
				0 - (long)v.N2
			));
		}

		public static Integer3 Negation(Natural3 v)
		{
			// Uses the same checked widening for three components, so (1, 2, 3) becomes (-1, -2,
			// -3).
			return checked(new Integer3(
				0 - (long)v.N1,
				0 - (long)v.N2,
				0 - (long)v.N3
			));
		}

		public static Integer4 Negation(Natural4 v)
		{
			return checked(new Integer4(
				0 - (long)v.N1,
				0 - (long)v.N2,
				0 - (long)v.N3,
				0 - (long)v.N4
			));
		}

		public static Integer2x2 Negation(Natural2x2 m)
		{
			// Negates entry by entry into a signed matrix; one oversized entry throws for the
			// whole matrix.
			return checked(new Integer2x2(
				0 - (long)m.N11,
				0 - (long)m.N12,
				0 - (long)m.N21,
				0 - (long)m.N22
			));
		}

		public static Integer3x3 Negation(Natural3x3 m)
		{
			return checked(new Integer3x3(
				0 - (long)m.N11,
				0 - (long)m.N12,
				0 - (long)m.N13,
				0 - (long)m.N21,
				0 - (long)m.N22,
				0 - (long)m.N23,
				0 - (long)m.N31,
				0 - (long)m.N32,
				0 - (long)m.N33
			));
		}

		public static Integer4x4 Negation(Natural4x4 m)
		{
			// Sixteen checked widenings in row-major order, each limited to long.MaxValue.
			return checked(new Integer4x4(
				0 - (long)m.N11,
				0 - (long)m.N12,
				0 - (long)m.N13,
				0 - (long)m.N14,
				0 - (long)m.N21,
				0 - (long)m.N22,
				0 - (long)m.N23,
				0 - (long)m.N24,
				0 - (long)m.N31,
				0 - (long)m.N32,
				0 - (long)m.N33,
				0 - (long)m.N34,
				0 - (long)m.N41,
				0 - (long)m.N42,
				0 - (long)m.N43,
				0 - (long)m.N44
			));
		}

		public static double Negation(double x)
		{
			// Floating-point negation: 0.0 becomes -0.0, and NaN stays NaN.
			return -x;
		}

		public static Real2 Negation(Real2 v)
		{
			return new Real2(
				-v.X1,
				-v.X2
			);
		}

		public static Real3 Negation(Real3 v)
		{
			return new Real3(
				-v.X1,
				-v.X2,
				-v.X3
			);
		}

		public static Real4 Negation(Real4 v)
		{
			return new Real4(
				-v.X1,
				-v.X2,
				-v.X3,
				-v.X4
			);
		}

		public static Real2x2 Negation(Real2x2 m)
		{
			// Negates each entry independently.
			return new Real2x2(
				-m.X11,
				-m.X12,
				-m.X21,
				-m.X22
			);
		}

		public static Real3x3 Negation(Real3x3 m)
		{
			return new Real3x3(
				-m.X11,
				-m.X12,
				-m.X13,
				-m.X21,
				-m.X22,
				-m.X23,
				-m.X31,
				-m.X32,
				-m.X33
			);
		}

		public static Real4x4 Negation(Real4x4 m)
		{
			return new Real4x4(
				-m.X11,
				-m.X12,
				-m.X13,
				-m.X14,
				-m.X21,
				-m.X22,
				-m.X23,
				-m.X24,
				-m.X31,
				-m.X32,
				-m.X33,
				-m.X34,
				-m.X41,
				-m.X42,
				-m.X43,
				-m.X44
			);
		}

		public static Quaternion Negation(Quaternion q)
		{
			// Negates all four components, W included, giving the component-wise additive inverse.
			return new Quaternion(
				-q.X,
				-q.Y,
				-q.Z,
				-q.W
			);
		}

		//
		//  MI/|MI|   (Normalized MI)
		//
		public static Real2 Normalization(Real2 v)
		{
			// Uses the vector's own Magnitude property rather than the Magnitude overload in this
			// class, and passes v together with it to QuotientScalar.
			return QuotientScalar(v, v.Magnitude);
		}

		public static Real3 Normalization(this Real3 v)
		{
			// Declared as an extension on Real3, so it can also be called as v.Normalization().
			return QuotientScalar(v, v.Magnitude);
		}

		public static Real4 Normalization(Real4 v)
		{
			return QuotientScalar(v, v.Magnitude);
		}

		public static Quaternion Normalization(Quaternion q)
		{
			// The quaternion path also takes its divisor from the Magnitude property of the value
			// itself.
			return QuotientScalar(q, q.Magnitude);
		}

		//
		//  pow[X1,X2](MI,MI)
		//
		public static double Pow(double x1, double x2)
		{
			// System.Math.Pow: Pow(2, 10) gives 1024, and a negative base with a non-integer
			// exponent gives NaN.
			return System.Math.Pow(x1, x2);
		}

		public static Real2 Pow(Real2 v1, Real2 v2)
		{
			// Takes the base from v1 and the exponent from v2 for each component, so (2, 3) and
			// (3, 2) give (8, 9).
			return new Real2(
				System.Math.Pow(v1.X1, v2.X1),
				System.Math.Pow(v1.X2, v2.X2)
			);
		}

		public static Real3 Pow(Real3 v1, Real3 v2)
		{
			return new Real3(
				System.Math.Pow(v1.X1, v2.X1),
				System.Math.Pow(v1.X2, v2.X2),
				System.Math.Pow(v1.X3, v2.X3)
			);
		}

		public static Real4 Pow(Real4 v1, Real4 v2)
		{
			return new Real4(
				System.Math.Pow(v1.X1, v2.X1),
				System.Math.Pow(v1.X2, v2.X2),
				System.Math.Pow(v1.X3, v2.X3),
				System.Math.Pow(v1.X4, v2.X4)
			);
		}

		public static Real2x2 Pow(Real2x2 m1, Real2x2 m2)
		{
			// Works entry by entry, not as a matrix power: each m1 entry is raised to the matching
			// m2 entry.
			return new Real2x2(
				System.Math.Pow(m1.X11, m2.X11),
				System.Math.Pow(m1.X12, m2.X12),
				System.Math.Pow(m1.X21, m2.X21),
				System.Math.Pow(m1.X22, m2.X22)
			);
		}

		public static Real3x3 Pow(Real3x3 m1, Real3x3 m2)
		{
			return new Real3x3(
				System.Math.Pow(m1.X11, m2.X11),
				System.Math.Pow(m1.X12, m2.X12),
				System.Math.Pow(m1.X13, m2.X13),
				System.Math.Pow(m1.X21, m2.X21),
				System.Math.Pow(m1.X22, m2.X22),
				System.Math.Pow(m1.X23, m2.X23),
				System.Math.Pow(m1.X31, m2.X31),
				System.Math.Pow(m1.X32, m2.X32),
				System.Math.Pow(m1.X33, m2.X33)
			);
		}

		public static Real4x4 Pow(Real4x4 m1, Real4x4 m2)
		{
			return new Real4x4(
				System.Math.Pow(m1.X11, m2.X11),
				System.Math.Pow(m1.X12, m2.X12),
				System.Math.Pow(m1.X13, m2.X13),
				System.Math.Pow(m1.X14, m2.X14),
				System.Math.Pow(m1.X21, m2.X21),
				System.Math.Pow(m1.X22, m2.X22),
				System.Math.Pow(m1.X23, m2.X23),
				System.Math.Pow(m1.X24, m2.X24),

				System.Math.Pow(m1.X31, m2.X31),
				System.Math.Pow(m1.X32, m2.X32),
				System.Math.Pow(m1.X33, m2.X33),
				System.Math.Pow(m1.X34, m2.X34),
				System.Math.Pow(m1.X41, m2.X41),
				System.Math.Pow(m1.X42, m2.X42),
				System.Math.Pow(m1.X43, m2.X43),
				System.Math.Pow(m1.X44, m2.X44)
			);
		}

		//
		//  pow10(M)
		//
		public static double Pow10(double x)
		{
			// Raises 10 to x, so -1 gives 0.1 and 3 gives 1000. For positive inputs it reverses
			// Log10.
			return System.Math.Pow(10, x);
		}

		public static Real2 Pow10(Real2 v)
		{
			// Raises 10 to each component separately, so (2, 0) becomes (100, 1).
			return new Real2(
				System.Math.Pow(10, v.X1),
				System.Math.Pow(10, v.X2)
			);
		}

		public static Real3 Pow10(Real3 v)
		{
			return new Real3(
				System.Math.Pow(10, v.X1),
				System.Math.Pow(10, v.X2),
				System.Math.Pow(10, v.X3)
			);
		}

		public static Real4 Pow10(Real4 v)
		{
			return new Real4(
				System.Math.Pow(10, v.X1),
				System.Math.Pow(10, v.X2),
				System.Math.Pow(10, v.X3),
				System.Math.Pow(10, v.X4)
			);
		}

		public static Real2x2 Pow10(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Pow(10, m.X11),
				System.Math.Pow(10, m.X12),
				System.Math.Pow(10, m.X21),
				System.Math.Pow(10, m.X22)
			);
		}

		public static Real3x3 Pow10(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Pow(10, m.X11),
				System.Math.Pow(10, m.X12),
				System.Math.Pow(10, m.X13),
				System.Math.Pow(10, m.X21),
				System.Math.Pow(10, m.X22),
				System.Math.Pow(10, m.X23),
				System.Math.Pow(10, m.X31),
				System.Math.Pow(10, m.X32),
				System.Math.Pow(10, m.X33)
			);
		}

		public static Real4x4 Pow10(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Pow(10, m.X11),
				System.Math.Pow(10, m.X12),
				System.Math.Pow(10, m.X13),
				System.Math.Pow(10, m.X14),
				System.Math.Pow(10, m.X21),
				System.Math.Pow(10, m.X22),
				System.Math.Pow(10, m.X23),
				System.Math.Pow(10, m.X24),
				System.Math.Pow(10, m.X31),
				System.Math.Pow(10, m.X32),
				System.Math.Pow(10, m.X33),
				System.Math.Pow(10, m.X34),
				System.Math.Pow(10, m.X41),
				System.Math.Pow(10, m.X42),
				System.Math.Pow(10, m.X43),
				System.Math.Pow(10, m.X44)
			);
		}

		//
		//  pow2(M)
		//
		public static double Pow2(double x)
		{
			// Raises 2 to x, so 3 gives 8. For positive inputs it reverses Log2.
			return System.Math.Pow(2, x);
		}

		public static Real2 Pow2(Real2 v)
		{
			// Raises 2 to each component, so (3, -1) becomes (8, 0.5).
			return new Real2(
				System.Math.Pow(2, v.X1),
				System.Math.Pow(2, v.X2)
			);
		}

		public static Real3 Pow2(Real3 v)
		{
			return new Real3(
				System.Math.Pow(2, v.X1),
				System.Math.Pow(2, v.X2),
				System.Math.Pow(2, v.X3)
			);
		}

		public static Real4 Pow2(Real4 v)
		{
			return new Real4(
				System.Math.Pow(2, v.X1),
				System.Math.Pow(2, v.X2),
				System.Math.Pow(2, v.X3),
				System.Math.Pow(2, v.X4)
			);
		}

		public static Real2x2 Pow2(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Pow(2, m.X11),
				System.Math.Pow(2, m.X12),
				System.Math.Pow(2, m.X21),
				System.Math.Pow(2, m.X22)
			);
		}

		public static Real3x3 Pow2(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Pow(2, m.X11),
				System.Math.Pow(2, m.X12),
				System.Math.Pow(2, m.X13),
				System.Math.Pow(2, m.X21),
				System.Math.Pow(2, m.X22),
				System.Math.Pow(2, m.X23),
				System.Math.Pow(2, m.X31),
				System.Math.Pow(2, m.X32),
				System.Math.Pow(2, m.X33)
			);
		}

		public static Real4x4 Pow2(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Pow(2, m.X11),
				System.Math.Pow(2, m.X12),
				System.Math.Pow(2, m.X13),
				System.Math.Pow(2, m.X14),
				System.Math.Pow(2, m.X21),
				System.Math.Pow(2, m.X22),
				System.Math.Pow(2, m.X23),
				System.Math.Pow(2, m.X24),
				System.Math.Pow(2, m.X31),
				System.Math.Pow(2, m.X32),
				System.Math.Pow(2, m.X33),
				System.Math.Pow(2, m.X34),
				System.Math.Pow(2, m.X41),
				System.Math.Pow(2, m.X42),
				System.Math.Pow(2, m.X43),
				System.Math.Pow(2, m.X44)
			);
		}
		
		//
		//	(MI x MI) . MI
		//
		public static double ProductBox(Real2 v1, Real2 v2)
		{
			// Dots v1 with the quarter-turn of v2 from ProductCross, which works out to
			// v1.X2*v2.X1 - v1.X1*v2.X2. For v1 = (1, 0) and v2 = (0, 1), the turned vector is
			// (-1, 0) and the result is -1.
			return ProductDot(v1, ProductCross(v2));
		}

		public static double ProductBox(Real3 v1, Real3 v2, Real3 v3)
		{
			// Scalar triple product: v1 dotted with the cross of v2 and v3. The unit axes in order
			// give 1, and the result is 0 whenever v2 and v3 are parallel, because their cross is
			// zero.
			return ProductDot(v1, ProductCross(v2, v3));
		}

		public static double ProductBox(Real4 v1, Real4 v2, Real4 v3, Real4 v4)
		{
			// Four-dimensional analogue: v1 dotted with the three-vector cross of v2, v3 and v4.
			// With v1 = (0, 0, 0, 1) and the others the first three unit axes, it returns 1.
			return ProductDot(v1, ProductCross(v2, v3, v4));
		}

		//
		//	MI x MI
		//
		public static Integer2 ProductCross(Integer2 v)
		{
			// Turns the vector a quarter turn, (x, y) becoming (-y, x), so (1, 0) becomes (0, 1).
			// The result always has a zero dot product with v.
			return new Integer2(
				-v.N2,
				v.N1
			);
		}

		public static Integer3 ProductCross(Integer3 v1, Integer3 v2)
		{
			// Each component is the 2x2 minor of the two other axes. The result is perpendicular
			// to both inputs, and (1, 0, 0) crossed with (0, 1, 0) gives (0, 0, 1).
			return new Integer3(
				 v1.N2 * v2.N3 - v1.N3 * v2.N2,
				 v1.N3 * v2.N1 - v1.N1 * v2.N3,
				 v1.N1 * v2.N2 - v1.N2 * v2.N1
			);
		}

		public static Integer4 ProductCross(Integer4 v1, Integer4 v2, Integer4 v3)
		{
			// Each output component expands v1 against 2x2 minors of v2 and v3 over the remaining
			// axes. Dotting the result with v1 cancels term by term to zero. Inputs (1,0,0,0),
			// (0,1,0,0) and (0,0,1,0) give (0,0,0,1).
			return new Integer4(
				-v1.N2 * (v2.N3 * v3.N4 - v2.N4 * v3.N3) + v1.N3 * (v2.N2 * v3.N4 - v2.N4 * v3.N2) - v1.N4 * (v2.N2 * v3.N3 - v2.N3 * v3.N2),
				 v1.N1 * (v2.N3 * v3.N4 - v2.N4 * v3.N3) + v1.N3 * (v2.N4 * v3.N1 - v2.N1 * v3.N4) - v1.N4 * (v2.N3 * v3.N1 - v2.N1 * v3.N3),
				 v1.N1 * (v2.N4 * v3.N2 - v2.N2 * v3.N4) - v1.N2 * (v2.N4 * v3.N1 - v2.N1 * v3.N4) - v1.N4 * (v2.N1 * v3.N2 - v2.N2 * v3.N1),
				 v1.N1 * (v2.N2 * v3.N3 - v2.N3 * v3.N2) - v1.N2 * (v2.N1 * v3.N3 - v2.N3 * v3.N1) + v1.N3 * (v2.N1 * v3.N2 - v2.N2 * v3.N1)
			);
		}

		public static Real2 ProductCross(Real2 v)
		{
			// The same quarter turn as the integer version, on doubles. ProductBox for Real2 is
			// built on it.
			return new Real2(
				-v.X2,
				v.X1
			);
		}

		public static Real3 ProductCross(Real3 v1, Real3 v2)
		{
			// Three-dimensional cross product on doubles; ProductBox for Real3 dots v1 with this
			// result.
			return new Real3(
				v1.X2 * v2.X3 - v1.X3 * v2.X2,
				v1.X3 * v2.X1 - v1.X1 * v2.X3,
				v1.X1 * v2.X2 - v1.X2 * v2.X1
			);
		}

		public static Real4 ProductCross(Real4 v1, Real4 v2, Real4 v3)
		{
			// Uses the same expansion as the integer version. Because the output is orthogonal to
			// its first argument, ProductBox for Real4 returns 0 when its first two arguments are
			// equal.
			return new Real4(
				-v1.X2 * (v2.X3 * v3.X4 - v2.X4 * v3.X3) + v1.X3 * (v2.X2 * v3.X4 - v2.X4 * v3.X2) - v1.X4 * (v2.X2 * v3.X3 - v2.X3 * v3.X2),
				v1.X1 * (v2.X3 * v3.X4 - v2.X4 * v3.X3) + v1.X3 * (v2.X4 * v3.X1 - v2.X1 * v3.X4) - v1.X4 * (v2.X3 * v3.X1 - v2.X1 * v3.X3),
				v1.X1 * (v2.X4 * v3.X2 - v2.X2 * v3.X4) - v1.X2 * (v2.X4 * v3.X1 - v2.X1 * v3.X4) - v1.X4 * (v2.X1 * v3.X2 - v2.X2 * v3.X1),
				v1.X1 * (v2.X2 * v3.X3 - v2.X3 * v3.X2) - v1.X2 * (v2.X1 * v3.X3 - v2.X3 * v3.X1) + v1.X3 * (v2.X1 * v3.X2 - v2.X2 * v3.X1)
			);
		}

		//
		//  MI . MI
		//
		public static long ProductDot(long n1, long n2)
		{
			// For scalars the dot product is the plain product.
			return n1 * n2;
		}

		public static long ProductDot(Integer2 i1, Integer2 i2)
		{
			// Sums the products of matching components: (1, 2) dotted with (3, 4) gives 3 + 8 =
			// 11.
			return i1.N1 * i2.N1 + i1.N2 * i2.N2;
		}

		public static long ProductDot(Integer3 i1, Integer3 i2)
		{
			return i1.N1 * i2.N1 + i1.N2 * i2.N2 + i1.N3 * i2.N3;
		}

		public static long ProductDot(Integer4 i1, Integer4 i2)
		{
			// Four-term sum of matching products; a vector with itself gives its squared length.
			return i1.N1 * i2.N1 + i1.N2 * i2.N2 + i1.N3 * i2.N3 + i1.N4 * i2.N4;
		}

		public static ulong ProductDot(ulong n1, ulong n2)
		{
			return n1 * n2;
		}

		public static ulong ProductDot(Natural2 i1, Natural2 i2)
		{
			// Unsigned two-component dot product: (1, 2) with (3, 4) gives 11.
			return i1.N1 * i2.N1 + i1.N2 * i2.N2;
		}

		public static ulong ProductDot(Natural3 i1, Natural3 i2)
		{
			return i1.N1 * i2.N1 + i1.N2 * i2.N2 + i1.N3 * i2.N3;
		}

		public static ulong ProductDot(Natural4 i1, Natural4 i2)
		{
			// Unsigned four-term sum of matching component products.
			return i1.N1 * i2.N1 + i1.N2 * i2.N2 + i1.N3 * i2.N3 + i1.N4 * i2.N4;
		}

		public static double ProductDot(double x1, double x2)
		{
			return x1 * x2;
		}

		public static double ProductDot(Real2 v1, Real2 v2)
		{
			// Magnitude and MagnitudeSquared call this with the same vector twice, so (3, 4)
			// yields 25.
			return v1.X1 * v2.X1 + v1.X2 * v2.X2;
		}

		public static double ProductDot(Real3 v1, Real3 v2)
		{
			// Three-term sum; (2, 3, 6) dotted with itself gives 4 + 9 + 36 = 49.
			return v1.X1 * v2.X1 + v1.X2 * v2.X2 + v1.X3 * v2.X3;
		}

		public static double ProductDot(Real4 v1, Real4 v2)
		{
			// Four-term sum used by the Real4 magnitudes and ProductBox.
			return v1.X1 * v2.X1 + v1.X2 * v2.X2 + v1.X3 * v2.X3 + v1.X4 * v2.X4;
		}

		public static double ProductDot(Quaternion q1, Quaternion q2)
		{
			// Treats the quaternion as a plain four-component vector and sums the X, Y, Z and W
			// products, so a quaternion dotted with itself gives its squared length.
			return
				q1.X * q2.X +
				q1.Y * q2.Y +
				q1.Z * q2.Z +
				q1.W * q2.W;
		}
	}
}
