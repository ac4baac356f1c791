/*
 * Immutable value type that pairs an origin with a direction and compares by value over both
 * parts. Equality defers to Real3.Equals for each part, and the hash multiplies the origin's hash
 * by 397 and XORs in the direction's hash, so equal rays hash alike.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public struct WorldRay : IEquatable<WorldRay>
    {
        #region Properties - Data

        public Real3 Origin
        {
            get;
        }
        public Real3 Direction
        {
            get;
        }

        #endregion

        #region Public Methods

        public Boolean Equals(WorldRay other)
        {
            return this.Origin.Equals(other.Origin) && this.Direction.Equals(other.Direction);
        }
        public override Boolean Equals(Object other)
        {
            // A boxed ray compares by value; an object of any other type is unequal.
            return other is WorldRay && this.Equals((WorldRay)other);
        }
        public override Int32 GetHashCode()
        {
            // unchecked lets the multiplication wrap instead of throwing in a checked build.
            unchecked { return (Origin.GetHashCode() * 397) ^ Direction.GetHashCode(); }
        }
        /// <summary>
        /// The direction is passed to Line as given, with no normalising here.
        /// </summary>
        public Line ToLine()
        {
            return new Line(Origin, Direction);
        }
        public override String ToString()
        {
            return string.Format("[WorldRay: Origin={0}, Direction={1}]", Origin, Direction);
        }

        public static Boolean operator ==(WorldRay ray1, WorldRay ray2)
        {
            return ray1.Equals(ray2);
        }
        public static Boolean operator !=(WorldRay ray1, WorldRay ray2)
        {
            return !(ray1.Equals(ray2));
        }

        #endregion

        public WorldRay(Real3 origin, Real3 direction)
        {
            this.Origin     = origin;
            this.Direction  = direction;
        }
    }
}
