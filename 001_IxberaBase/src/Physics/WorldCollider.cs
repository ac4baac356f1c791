/*
 * Abstract collision test against a WorldRay, in three overloads that can also report the distance
 * and the hit point.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public abstract class WorldCollider
    {
        public abstract Boolean TryDetectCollision(WorldRay ray);
        public abstract Boolean TryDetectCollision(WorldRay ray, out Double distance);
        public abstract Boolean TryDetectCollision(WorldRay ray, out Double distance, out Real3 hit);
    }
}
