/*
 * Immutable double-precision quaternion holding the vector part in x, y, z and the real part in w,
 * used to represent and convert 3D rotations. Factory methods turn axis-angle pairs, Euler angles,
 * rotation matrices, look directions and direction pairs into quaternions. ToRotationMatrix,
 * ToEulerAngles and Apply carry quaternions back to matrices, angles and rotated vectors. Norms,
 * arithmetic and tests go through the Function helpers, while comparison, hashing, formatting and
 * binary serialization work directly on the four components in x, y, z, w order.
 */
using System;
using System.IO;

namespace Ixbera.Base.Math
{
	#region Struct Quaternion

	public struct Quaternion : IComparable<Quaternion>, IEquatable<Quaternion>
	{
		#region Fields, Properties

		private readonly double _x, _y, _z, _w;

		// "Encapsulating" each field into a property is something that can be rewired at
		//  a later time, if the representation of a 'Quaternion' ever changes.

		public double this[ulong index]
		{
			get
			{
				// Index 0 to 3 maps to X, Y, Z, W, the same order used by Serialize and the array
				// constructor; any larger index throws ArgumentException.
				switch (index)
				{
					case 0:
						return _x;
					case 1:
						return _y;
					case 2:
						return _z;
					case 3:
						return _w;
					default:
						throw new ArgumentException();
				}
			}
		}

		public double X => _x;
		public double Y => _y;
		public double Z => _z;
		public double W => _w;

		public Real3 XYZ => new Real3(X, Y, Z);
		public Real3 Im => new Real3(X, Y, Z);
		public double Re => W;

		public double MagnitudeSquared => Function.ProductDot(this, this);
		public double Magnitude => Function.Sqrt(Function.ProductDot(this, this));

		public Quaternion Negated => Function.Negation(this);
		public Quaternion Conjugated => Function.Conjugation(this);
		public Quaternion Normalized => Function.Normalization(this);
		public Quaternion Inverted => Function.Inverse(this);

		/// <summary>
		/// A vector part near zero means an identity rotation, for which any axis is valid, so +X
		/// is returned instead of normalizing a zero vector.
		/// </summary>
		public Real3 RotationAxis => Function.IsApproxZero(XYZ, 1e-6) ? Real3.PositiveX1 : XYZ.Normalized;
		/// <summary>
		/// Example: (0, 0, 0.7071, 0.7071) has a vector magnitude of 0.7071 and w of 0.7071, so the
		/// half angle is π/4 and the result is π/2.
		/// </summary>
		public double RotationAngle => 2 * Function.Arctan(XYZ.Magnitude, W); // Expects vector norm

		public bool IsZero => Function.IsZero(this);
		public bool IsIdentity => Function.IsIdentity(this);
		public bool IsReal => X == 0 && Y == 0 && Z == 0;
		public bool IsImaginary => W == 0;
		public bool IsVersor => Magnitude == 1;
		public bool IsValid => Function.IsValid(this);

		public static Quaternion Zero => new Quaternion(0, 0, 0, 0);
		public static Quaternion Identity => new Quaternion(0.0, 0.0, 0.0, 1.0);

		#endregion

		#region Function Definitions

		/// <summary>
		/// The inputs are normalized first, so their lengths do not affect the result. The clamp
		/// flag is applied to t here and is also passed on to Lerp.
		/// </summary>
		public static Quaternion Slerp(Quaternion q1, Quaternion q2, double t, bool clamp = false)
		{
			Quaternion q1i = q1.Normalized;
			Quaternion q2i = q2.Normalized;
			double c = Function.ProductDot(q1i, q2i);

			// q and -q describe the same rotation, so q1 is flipped when the dot product is
			// negative. This takes the shorter arc and leaves c in [0, 1].
			if (c < 0)
			{
				q1i = -q1i;
				c = -c;
			}

			c = Function.Clamp(c, -1.0, +1.0);

			// At c of 0.99 or more the angle is under about 0.14 rad. Because sin(angle) is then
			// near zero and the quotients lose precision, Lerp is used instead.
			if (-0.99 < c && c < 0.99)
			{
				t = clamp ? Function.Clamp(t, 0, 1) : t;

				double angle = Function.Arccos(c);
				double tangle = angle * t;

				// s1 is sin((1 - t)·angle) / sin(angle) expanded with c = cos(angle). Example: q1
				// is the identity, q2 = (0, 0, 0.7071, 0.7071) and t = 0.5. Then angle is π/4, s1
				// = s2 = 0.5412, and the result is (0, 0, 0.3827, 0.9239), a π/4 turn about Z.
				double s1 = Function.Cos(tangle) - c * Function.Sin(tangle) / Function.Sin(angle);
				double s2 = (Function.Sin(tangle) / Function.Sin(angle));

				return s1 * q1i + s2 * q2i;
			}

			return Function.Lerp(q1i, q2i, t, clamp);
		}

		/// <summary>
		/// The result has unit length only if axis does. Example: axis (0, 0, 1) with angle π/2
		/// gives (0, 0, 0.7071, 0.7071).
		/// </summary>
		public static Quaternion FromAxisAngle(Real3 axis, double angle)
		{
			double s = Function.Sin(angle * 0.5);
			double c = Function.Cos(angle * 0.5);

			return new Quaternion(axis * s, c);
		}

		/// <summary>
		/// The terms are the Hamilton product of the Z, Y and X single-axis rotations, so X applies
		/// first, and ToEulerAngles reverses this. Example: (0, 0, π/2) gives (0, 0, 0.7071,
		/// 0.7071), the same as FromAxisAngle about Z.
		/// </summary>
		public static Quaternion FromEulerAngles(Real3 angles)
		{
			double c = Function.Cos(angles.X * 0.5);
			double s = Function.Sin(angles.X * 0.5);
			double c1 = Function.Cos(angles.Y * 0.5);
			double s1 = Function.Sin(angles.Y * 0.5);
			double c2 = Function.Cos(angles.Z * 0.5);
			double s2 = Function.Sin(angles.Z * 0.5);

			double a = s * c1 * c2 - c * s1 * s2;
			double b = c * s1 * c2 + s * c1 * s2;
			double d = c * c1 * s2 - s * s1 * c2;
			double e = c * c1 * c2 + s * s1 * s2;

			return new Quaternion(a, b, d, e);
		}

		// Ken Shoemake. "Quaternion calculus and fast animation". 1987
		// Also known as `QuaternionFromMatrix`.
		public static Quaternion FromRotationMatrix(Real3x3 rot)
		{
			// The branch is picked by the trace or the largest diagonal entry, which keeps the
			// square-root argument large and s1 away from a division by zero. Example: the
			// identity matrix has trace 3, so s0 = 4 and the result is (0, 0, 0, 1).
			if (rot.X11 + rot.X22 + rot.X33 > 0)
			{
				// For a rotation matrix, trace + 1 equals 4w², so s0 is 4w here. The off-diagonal
				// differences are 4wx, 4wy and 4wz.
				double s0 = Function.Sqrt(rot.X11 + rot.X22 + rot.X33 + 1.0) * 2; // s=4*x
				double s1 = 1.0 / s0;

				return new Quaternion(
					(rot.X32 - rot.X23) * s1,
					(rot.X13 - rot.X31) * s1,
					(rot.X21 - rot.X12) * s1,
					(s0 * 0.25));
			}
			else if (rot.X11 > rot.X22 && rot.X11 > rot.X33)
			{
				double s0 = Function.Sqrt(1.0 + rot.X11 - rot.X22 - rot.X33) * 2; // s=4*x
				double s1 = 1.0 / s0;
				
				return new Quaternion(
					s0 * 0.25,
					(rot.X12 + rot.X21) * s1,
					(rot.X13 + rot.X31) * s1,
					(rot.X32 - rot.X23) * s1);
			}
			else if (rot.X22 > rot.X33)
			{
				double s0 = Function.Sqrt(1.0 + rot.X22 - rot.X11 - rot.X33) * 2; // s=4*x
				double s1 = 1.0 / s0;
				
				return new Quaternion(
					(rot.X12 + rot.X21) * s1,
					(s0 * 0.25),
					(rot.X23 + rot.X32) * s1,
					(rot.X13 - rot.X31) * s1);
			}
			else
			{
				double s0 = Function.Sqrt(1.0 + rot.X33 - rot.X11 - rot.X22) * 2; // s = 4 * x
				double s1 = 1.0 / s0;
				
				return new Quaternion(
					(rot.X13 + rot.X31) * s1,
					(rot.X23 + rot.X32) * s1,
					(s0 * 0.25),
					(rot.X21 - rot.X12) * s1);
			}
		}

		// Also known as QuaternionFromOrientation(Quaternion)
		public static Quaternion FromLookRotation(Real3 forward, Real3 upward, Orientation handedness = Orientation.RightHanded)
		{
			// Up is normalized but not re-orthogonalized, so upward should already be
			// perpendicular to forward. If upward is parallel to forward, the side vector is zero.
			Real3 N3, N2, N1;
			N3 = forward.Normalized;
			// The side vector is built so that the columns (right, up, forward) form a proper
			// rotation rather than a reflection.
			if (handedness != Orientation.LeftHanded)
			{
				N1 = Function.ProductCross(upward, forward).Normalized;
				N2 = upward.Normalized;
			}
			else
			{
				N1 = Function.ProductCross(upward, forward).Normalized;
				N2 = upward.Normalized;
			}

			return FromRotationMatrix(Real3x3.FromColumns(N1, N2, N3));
		}

		/// <summary>
		/// Both directions should have unit length, because their dot product is used as the cosine
		/// of the angle between them.
		/// </summary>
		public static Quaternion FromDirections(Real3 startDirection, Real3 endDirection, double epsilon = 1e-6)
		{
			double cosTheta = Function.ProductDot(startDirection, endDirection);

			// Nearly (co)linear vectors
			if (cosTheta > 1 - epsilon)
			{
				return Identity;
			}
			// Nearly (anti)parallel vectors
			else if (cosTheta < epsilon - 1)
			{
				// Opposite directions have no unique rotation axis. A half turn about any axis
				// perpendicular to the start direction is returned.
				Real3 axis = Function.ProductCross(Real3.PositiveX1, startDirection);
				// This cross product vanishes when startDirection lies along ±X, so +Y is used
				// instead.
				if (Function.IsApproxZero(axis, 1e-6))
				{
					axis = Function.ProductCross(new Real3(0, 1, 0), startDirection);
				}
				return Quaternion.FromAxisAngle(axis.Normalized, System.Math.PI);
			}

			// The quaternion (start × end, 1 + cos θ) points along the half-angle rotation, so
			// normalizing it gives the rotation. Example: going from (1, 0, 0) to (0, 1, 0) gives
			// (0, 0, 1, 1), which normalizes to (0, 0, 0.7071, 0.7071).
			return new Quaternion(Function.ProductCross(startDirection, endDirection), 1 + cosTheta)
				.Normalized;
		}

		// Ken Shoemake. "Quaternion calculus and fast animation". 1987
		// Also known as MatrixFromQuaternion(Quaternion)
		public static Real3x3 ToRotationMatrix(Quaternion q)
		{
			// Every entry is quadratic in the components, so a non-unit q gives a rotation matrix
			// scaled by its squared magnitude.
			double m00 = (q.W * q.W) + (q.X * q.X) - (q.Y * q.Y) - (q.Z * q.Z);
			double m01 = 2.0 * ((q.X * q.Y) - (q.W * q.Z));
			double m02 = 2.0 * ((q.W * q.Y) + (q.X * q.Z));

			double m10 = 2.0 * ((q.X * q.Y) + (q.W * q.Z));
			double m11 = (q.W * q.W) - (q.X * q.X) + (q.Y * q.Y) - (q.Z * q.Z);
			double m12 = 2.0 * ((q.Y * q.Z) - (q.W * q.X));

			double m20 = 2.0 * ((q.X * q.Z) - (q.W * q.Y));
			double m21 = 2.0 * ((q.W * q.X) + (q.Y * q.Z));
			double m22 = (q.W * q.W) - (q.X * q.X) - (q.Y * q.Y) + (q.Z * q.Z);

			return new Real3x3(m00, m01, m02, m10, m11, m12, m20, m21, m22);
		}

		// Also known as EulerAnglesFromQuaternion(Quaternion)
		public static Real3 ToEulerAngles(Quaternion q)
		{
			double a0 = 2.0 * ((q.W * q.X) + (q.Y * q.Z));
			double b0 = 1.0 - 2.0 * ((q.X * q.X) + (q.Y * q.Y));

			// The pitch 2·Arctan(a1, b1) − π/2 equals arcsin(2(wy − xz)). For example, a value of
			// 1 gives π/2 and a value of 0 gives 0.
			double a1 = Function.Sqrt(1.0 + 2.0 * ((q.W * q.Y) - (q.X * q.Z)));
			double b1 = Function.Sqrt(1.0 - 2.0 * ((q.W * q.Y) - (q.X * q.Z)));

			double a2 = 2.0 * ((q.W * q.Z) + (q.X * q.Y));
			double b2 = 1.0 - 2.0 * ((q.Y * q.Y) + (q.Z * q.Z));

			return new Real3(
				Function.Arctan(a0, b0),
				2.0 * Function.Arctan(a1, b1) - System.Math.PI / 2,
				Function.Arctan(a2, b2));
		}

		// Also known as Multiply(Quaternion, Vector3)
		public static Real3 Apply(Quaternion q, Real3 v)
		{
			// This rotates v for a unit q. Example: q = (0, 0, 0.7071, 0.7071) and v = (1, 0, 0)
			// give t = (0, 1.4142, 0). Then v + w·t + xyz × t = (1, 0, 0) + (0, 1, 0) + (−1, 0, 0)
			// = (0, 1, 0).
			Real3 t = 2.0 * Function.ProductCross(q.XYZ, v);
			return v + q.W * t + Function.ProductCross(q.XYZ, t);
		}

		#endregion

		#region Methods

		public bool Equals(Quaternion other)
			=> Function.IsEqual(this, other);
		public override bool Equals(object other)
			=> other is Quaternion && Equals((Quaternion) other);

		// a < b only if every component of a is smaller; a > b only if every component is greater.
		public int CompareTo(Quaternion other)
		{
			// A return of 0 does not mean equal. For example, (1, 2, 3, 4) against (2, 1, 5, 5)
			// returns 0, so <= and >= are both true.
			if (X.CompareTo(other.X) == -1 && Y.CompareTo(other.Y) == -1 && Z.CompareTo(other.Z) == -1 && W.CompareTo(other.W) == -1)
			{
				return -1;
			}
			else if (X.CompareTo(other.X) == 1 && Y.CompareTo(other.Y) == 1 && Z.CompareTo(other.Z) == 1 && W.CompareTo(other.W) == 1)
			{
				return 1;
			}

			return 0;
		}

		public int CompareTo(object other)
		{
			if (other is Quaternion)
			{
				return CompareTo((Quaternion) other);
			}
			throw new ArgumentException();
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Unchecked lets the multiply by 397 wrap on overflow. Because the components are
				// mixed in order, swapping two of them changes the hash.
				int hashCode = 1;
				hashCode = (hashCode * 397) ^ X.GetHashCode();
				hashCode = (hashCode * 397) ^ Y.GetHashCode();
				hashCode = (hashCode * 397) ^ Z.GetHashCode();
				hashCode = (hashCode * 397) ^ W.GetHashCode();
				return hashCode;
			}
		}

		public override string ToString()
			=> $"({X:0.##}, {Y:0.##}, {Z:0.##}, {W:0.##})";

		#endregion

		#region Operators

		public static Quaternion operator +(Quaternion q) => q;
		public static Quaternion operator +(Quaternion q1, Quaternion q2) => Function.SumStandard(q1, q2);
		public static Quaternion operator -(Quaternion q) => Function.Negation(q);
		public static Quaternion operator -(Quaternion q1, Quaternion q2) => Function.DifferenceStandard(q1, q2);

		public static Quaternion operator *(double s, Quaternion q) => Function.ProductScalar(s, q);
		public static Quaternion operator *(Quaternion q, double s) => Function.ProductScalar(q, s);
		public static Quaternion operator *(Quaternion q1, Quaternion q2) => Function.ProductHamilton(q1, q2);
		public static Real3 operator *(Quaternion q, Real3 v) => Apply(q, v);

		public static Quaternion operator /(Quaternion q, double s) => Function.QuotientScalar(q, s);
		public static Quaternion operator /(double s, Quaternion q) => Function.QuotientScalar(s, q);

		public static bool operator <(Quaternion q1, Quaternion q2) => q1.CompareTo(q2) < 0;
		public static bool operator >(Quaternion q1, Quaternion q2) => q1.CompareTo(q2) > 0;
		public static bool operator <=(Quaternion q1, Quaternion q2) => q1.CompareTo(q2) <= 0;
		public static bool operator >=(Quaternion q1, Quaternion q2) => q1.CompareTo(q2) >= 0;

		public static bool operator ==(Quaternion q1, Quaternion q2) => q1.Equals(q2);
		public static bool operator !=(Quaternion q1, Quaternion q2) => !q1.Equals(q2);

		#endregion

		#region Serialization

		/// <summary>
		/// Writes 32 bytes in X, Y, Z, W order, which Deserialize must read in the same order.
		/// </summary>
		public static void Serialize(Quaternion instance, BinaryWriter writer)
		{
			writer.Write(instance.X);
			writer.Write(instance.Y);
			writer.Write(instance.Z);
			writer.Write(instance.W);
		}

		public static Quaternion Deserialize(BinaryReader reader)
		{
			double x = reader.ReadDouble();
			double y = reader.ReadDouble();
			double z = reader.ReadDouble();
			double w = reader.ReadDouble();

			return new Quaternion(x, y, z, w);
		}

		#endregion

		#region Constructors

		public Quaternion(Real3 imaginaryPart, double realPart)
		{
			_x = imaginaryPart.X;
			_y = imaginaryPart.Y;
			_z = imaginaryPart.Z;
			_w = realPart;
		}

		public Quaternion(double x, double y, double z, double w)
		{
			_x = x;
			_y = y;
			_z = z;
			_w = w;
		}

		public Quaternion(double[] components)
		{
			// A null array throws NullReferenceException at Length rather than ArgumentException.
			if (components.Length == 4)
			{
				_x = components[0];
				_y = components[1];
				_z = components[2];
				_w = components[3];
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
