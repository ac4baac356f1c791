/*
 * Element-wise math helpers for the library's integer, natural and real scalars, vectors and
 * matrices, plus angle measurement between vectors and between quaternions. Each vector or matrix
 * overload reads every component, passes it through the matching System.Math call, and builds a
 * new value of the same type from the results, so the arguments themselves are not modified. The
 * Angle overloads chain other Function members: Normalization and ProductDot give a cosine, Max
 * and Min hold it inside the arccosine domain, and Arccos turns it into radians. The class is
 * static and partial and keeps no state, so calls can be made in any order.
 */
using System;
using System.Linq;

namespace Ixbera.Base.Math
{
	/// <summary>
	/// Library of mathematical functions
	/// </summary>
	public static partial class Function
	{
		// ABSOLUTE FUNCTION

		public static long Abs(long n)
		{
			// For long, System.Math.Abs throws OverflowException on long.MinValue, because its
			// positive counterpart does not fit in a long. Every other value returns its
			// magnitude, so -7 gives 7 and 0 stays 0.
			return System.Math.Abs(n);
		}

		/// <summary>
		/// Each component's absolute value is taken independently. As with the scalar overload, a
		/// signed component equal to its type's minimum value makes System.Math.Abs throw rather
		/// than wrap around.
		/// </summary>
		public static Integer2 Abs(Integer2 v)
		{
			// Components are passed to the constructor in the order they are read, N1 then N2, so
			// (-3, 4) becomes (3, 4).
			return new Integer2(
				System.Math.Abs(v.N1),
				System.Math.Abs(v.N2)
			);
		}

		/// <summary>
		/// Three independent components follow the same rule, so (-1, 0, -5) becomes (1, 0, 5).
		/// </summary>
		public static Integer3 Abs(Integer3 v)
		{
			return new Integer3(
				System.Math.Abs(v.N1),
				System.Math.Abs(v.N2),
				System.Math.Abs(v.N3)
			);
		}

		public static Integer4 Abs(Integer4 v)
		{
			return new Integer4(
				System.Math.Abs(v.N1),
				System.Math.Abs(v.N2),
				System.Math.Abs(v.N3),
				System.Math.Abs(v.N4)
			);
		}

		/// <summary>
		/// Matrix entries are listed row by row, N11 and N12 and then N21 and N22, and every matrix
		/// overload below uses the same ordering. The operation is element-wise and has nothing to
		/// do with a determinant or a norm.
		/// </summary>
		public static Integer2x2 Abs(Integer2x2 m)
		{
			return new Integer2x2(
				System.Math.Abs(m.N11), System.Math.Abs(m.N12),
				System.Math.Abs(m.N21), System.Math.Abs(m.N22)
			);
		}

		public static Integer3x3 Abs(Integer3x3 m)
		{
			return new Integer3x3(
				System.Math.Abs(m.N11), System.Math.Abs(m.N12), System.Math.Abs(m.N13),
				System.Math.Abs(m.N21), System.Math.Abs(m.N22), System.Math.Abs(m.N23),
				System.Math.Abs(m.N31), System.Math.Abs(m.N32), System.Math.Abs(m.N33)
			);
		}

		/// <summary>
		/// All sixteen entries are mapped one by one in four rows. A single entry at the integer
		/// minimum is enough to make the whole call throw.
		/// </summary>
		public static Integer4x4 Abs(Integer4x4 m)
		{
			return new Integer4x4(
				System.Math.Abs(m.N11), System.Math.Abs(m.N12), System.Math.Abs(m.N13), System.Math.Abs(m.N14),
				System.Math.Abs(m.N21), System.Math.Abs(m.N22), System.Math.Abs(m.N23), System.Math.Abs(m.N24),
				System.Math.Abs(m.N31), System.Math.Abs(m.N32), System.Math.Abs(m.N33), System.Math.Abs(m.N34),
				System.Math.Abs(m.N41), System.Math.Abs(m.N42), System.Math.Abs(m.N43), System.Math.Abs(m.N44)
			);
		}

		/// <summary>
		/// For doubles System.Math.Abs never throws. NaN stays NaN, negative infinity becomes
		/// positive infinity, and -0.0 becomes 0.0.
		/// </summary>
		public static double Abs(double x)
		{
			return System.Math.Abs(x);
		}

		/// <summary>
		/// Real vectors follow the double rules for each component, so a NaN in X1 leaves X2
		/// unaffected.
		/// </summary>
		public static Real2 Abs(Real2 v)
		{
			return new Real2(
				System.Math.Abs(v.X1),
				System.Math.Abs(v.X2)
			);
		}

		public static Real3 Abs(Real3 v)
		{
			return new Real3(
				System.Math.Abs(v.X1),
				System.Math.Abs(v.X2),
				System.Math.Abs(v.X3)
			);
		}

		public static Real4 Abs(Real4 v)
		{
			return new Real4(
				System.Math.Abs(v.X1),
				System.Math.Abs(v.X2),
				System.Math.Abs(v.X3),
				System.Math.Abs(v.X4)
			);
		}

		public static Real2x2 Abs(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Abs(m.X11), System.Math.Abs(m.X12),
				System.Math.Abs(m.X21), System.Math.Abs(m.X22)
			);
		}

		public static Real3x3 Abs(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Abs(m.X11), System.Math.Abs(m.X12), System.Math.Abs(m.X13),
				System.Math.Abs(m.X21), System.Math.Abs(m.X22), System.Math.Abs(m.X23),
				System.Math.Abs(m.X31), System.Math.Abs(m.X32), System.Math.Abs(m.X33)
			);
		}

		/// <summary>
		/// Element-wise over all sixteen entries, in row order X11 through X44.
		/// </summary>
		public static Real4x4 Abs(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Abs(m.X11), System.Math.Abs(m.X12), System.Math.Abs(m.X13), System.Math.Abs(m.X14),
				System.Math.Abs(m.X21), System.Math.Abs(m.X22), System.Math.Abs(m.X23), System.Math.Abs(m.X24),
				System.Math.Abs(m.X31), System.Math.Abs(m.X32), System.Math.Abs(m.X33), System.Math.Abs(m.X34),
				System.Math.Abs(m.X41), System.Math.Abs(m.X42), System.Math.Abs(m.X43), System.Math.Abs(m.X44)
			);
		}

		// ANGLE FUNCTION

		/// <summary>
		/// Computes the angle between the two specified vectors.
		/// The maximum angle which can be computed is 180 degrees.
		/// </summary>
		/// <param name="v1">The first vector.</param>
		/// <param name="v2">The second vector.</param>
		/// <returns>The angle.</returns>
		public static double Angle(Real2 v1, Real2 v2)
		{
			// Equal vectors short-circuit to 0 without any arithmetic. Two identical vectors,
			// including two identical zero vectors, therefore never reach Normalization or the dot
			// product. The test relies on Real2's == operator.
			if (v1 == v2)
			{
				return 0;
			}
			else
			{
				// The dot product of the normalized vectors is the cosine of the angle between
				// them. Rounding can push it just past ±1, where Acos returns NaN, so Max and then
				// Min pin it to [-1, 1]. For example, a dot of 1.0000000000000002 clamps to 1 and
				// yields 0, while a dot of 0 yields π/2. The result is in radians, from 0 to π.
				return Arccos(
					Min(
						Max(
							Function.ProductDot(
								Function.Normalization(v1),
								Function.Normalization(v2)
							),
							-1
						),
						1
					)
				);
			}
		}

		/// <summary>
		/// Computes the angle between the two specified vectors.
		/// The maximum angle which can be computed is 180 degrees.
		/// </summary>
		/// <param name="v1">The first vector.</param>
		/// <param name="v2">The second vector.</param>
		/// <returns>The angle.</returns>
		public static double Angle(Real3 v1, Real3 v2)
		{
			// Same steps in three dimensions. For example, (1,0,0) and (0,0,1) have a normalized
			// dot of 0 and give π/2. Likewise, (1,0,0) and (-2,0,0) have a normalized dot of -1
			// and give π.
			if (v1 == v2)
			{
				return 0;
			}
			else
			{
				return Arccos(
					Min(
						Max(
							Function.ProductDot(
								Function.Normalization(v1),
								Function.Normalization(v2)
							),
							-1
						),
						1
					)
				);
			}
		}

		/// <summary>
		/// Computes the angle between the two specified vectors.
		/// The maximum angle which can be computed is 180 degrees.
		/// </summary>
		/// <param name="v1">The first vector.</param>
		/// <param name="v2">The second vector.</param>
		/// <returns>The angle.</returns>
		public static double Angle(Real4 v1, Real4 v2)
		{
			// Vectors that differ only in length are not caught by the equality test. They go
			// through normalization instead, which gives a cosine at or near 1 and an angle at or
			// near 0.
			if (v1 == v2)
			{
				return 0;
			}
			else
			{
				return Arccos(
					Min(
						Max(
							Function.ProductDot(
								Function.Normalization(v1),
								Function.Normalization(v2)
							),
							-1
						),
						1
					)
				);
			}
		}

		/// <summary>
		/// Computes the angle between the two specified quaternions.
		/// The maximum angle which can be computed is 180 degrees.
		/// </summary>
		/// <param name="q1">The first quaternion.</param>
		/// <param name="q2">The second quaternion.</param>
		/// <returns>The angle.</returns>
		public static double Angle(Quaternion q1, Quaternion q2)
		{
			// Taking the absolute value of the dot product treats q and -q as the same
			// orientation, so the result lies in [0, π]. Only the upper bound needs clamping,
			// because Abs never returns a negative value. Doubling turns the half-angle into the
			// full angle: a dot of about 0.7071 gives Acos of about π/4 and an angle of π/2. The
			// inputs are not normalized here, so the dot equals a cosine only when both
			// quaternions have unit length.
			return Arccos(Min(Abs(ProductDot(q1, q2)), 1)) * 2;
		}

		// TRIGONOMETRIC FUNCTION ARCCOS

		public static double Arccos(double x)
		{
			// Acos returns radians in [0, π]. It returns NaN for NaN or for any input outside [-1,
			// 1], and nothing here clamps the argument the way Angle does.
			return System.Math.Acos(x);
		}

		/// <summary>
		/// Each component is mapped independently, so one out-of-range component yields NaN only in
		/// its own slot. For example, (0.5, 2) gives (π/3, NaN).
		/// </summary>
		public static Real2 Arccos(Real2 v)
		{
			return new Real2(
				System.Math.Acos(v.X1),
				System.Math.Acos(v.X2)
			);
		}

		public static Real3 Arccos(Real3 v)
		{
			return new Real3(
				System.Math.Acos(v.X1),
				System.Math.Acos(v.X2),
				System.Math.Acos(v.X3)
			);
		}

		public static Real4 Arccos(Real4 v)
		{
			return new Real4(
				System.Math.Acos(v.X1),
				System.Math.Acos(v.X2),
				System.Math.Acos(v.X3),
				System.Math.Acos(v.X4)
			);
		}

		/// <summary>
		/// The matrix overloads apply Acos to each entry separately; this is not an inverse matrix
		/// function.
		/// </summary>
		public static Real2x2 Arccos(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Acos(m.X11), System.Math.Acos(m.X12),
				System.Math.Acos(m.X21), System.Math.Acos(m.X22)
			);
		}

		public static Real3x3 Arccos(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Acos(m.X11), System.Math.Acos(m.X12), System.Math.Acos(m.X13),
				System.Math.Acos(m.X21), System.Math.Acos(m.X22), System.Math.Acos(m.X23),
				System.Math.Acos(m.X31), System.Math.Acos(m.X32), System.Math.Acos(m.X33)
			);
		}

		public static Real4x4 Arccos(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Acos(m.X11), System.Math.Acos(m.X12), System.Math.Acos(m.X13), System.Math.Acos(m.X14),
				System.Math.Acos(m.X21), System.Math.Acos(m.X22), System.Math.Acos(m.X23), System.Math.Acos(m.X24),
				System.Math.Acos(m.X31), System.Math.Acos(m.X32), System.Math.Acos(m.X33), System.Math.Acos(m.X34),
				System.Math.Acos(m.X41), System.Math.Acos(m.X42), System.Math.Acos(m.X43), System.Math.Acos(m.X44)
			);
		}

		// TRIGONOMETRIC FUNCTION ARCSIN

		public static double Arcsin(double x)
		{
			// Asin returns radians in [-π/2, π/2] and NaN outside [-1, 1]. For example, 1 gives
			// π/2 and -0.5 gives -π/6.
			return System.Math.Asin(x);
		}

		public static Real2 Arcsin(Real2 v)
		{
			return new Real2(
				System.Math.Asin(v.X1),
				System.Math.Asin(v.X2)
			);
		}

		public static Real3 Arcsin(Real3 v)
		{
			return new Real3(
				System.Math.Asin(v.X1),
				System.Math.Asin(v.X2),
				System.Math.Asin(v.X3)
			);
		}

		public static Real4 Arcsin(Real4 v)
		{
			return new Real4(
				System.Math.Asin(v.X1),
				System.Math.Asin(v.X2),
				System.Math.Asin(v.X3),
				System.Math.Asin(v.X4)
			);
		}

		/// <summary>
		/// Element-wise per entry, with the same NaN rule for each entry outside [-1, 1].
		/// </summary>
		public static Real2x2 Arcsin(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Asin(m.X11), System.Math.Asin(m.X12),
				System.Math.Asin(m.X21), System.Math.Asin(m.X22)
			);
		}

		public static Real3x3 Arcsin(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Asin(m.X11), System.Math.Asin(m.X12), System.Math.Asin(m.X13),
				System.Math.Asin(m.X21), System.Math.Asin(m.X22), System.Math.Asin(m.X23),
				System.Math.Asin(m.X31), System.Math.Asin(m.X32), System.Math.Asin(m.X33)
			);
		}

		public static Real4x4 Arcsin(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Asin(m.X11), System.Math.Asin(m.X12), System.Math.Asin(m.X13), System.Math.Asin(m.X14),
				System.Math.Asin(m.X21), System.Math.Asin(m.X22), System.Math.Asin(m.X23), System.Math.Asin(m.X24),
				System.Math.Asin(m.X31), System.Math.Asin(m.X32), System.Math.Asin(m.X33), System.Math.Asin(m.X34),
				System.Math.Asin(m.X41), System.Math.Asin(m.X42), System.Math.Asin(m.X43), System.Math.Asin(m.X44)
			);
		}

		// TRIGONOMETRIC FUNCTION ARCTAN

		public static double Arctan(double x)
		{
			// Atan accepts any double and returns radians in (-π/2, π/2). Infinities map to ±π/2,
			// so no range check is needed.
			return System.Math.Atan(x);
		}

		public static double Arctan(double x1, double x2)
		{
			// The first argument is the y coordinate and the second is x, in the order
			// System.Math.Atan2 expects. The signs of both pick the quadrant, giving a result in
			// [-π, π]. For example, Arctan(1, -1) gives 3π/4, Arctan(-1, 1) gives -π/4, and (0, 0)
			// gives 0.
			return System.Math.Atan2(x1, x2);
		}

		public static Real2 Arctan(Real2 v)
		{
			return new Real2(
				System.Math.Atan(v.X1),
				System.Math.Atan(v.X2)
			);
		}

		/// <summary>
		/// Components are paired by position: v1 supplies the y values and v2 the x values, so
		/// result X1 is the angle of the point (v2.X1, v1.X1). Swapping the two arguments changes
		/// every angle.
		/// </summary>
		public static Real2 Arctan(Real2 v1, Real2 v2)
		{
			return new Real2(
				System.Math.Atan2(v1.X1, v2.X1),
				System.Math.Atan2(v1.X2, v2.X2)
			);
		}

		public static Real3 Arctan(Real3 v)
		{
			return new Real3(
				System.Math.Atan(v.X1),
				System.Math.Atan(v.X2),
				System.Math.Atan(v.X3)
			);
		}

		/// <summary>
		/// The same positional pairing in three components: each Xi of the result depends only on
		/// v1.Xi and v2.Xi.
		/// </summary>
		public static Real3 Arctan(Real3 v1, Real3 v2)
		{
			return new Real3(
				System.Math.Atan2(v1.X1, v2.X1),
				System.Math.Atan2(v1.X2, v2.X2),
				System.Math.Atan2(v1.X3, v2.X3)
			);
		}

		public static Real4 Arctan(Real4 v)
		{
			return new Real4(
				System.Math.Atan(v.X1),
				System.Math.Atan(v.X2),
				System.Math.Atan(v.X3),
				System.Math.Atan(v.X4)
			);
		}

		public static Real4 Arctan(Real4 v1, Real4 v2)
		{
			return new Real4(
				System.Math.Atan2(v1.X1, v2.X1),
				System.Math.Atan2(v1.X2, v2.X2),
				System.Math.Atan2(v1.X3, v2.X3),
				System.Math.Atan2(v1.X4, v2.X4)
			);
		}

		public static Real2x2 Arctan(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Atan(m.X11), System.Math.Atan(m.X12),
				System.Math.Atan(m.X21), System.Math.Atan(m.X22)
			);
		}

		/// <summary>
		/// Matrices are paired entry by entry, with m1 giving y and m2 giving x. No matrix product
		/// is involved.
		/// </summary>
		public static Real2x2 Arctan(Real2x2 m1, Real2x2 m2)
		{
			return new Real2x2(
				System.Math.Atan2(m1.X11, m2.X11), System.Math.Atan2(m1.X12, m2.X12),
				System.Math.Atan2(m1.X21, m2.X21), System.Math.Atan2(m1.X22, m2.X22)
			);
		}

		public static Real3x3 Arctan(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Atan(m.X11), System.Math.Atan(m.X12), System.Math.Atan(m.X13),
				System.Math.Atan(m.X21), System.Math.Atan(m.X22), System.Math.Atan(m.X23),
				System.Math.Atan(m.X31), System.Math.Atan(m.X32), System.Math.Atan(m.X33)
			);
		}

		public static Real3x3 Arctan(Real3x3 m1, Real3x3 m2)
		{
			return new Real3x3(
				System.Math.Atan2(m1.X11, m2.X11), System.Math.Atan2(m1.X12, m2.X12), System.Math.Atan2(m1.X13, m2.X13),
				System.Math.Atan2(m1.X21, m2.X21), System.Math.Atan2(m1.X22, m2.X22), System.Math.Atan2(m1.X23, m2.X23),
				System.Math.Atan2(m1.X31, m2.X31), System.Math.Atan2(m1.X32, m2.X32), System.Math.Atan2(m1.X33, m2.X33)
			);
		}

		public static Real4x4 Arctan(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Atan(m.X11), System.Math.Atan(m.X12), System.Math.Atan(m.X13), System.Math.Atan(m.X14),
				System.Math.Atan(m.X21), System.Math.Atan(m.X22), System.Math.Atan(m.X23), System.Math.Atan(m.X24),
				System.Math.Atan(m.X31), System.Math.Atan(m.X32), System.Math.Atan(m.X33), System.Math.Atan(m.X34),
				System.Math.Atan(m.X41), System.Math.Atan(m.X42), System.Math.Atan(m.X43), System.Math.Atan(m.X44)
			);
		}

		/// <summary>
		/// All sixteen entries are paired by position in the same way as the smaller overloads.
		/// </summary>
		public static Real4x4 Arctan(Real4x4 m1, Real4x4 m2)
		{
			return new Real4x4(
				System.Math.Atan2(m1.X11, m2.X11), System.Math.Atan2(m1.X12, m2.X12), System.Math.Atan2(m1.X13, m2.X13), System.Math.Atan2(m1.X14, m2.X14),
				System.Math.Atan2(m1.X21, m2.X21), System.Math.Atan2(m1.X22, m2.X22), System.Math.Atan2(m1.X23, m2.X23), System.Math.Atan2(m1.X24, m2.X24),
				System.Math.Atan2(m1.X31, m2.X31), System.Math.Atan2(m1.X32, m2.X32), System.Math.Atan2(m1.X33, m2.X33), System.Math.Atan2(m1.X34, m2.X34),
				System.Math.Atan2(m1.X41, m2.X41), System.Math.Atan2(m1.X42, m2.X42), System.Math.Atan2(m1.X43, m2.X43), System.Math.Atan2(m1.X44, m2.X44)
			);
		}

		// CEILING FUNCTION

		public static double Ceiling(double x)
		{
			// Ceiling rounds toward positive infinity, so 2.1 becomes 3 and -2.9 becomes -2. The
			// result stays a double, and NaN and infinities pass through unchanged.
			return System.Math.Ceiling(x);
		}

		/// <summary>
		/// Each component is rounded up on its own; for example, (0.2, -0.2) becomes (1, -0). Any
		/// fractional part rounds up.
		/// </summary>
		public static Real2 Ceiling(Real2 v)
		{
			return new Real2(
				System.Math.Ceiling(v.X1),
				System.Math.Ceiling(v.X2)
			);
		}

		public static Real3 Ceiling(Real3 v)
		{
			return new Real3(
				System.Math.Ceiling(v.X1),
				System.Math.Ceiling(v.X2),
				System.Math.Ceiling(v.X3)
			);
		}

		public static Real4 Ceiling(Real4 v)
		{
			return new Real4(
				System.Math.Ceiling(v.X1),
				System.Math.Ceiling(v.X2),
				System.Math.Ceiling(v.X3),
				System.Math.Ceiling(v.X4)
			);
		}

		public static Real2x2 Ceiling(Real2x2 m)
		{
			return new Real2x2(
				System.Math.Ceiling(m.X11), System.Math.Ceiling(m.X12),
				System.Math.Ceiling(m.X21), System.Math.Ceiling(m.X22)
			);
		}

		public static Real3x3 Ceiling(Real3x3 m)
		{
			return new Real3x3(
				System.Math.Ceiling(m.X11), System.Math.Ceiling(m.X12), System.Math.Ceiling(m.X13),
				System.Math.Ceiling(m.X21), System.Math.Ceiling(m.X22), System.Math.Ceiling(m.X23),
				System.Math.Ceiling(m.X31), System.Math.Ceiling(m.X32), System.Math.Ceiling(m.X33)
			);
		}

		public static Real4x4 Ceiling(Real4x4 m)
		{
			return new Real4x4(
				System.Math.Ceiling(m.X11), System.Math.Ceiling(m.X12), System.Math.Ceiling(m.X13), System.Math.Ceiling(m.X14),
				System.Math.Ceiling(m.X21), System.Math.Ceiling(m.X22), System.Math.Ceiling(m.X23), System.Math.Ceiling(m.X24),
				System.Math.Ceiling(m.X31), System.Math.Ceiling(m.X32), System.Math.Ceiling(m.X33), System.Math.Ceiling(m.X34),
				System.Math.Ceiling(m.X41), System.Math.Ceiling(m.X42), System.Math.Ceiling(m.X43), System.Math.Ceiling(m.X44)
			);
		}

		// CLAMP FUNCTION

		public static long Clamp(long n, long min, long max)
		{
			// Max is applied before Min, so when min exceeds max the upper bound wins. For
			// example, Clamp(5, 10, 3) takes Max(5, 10) = 10 and then Min(10, 3) = 3. With ordered
			// bounds, Clamp(-4, 0, 9) gives 0 and Clamp(12, 0, 9) gives 9.
			return System.Math.Min(
				System.Math.Max(n, min),
				max
			);
		}

		/// <summary>
		/// The same pair of scalar bounds applies to every component. For example, (-2, 15) with
		/// bounds 0 and 10 gives (0, 10).
		/// </summary>
		public static Integer2 Clamp(Integer2 v, long min, long max)
		{
			return new Integer2(
				System.Math.Min(
					System.Math.Max(v.N1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N2, min),
					max
				)
			);
		}

		/// <summary>
		/// Component i is clamped to [min.Ni, max.Ni], so each axis can have its own range. The
		/// Max-then-Min order again lets max win wherever a bound pair is reversed.
		/// </summary>
		public static Integer2 Clamp(Integer2 v, Integer2 min, Integer2 max)
		{
			return new Integer2(
				System.Math.Min(
					System.Math.Max(v.N1, min.N1),
					max.N1
				),
				System.Math.Min(
					System.Math.Max(v.N2, min.N2),
					max.N2
				)
			);
		}

		public static Integer3 Clamp(Integer3 v, long min, long max)
		{
			return new Integer3(
				System.Math.Min(
					System.Math.Max(v.N1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N2, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N3, min),
					max
				)
			);
		}

		public static Integer3 Clamp(Integer3 v, Integer3 min, Integer3 max)
		{
			return new Integer3(
				System.Math.Min(
					System.Math.Max(v.N1, min.N1),
					max.N1
				),
				System.Math.Min(
					System.Math.Max(v.N2, min.N2),
					max.N2
				),
				System.Math.Min(
					System.Math.Max(v.N3, min.N3),
					max.N3
				)
			);
		}

		public static Integer4 Clamp(Integer4 v, long min, long max)
		{
			return new Integer4(
				System.Math.Min(
					System.Math.Max(v.N1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N2, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N3, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N4, min),
					max
				)
			);
		}

		public static Integer4 Clamp(Integer4 v, Integer4 min, Integer4 max)
		{
			return new Integer4(
				System.Math.Min(
					System.Math.Max(v.N1, min.N1),
					max.N1
				),
				System.Math.Min(
					System.Math.Max(v.N2, min.N2),
					max.N2
				),
				System.Math.Min(
					System.Math.Max(v.N3, min.N3),
					max.N3
				),
				System.Math.Min(
					System.Math.Max(v.N4, min.N4),
					max.N4
				)
			);
		}

		/// <summary>
		/// Matrix clamps treat entries individually, with no notion of rows, columns or a norm.
		/// </summary>
		public static Integer2x2 Clamp(Integer2x2 m, long min, long max)
		{
			return new Integer2x2(
				System.Math.Min(System.Math.Max(m.N11, min), max), System.Math.Min(System.Math.Max(m.N12, min), max),
				System.Math.Min(System.Math.Max(m.N21, min), max), System.Math.Min(System.Math.Max(m.N22, min), max)
			);
		}

		/// <summary>
		/// Each entry uses the entry at the same position in min and in max as its own bounds.
		/// </summary>
		public static Integer2x2 Clamp(Integer2x2 m, Integer2x2 min, Integer2x2 max)
		{
			return new Integer2x2(
				System.Math.Min(System.Math.Max(m.N11, min.N11), max.N11), System.Math.Min(System.Math.Max(m.N12, min.N12), max.N12),
				System.Math.Min(System.Math.Max(m.N21, min.N21), max.N21), System.Math.Min(System.Math.Max(m.N22, min.N22), max.N22)
			);
		}

		public static Integer3x3 Clamp(Integer3x3 m, long min, long max)
		{
			return new Integer3x3(
				System.Math.Min(System.Math.Max(m.N11, min), max), System.Math.Min(System.Math.Max(m.N12, min), max), System.Math.Min(System.Math.Max(m.N13, min), max),
				System.Math.Min(System.Math.Max(m.N21, min), max), System.Math.Min(System.Math.Max(m.N22, min), max), System.Math.Min(System.Math.Max(m.N23, min), max),
				System.Math.Min(System.Math.Max(m.N31, min), max), System.Math.Min(System.Math.Max(m.N32, min), max), System.Math.Min(System.Math.Max(m.N33, min), max)
			);
		}

		public static Integer3x3 Clamp(Integer3x3 m, Integer3x3 min, Integer3x3 max)
		{
			return new Integer3x3(
				System.Math.Min(System.Math.Max(m.N11, min.N11), max.N11), System.Math.Min(System.Math.Max(m.N12, min.N12), max.N12), System.Math.Min(System.Math.Max(m.N13, min.N13), max.N13),
				System.Math.Min(System.Math.Max(m.N21, min.N21), max.N21), System.Math.Min(System.Math.Max(m.N22, min.N22), max.N22), System.Math.Min(System.Math.Max(m.N23, min.N23), max.N23),
				System.Math.Min(System.Math.Max(m.N31, min.N31), max.N31), System.Math.Min(System.Math.Max(m.N32, min.N32), max.N32), System.Math.Min(System.Math.Max(m.N33, min.N33), max.N33)
			);
		}

		public static Integer4x4 Clamp(Integer4x4 m, long min, long max)
		{
			return new Integer4x4(
				System.Math.Min(System.Math.Max(m.N11, min), max), System.Math.Min(System.Math.Max(m.N12, min), max), System.Math.Min(System.Math.Max(m.N13, min), max), System.Math.Min(System.Math.Max(m.N14, min), max),
				System.Math.Min(System.Math.Max(m.N21, min), max), System.Math.Min(System.Math.Max(m.N22, min), max), System.Math.Min(System.Math.Max(m.N23, min), max), System.Math.Min(System.Math.Max(m.N24, min), max),
				System.Math.Min(System.Math.Max(m.N31, min), max), System.Math.Min(System.Math.Max(m.N32, min), max), System.Math.Min(System.Math.Max(m.N33, min), max), System.Math.Min(System.Math.Max(m.N34, min), max),
				System.Math.Min(System.Math.Max(m.N41, min), max), System.Math.Min(System.Math.Max(m.N42, min), max), System.Math.Min(System.Math.Max(m.N43, min), max), System.Math.Min(System.Math.Max(m.N44, min), max)
			);
		}

		public static Integer4x4 Clamp(Integer4x4 m, Integer4x4 min, Integer4x4 max)
		{
			return new Integer4x4(
				System.Math.Min(System.Math.Max(m.N11, min.N11), max.N11), System.Math.Min(System.Math.Max(m.N12, min.N12), max.N12), System.Math.Min(System.Math.Max(m.N13, min.N13), max.N13), System.Math.Min(System.Math.Max(m.N14, min.N14), max.N14),
				System.Math.Min(System.Math.Max(m.N21, min.N21), max.N21), System.Math.Min(System.Math.Max(m.N22, min.N22), max.N22), System.Math.Min(System.Math.Max(m.N23, min.N23), max.N23), System.Math.Min(System.Math.Max(m.N24, min.N24), max.N24),
				System.Math.Min(System.Math.Max(m.N31, min.N31), max.N31), System.Math.Min(System.Math.Max(m.N32, min.N32), max.N32), System.Math.Min(System.Math.Max(m.N33, min.N33), max.N33), System.Math.Min(System.Math.Max(m.N34, min.N34), max.N34),
				System.Math.Min(System.Math.Max(m.N41, min.N41), max.N41), System.Math.Min(System.Math.Max(m.N42, min.N42), max.N42), System.Math.Min(System.Math.Max(m.N43, min.N43), max.N43), System.Math.Min(System.Math.Max(m.N44, min.N44), max.N44)
			);
		}

		/// <summary>
		/// Unsigned version: with min equal to 0 the Max step never changes the value, and the
		/// result can never be negative.
		/// </summary>
		public static ulong Clamp(ulong n, ulong min, ulong max)
		{
			return System.Math.Min(
				System.Math.Max(n, min),
				max
			);
		}

		/// <summary>
		/// Each component is held in [min, max] using the same order of steps as the signed
		/// overloads.
		/// </summary>
		public static Natural2 Clamp(Natural2 v, ulong min, ulong max)
		{
			return new Natural2(
				System.Math.Min(
					System.Math.Max(v.N1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N2, min),
					max
				)
			);
		}

		/// <summary>
		/// Per-component unsigned bounds; a reversed pair again resolves to that component's max.
		/// </summary>
		public static Natural2 Clamp(Natural2 v, Natural2 min, Natural2 max)
		{
			return new Natural2(
				System.Math.Min(
					System.Math.Max(v.N1, min.N1),
					max.N1
				),
				System.Math.Min(
					System.Math.Max(v.N2, min.N2),
					max.N2
				)
			);
		}

		public static Natural3 Clamp(Natural3 v, ulong min, ulong max)
		{
			return new Natural3(
				System.Math.Min(
					System.Math.Max(v.N1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N2, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N3, min),
					max
				)
			);
		}

		public static Natural3 Clamp(Natural3 v, Natural3 min, Natural3 max)
		{
			return new Natural3(
				System.Math.Min(
					System.Math.Max(v.N1, min.N1),
					max.N1
				),
				System.Math.Min(
					System.Math.Max(v.N2, min.N2),
					max.N2
				),
				System.Math.Min(
					System.Math.Max(v.N3, min.N3),
					max.N3
				)
			);
		}

		public static Natural4 Clamp(Natural4 v, ulong min, ulong max)
		{
			return new Natural4(
				System.Math.Min(
					System.Math.Max(v.N1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N2, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N3, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.N4, min),
					max
				)
			);
		}

		public static Natural4 Clamp(Natural4 v, Natural4 min, Natural4 max)
		{
			return new Natural4(
				System.Math.Min(
					System.Math.Max(v.N1, min.N1),
					max.N1
				),
				System.Math.Min(
					System.Math.Max(v.N2, min.N2),
					max.N2
				),
				System.Math.Min(
					System.Math.Max(v.N3, min.N3),
					max.N3
				),
				System.Math.Min(
					System.Math.Max(v.N4, min.N4),
					max.N4
				)
			);
		}

		public static Natural2x2 Clamp(Natural2x2 m, ulong min, ulong max)
		{
			return new Natural2x2(
				System.Math.Min(System.Math.Max(m.N11, min), max), System.Math.Min(System.Math.Max(m.N12, min), max),
				System.Math.Min(System.Math.Max(m.N21, min), max), System.Math.Min(System.Math.Max(m.N22, min), max)
			);
		}

		public static Natural2x2 Clamp(Natural2x2 m, Natural2x2 min, Natural2x2 max)
		{
			return new Natural2x2(
				System.Math.Min(System.Math.Max(m.N11, min.N11), max.N11), System.Math.Min(System.Math.Max(m.N12, min.N12), max.N12),
				System.Math.Min(System.Math.Max(m.N21, min.N21), max.N21), System.Math.Min(System.Math.Max(m.N22, min.N22), max.N22)
			);
		}

		public static Natural3x3 Clamp(Natural3x3 m, ulong min, ulong max)
		{
			return new Natural3x3(
				System.Math.Min(System.Math.Max(m.N11, min), max), System.Math.Min(System.Math.Max(m.N12, min), max), System.Math.Min(System.Math.Max(m.N13, min), max),
				System.Math.Min(System.Math.Max(m.N21, min), max), System.Math.Min(System.Math.Max(m.N22, min), max), System.Math.Min(System.Math.Max(m.N23, min), max),
				System.Math.Min(System.Math.Max(m.N31, min), max), System.Math.Min(System.Math.Max(m.N32, min), max), System.Math.Min(System.Math.Max(m.N33, min), max)
			);
		}

		public static Natural3x3 Clamp(Natural3x3 m, Natural3x3 min, Natural3x3 max)
		{
			return new Natural3x3(
				System.Math.Min(System.Math.Max(m.N11, min.N11), max.N11), System.Math.Min(System.Math.Max(m.N12, min.N12), max.N12), System.Math.Min(System.Math.Max(m.N13, min.N13), max.N13),
				System.Math.Min(System.Math.Max(m.N21, min.N21), max.N21), System.Math.Min(System.Math.Max(m.N22, min.N22), max.N22), System.Math.Min(System.Math.Max(m.N23, min.N23), max.N23),
				System.Math.Min(System.Math.Max(m.N31, min.N31), max.N31), System.Math.Min(System.Math.Max(m.N32, min.N32), max.N32), System.Math.Min(System.Math.Max(m.N33, min.N33), max.N33)
			);
		}

		public static Natural4x4 Clamp(Natural4x4 m, ulong min, ulong max)
		{
			return new Natural4x4(
				System.Math.Min(System.Math.Max(m.N11, min), max), System.Math.Min(System.Math.Max(m.N12, min), max), System.Math.Min(System.Math.Max(m.N13, min), max), System.Math.Min(System.Math.Max(m.N14, min), max),
				System.Math.Min(System.Math.Max(m.N21, min), max), System.Math.Min(System.Math.Max(m.N22, min), max), System.Math.Min(System.Math.Max(m.N23, min), max), System.Math.Min(System.Math.Max(m.N24, min), max),
				System.Math.Min(System.Math.Max(m.N31, min), max), System.Math.Min(System.Math.Max(m.N32, min), max), System.Math.Min(System.Math.Max(m.N33, min), max), System.Math.Min(System.Math.Max(m.N34, min), max),
				System.Math.Min(System.Math.Max(m.N41, min), max), System.Math.Min(System.Math.Max(m.N42, min), max), System.Math.Min(System.Math.Max(m.N43, min), max), System.Math.Min(System.Math.Max(m.N44, min), max)
			);
		}

		public static Natural4x4 Clamp(Natural4x4 m, Natural4x4 min, Natural4x4 max)
		{
			return new Natural4x4(
				System.Math.Min(System.Math.Max(m.N11, min.N11), max.N11), System.Math.Min(System.Math.Max(m.N12, min.N12), max.N12), System.Math.Min(System.Math.Max(m.N13, min.N13), max.N13), System.Math.Min(System.Math.Max(m.N14, min.N14), max.N14),
				System.Math.Min(System.Math.Max(m.N21, min.N21), max.N21), System.Math.Min(System.Math.Max(m.N22, min.N22), max.N22), System.Math.Min(System.Math.Max(m.N23, min.N23), max.N23), System.Math.Min(System.Math.Max(m.N24, min.N24), max.N24),
				System.Math.Min(System.Math.Max(m.N31, min.N31), max.N31), System.Math.Min(System.Math.Max(m.N32, min.N32), max.N32), System.Math.Min(System.Math.Max(m.N33, min.N33), max.N33), System.Math.Min(System.Math.Max(m.N34, min.N34), max.N34),
				System.Math.Min(System.Math.Max(m.N41, min.N41), max.N41), System.Math.Min(System.Math.Max(m.N42, min.N42), max.N42), System.Math.Min(System.Math.Max(m.N43, min.N43), max.N43), System.Math.Min(System.Math.Max(m.N44, min.N44), max.N44)
			);
		}

		/// <summary>
		/// When no bounds are passed, the defaults give [0, 1], so Clamp(1.4) returns 1 and
		/// Clamp(-0.2) returns 0. System.Math.Max and Min return NaN when given NaN, so a NaN input
		/// comes back as NaN rather than being clamped.
		/// </summary>
		public static double Clamp(double x, double min = 0, double max = 1)
		{
			return System.Math.Min(
				System.Math.Max(x, min),
				max
			);
		}

		/// <summary>
		/// Defaults to [0, 1] for both components, so (1.5, 0.3) becomes (1, 0.3).
		/// </summary>
		public static Real2 Clamp(Real2 v, double min = 0, double max = 1)
		{
			return new Real2(
				System.Math.Min(
					System.Math.Max(v.X1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.X2, min),
					max
				)
			);
		}

		/// <summary>
		/// Each component uses its own bounds from min and max. A NaN in a bound propagates NaN
		/// into that component.
		/// </summary>
		public static Real2 Clamp(Real2 v, Real2 min, Real2 max)
		{
			return new Real2(
				System.Math.Min(
					System.Math.Max(v.X1, min.X1),
					max.X1
				),
				System.Math.Min(
					System.Math.Max(v.X2, min.X2),
					max.X2
				)
			);
		}

		/// <summary>
		/// This overload is an extension method on Real3 because of the `this` modifier. It can
		/// therefore also be written v.Clamp(), using the same [0, 1] defaults.
		/// </summary>
		public static Real3 Clamp(this Real3 v, double min = 0, double max = 1)
		{
			return new Real3(
				System.Math.Min(
					System.Math.Max(v.X1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.X2, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.X3, min),
					max
				)
			);
		}

		/// <summary>
		/// Per-axis bounds in three components, using the same Max-then-Min order.
		/// </summary>
		public static Real3 Clamp(Real3 v, Real3 min, Real3 max)
		{
			return new Real3(
				System.Math.Min(
					System.Math.Max(v.X1, min.X1),
					max.X1
				),
				System.Math.Min(
					System.Math.Max(v.X2, min.X2),
					max.X2
				),
				System.Math.Min(
					System.Math.Max(v.X3, min.X3),
					max.X3
				)
			);
		}

		/// <summary>
		/// Four components share one pair of bounds, [0, 1] by default, so (2, -1, 0.5, 1) becomes
		/// (1, 0, 0.5, 1).
		/// </summary>
		public static Real4 Clamp(Real4 v, double min = 0, double max = 1)
		{
			return new Real4(
				System.Math.Min(
					System.Math.Max(v.X1, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.X2, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.X3, min),
					max
				),
				System.Math.Min(
					System.Math.Max(v.X4, min),
					max
				)
			);
		}

		public static Real4 Clamp(Real4 v, Real4 min, Real4 max)
		{
			return new Real4(
				System.Math.Min(
					System.Math.Max(v.X1, min.X1),
					max.X1
				),
				System.Math.Min(
					System.Math.Max(v.X2, min.X2),
					max.X2
				),
				System.Math.Min(
					System.Math.Max(v.X3, min.X3),
					max.X3
				),
				System.Math.Min(
					System.Math.Max(v.X4, min.X4),
					max.X4
				)
			);
		}

		/// <summary>
		/// Every entry is held in the same range, [0, 1] by default, one entry at a time.
		/// </summary>
		public static Real2x2 Clamp(Real2x2 m, double min = 0, double max = 1)
		{
			return new Real2x2(
				System.Math.Min(System.Math.Max(m.X11, min), max), System.Math.Min(System.Math.Max(m.X12, min), max),
				System.Math.Min(System.Math.Max(m.X21, min), max), System.Math.Min(System.Math.Max(m.X22, min), max)
			);
		}

		/// <summary>
		/// Entry-wise bounds taken from matrices of the same shape at matching positions.
		/// </summary>
		public static Real2x2 Clamp(Real2x2 m, Real2x2 min, Real2x2 max)
		{
			return new Real2x2(
				System.Math.Min(System.Math.Max(m.X11, min.X11), max.X11), System.Math.Min(System.Math.Max(m.X12, min.X12), max.X12),
				System.Math.Min(System.Math.Max(m.X21, min.X21), max.X21), System.Math.Min(System.Math.Max(m.X22, min.X22), max.X22)
			);
		}

		/// <summary>
		/// All nine entries are clamped independently, with [0, 1] used when no bounds are given.
		/// </summary>
		public static Real3x3 Clamp(Real3x3 m, double min = 0, double max = 1)
		{
			return new Real3x3(
				System.Math.Min(System.Math.Max(m.X11, min), max), System.Math.Min(System.Math.Max(m.X12, min), max), System.Math.Min(System.Math.Max(m.X13, min), max),
				System.Math.Min(System.Math.Max(m.X21, min), max), System.Math.Min(System.Math.Max(m.X22, min), max), System.Math.Min(System.Math.Max(m.X23, min), max),
				System.Math.Min(System.Math.Max(m.X31, min), max), System.Math.Min(System.Math.Max(m.X32, min), max), System.Math.Min(System.Math.Max(m.X33, min), max)
			);
		}
	}
}
