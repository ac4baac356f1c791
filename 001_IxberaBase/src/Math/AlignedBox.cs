using System;

namespace Ixbera.Base.Math 
{
    /// <summary>
    /// Immutable axis-aligned box, given by its lower corner Min and upper corner Max.
    /// </summary>
    public struct AlignedBox : IEquatable<AlignedBox> 
    {
        #region Fields

        private readonly Real3 _min, _max;

        #endregion

        #region Properties

        public Real3 Min => _min;
        public Real3 Max => _max;
        public Real3 Center => (_min + _max) * 0.5;
        public Real3 Size => _max - _min;
        /// <summary>
        /// Half the size along each axis.
        /// </summary>
        public Real3 Extents => Size * 0.5;
        public double Diagonal => Size.Magnitude;
        public double Volume => Size.ComponentProduct;
        /// <summary>
        /// False for Empty and for any box with a Min component above the matching Max component.
        /// </summary>
        public bool IsValid => _min.X1 <= _max.X1 && _min.X2 <= _max.X2 && _min.X3 <= _max.X3;

        /// <summary>
        /// True when the box has a positive size along every axis.
        /// </summary>
        public bool IsPositive => _min.X1 < _max.X1 && _min.X2 < _max.X2 && _min.X3 < _max.X3;

        #endregion

        #region Static Properties

        public static AlignedBox Zero => new AlignedBox(Real3.Zero, Real3.Zero);
        /// <summary>
        /// Min is the largest and Max the smallest value, so a union with Empty gives the other box.
        /// </summary>
        public static AlignedBox Empty => new AlignedBox(Real3.MaxValue, Real3.MinValue);
        public static AlignedBox All => new AlignedBox(Real3.MinValue, Real3.MaxValue);
        public static AlignedBox UnitCube => new AlignedBox(Real3.Zero, Real3.One);
        public static AlignedBox CentralUnitCube => new AlignedBox(-Real3.Half, Real3.Half);

        #endregion

        #region Public Methods

        /// <summary>
        /// Bounds included.
        /// </summary>
        public bool Contains(Real3 v) =>
            _min.X1 <= v.X1 && v.X1 <= _max.X1 && _min.X2 <= v.X2 && v.X2 <= _max.X2 && _min.X3 <= v.X3 && v.X3 <= _max.X3;

        /// <summary>
        /// True when the boxes overlap or touch.
        /// </summary>
        public bool Intersects(AlignedBox other) =>
            _min.X1 <= other._max.X1 && other._min.X1 <= _max.X1 && _min.X2 <= other._max.X2 && other._min.X2 <= _max.X2 && _min.X3 <= other._max.X3 && other._min.X3 <= _max.X3;

        #endregion

        #region IEquatable<AlignedBox> Methods

        public bool Equals(AlignedBox other) =>
            _min == other._min && _max == other._max;

        public override bool Equals(object other) =>
            other is AlignedBox value && Equals(value);

        public override int GetHashCode() =>
            unchecked(((1 * 397) ^ _min.GetHashCode()) * 397 ^ _max.GetHashCode());

        public override string ToString() =>
            string.Format("[ {0} - {1} ]", _min, _max);

        #endregion

        #region Factories

        public static AlignedBox FromLimits(Real3 min, Real3 max) =>
            new AlignedBox(min, max);

        public static AlignedBox FromCenterSize(Real3 center, Real3 size) =>
            new AlignedBox(center - size * 0.5, center + size * 0.5);

        public static AlignedBox FromCenterExtents(Real3 center, Real3 extents) =>
            new AlignedBox(center - extents, center + extents);

        /// <summary>
        /// Bounds of the eight transformed corners. Empty (or any invalid box) stays Empty.
        /// </summary>
        public static AlignedBox Transformation(AlignedBox box, Real4x4 transform) {
            if (!box.IsValid)
                return Empty;

            AlignedBox result = Empty;

            for (int i = 0; i < 8; i++) {
                Real3 corner = new Real3(
                        (i & 1) == 0 ? box.Min.X1 : box.Max.X1,
                        (i & 2) == 0 ? box.Min.X2 : box.Max.X2,
                        (i & 4) == 0 ? box.Min.X3 : box.Max.X3);
                Real3 p = Function.TransformPosition(transform, corner);

                result = new AlignedBox(Function.Min(result.Min, p), Function.Max(result.Max, p));
            }

            return result;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Union: the smallest box holding both.
        /// </summary>
        public static AlignedBox operator | (AlignedBox b1, AlignedBox b2) =>
            new AlignedBox(Function.Min(b1.Min, b2.Min), Function.Max(b1.Max, b2.Max));

        /// <summary>
        /// Grows the box to hold the point.
        /// </summary>
        public static AlignedBox operator | (AlignedBox b, Real3 v) =>
            new AlignedBox(Function.Min(b.Min, v), Function.Max(b.Max, v));

        /// <summary>
        /// Scales both corners about the origin.
        /// </summary>
        public static AlignedBox operator * (AlignedBox b, double x) =>
            new AlignedBox(b.Min * x, b.Max * x);

        public static bool operator == (AlignedBox b1, AlignedBox b2) =>
            b1.Equals(b2);
        
        public static bool operator != (AlignedBox b1, AlignedBox b2) =>
            !b1.Equals(b2);

        #endregion

        #region Constructors

        public AlignedBox(Real3 min, Real3 max) {
            _min = min;
            _max = max;
        }

        #endregion
    }
}
