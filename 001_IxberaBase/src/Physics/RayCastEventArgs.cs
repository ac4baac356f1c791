/*
 * Immutable event data for a ray cast, holding the ray, the collider involved, the position found
 * and whether it counted as a hit, all fixed by the constructor.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public sealed class RayCastEventArgs : EventArgs
    {
        #region Properties - Data

        public WorldRay Ray
        {
            get;
        }
        public WorldCollider Collider
        {
            get;
        }
        public Real3 Position
        {
            get;
        }
        public bool Hit
        {
            get;
        }

        #endregion

        public RayCastEventArgs(WorldRay ray, WorldCollider collider, Real3 position, bool hit)
        {
            this.Ray        = ray;
            this.Collider   = collider;
            this.Position   = position;
            this.Hit        = hit;
        }
    }
}
