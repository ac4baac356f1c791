/*
 * Ray test against a triangle mesh given as a sequence of Facet values. Each overload passes every
 * facet to TryIntersectTriangle, a Möller–Trumbore test. The boolean overload stops at the first
 * accepted facet. The distance overloads scan all facets and keep the smallest non-negative t. The
 * sequence is stored as given and enumerated afresh on each call.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public class ColliderMesh : WorldCollider
    {
        /// <summary>
        /// Immutable triangle; the vertex order sets the winding, which changes only the sign of
        /// det in TryIntersectTriangle, since both signs are accepted.
        /// </summary>
        public struct Facet
        {
            private readonly Real3 _v0;
            private readonly Real3 _v1;
            private readonly Real3 _v2;

            public Real3 V0 => _v0;
            public Real3 V1 => _v1;
            public Real3 V2 => _v2;

            public Facet(Real3 v0, Real3 v1, Real3 v2)
            {
                _v0 = v0;
                _v1 = v1;
                _v2 = v2;
            }
        }

        /// <summary>
        /// A null sequence is accepted here; foreach then throws on the first test.
        /// </summary>
        public ColliderMesh(IEnumerable<Facet> facets) => Facets = facets;


        private IEnumerable<Facet> Facets { get; }

        public override bool TryDetectCollision(WorldRay ray)
        {
            foreach (var facet in Facets)
            {
                // The t, u and v results are unused; any accepted facet ends the search.
                if (TryIntersectTriangle(ray, facet, out double t, out double u, out double v))
                {
                    return true;
                }
            }

            return false;
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance)
        {
            // Positive infinity marks that no hit has been found yet; the first accepted t ≥ 0
            // replaces it.
            double t = Double.PositiveInfinity;
            foreach (var facet in Facets)
            {
                if (TryIntersectTriangle(ray, facet, out double tt, out double u, out double v))
                {
                    // A negative tt is a crossing behind the ray origin and is dropped.
                    if (tt >= 0 && tt < t)
                    {
                        t = tt;
                    }
                }
            }

            if (!Double.IsPositiveInfinity(t))
            {
                distance = t;
                return true;
            }
            else
            {
                distance = 0;
                return false;
            }
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance, out Real3 hit)
        {
            double t = Double.PositiveInfinity;
            foreach (var facet in Facets)
            {
                if (TryIntersectTriangle(ray, facet, out double tt, out double u, out double v))
                {
                    if (tt >= 0 && tt < t)
                    {
                        t = tt;
                    }
                }
            }

            if (!Double.IsPositiveInfinity(t))
            {
                distance = t;
                hit = ray.Origin + (ray.Direction * t);
                return true;
            }
            else
            {
                distance = 0;
                hit = Real3.Zero;
                return false;
            }
        }

        private bool TryIntersectTriangle(WorldRay ray, Facet facet, out double t, out double u, out double v)
        {
            // From Wikipedia: https://en.wikipedia.org/wiki/Möller-Trumbore%27s_intersection_algorithm
            
            Real3 edge1 = facet.V1 - facet.V0;
            Real3 edge2 = facet.V2 - facet.V0;
            // pvec = Direction × edge2, and det = edge1·pvec. Its sign tells from which side of
            // the winding the ray arrives. A magnitude near zero means the ray is parallel to the
            // triangle's plane or the triangle is degenerate.
            Real3 pvec = Function.ProductCross(ray.Direction, edge2);
            double det = Function.ProductDot(edge1, pvec);

            var qvec = Real3.Zero;

            double eps = 0.000001;
            if (det > eps)
            {
                var tvec = ray.Origin - facet.V0;
                // u and v stay scaled by det, so the bounds are checked against det without
                // dividing: 0 ≤ u ≤ det, v ≥ 0 and u + v ≤ det.
                u = Function.ProductDot(tvec, pvec);
                if (u < 0 || u > det)
                {
                    t = 0;
                    u = 0;
                    v = 0;
                    return false;
                }

                qvec = Function.ProductCross(tvec, edge1);
                v = Function.ProductDot(ray.Direction, qvec);
                if (v < 0 || u + v > det)
                {
                    t = 0;
                    u = 0;
                    v = 0;
                    return false;
                }
            }
            else if (det < -eps)
            {
                Real3 tvec = ray.Origin - facet.V0;
                u = Function.ProductDot(tvec, pvec);
                // With a negative det every inequality flips: det ≤ u ≤ 0, v ≤ 0 and u + v ≥ det.
                if (u > 0 || u < det)
                {
                    t = 0;
                    u = 0;
                    v = 0;
                    return false;
                }

                qvec = Function.ProductCross(tvec, edge1);
                v = Function.ProductDot(ray.Direction, qvec);
                if ((v > 0) || u + v < det)
                {
                    t = 0;
                    u = 0;
                    v = 0;
                    return false;

                }
            }
            else
            {
                t = 0;
                u = 0;
                v = 0;
                return false;
            }

            // The division happens only for accepted facets and gives barycentric u, v and the ray
            // parameter t. Example: det 2, u 0.5 and v 1 pass (1.5 ≤ 2) and become u 0.25 and v
            // 0.5.
            double inv_det = 1 / det;
            t = Function.ProductDot(edge2, qvec) * inv_det;
            u *= inv_det;
            v *= inv_det;

            return true;
        }

    }
}
