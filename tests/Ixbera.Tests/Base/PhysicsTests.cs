/*
 * Checks ray casts against the physics colliders: a two-triangle mesh square, spheres, a bounded
 * plane patch, a cylinder and the axis-aligned box slab test. Each case calls TryDetectCollision
 * or Algorithm.RayCast and compares the reported distance and hit point with values worked out by
 * hand. The shared Ray runs along +z with a unit direction, so each expected distance is the hit
 * surface's z minus the ray's z.
 */
using System.Linq;

using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Algorithm = Ixbera.Base.Math.Algorithm;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class PhysicsTests
	{
		private static readonly WorldRay Ray = new WorldRay(new Real3(0.2, 0.1, 0), new Real3(0, 0, 1));

		/// <summary>
		/// Builds a 2 by 2 square spanning -1..1 in x and y at height z, as two triangles sharing
		/// the diagonal a–c.
		/// </summary>
		private static ColliderMesh Square(double z)
		{
			var a = new Real3(-1, -1, z);
			var b = new Real3(1, -1, z);
			var c = new Real3(1, 1, z);
			var d = new Real3(-1, 1, z);
			return new ColliderMesh(new[] { new ColliderMesh.Facet(a, b, c), new ColliderMesh.Facet(a, c, d) });
		}

		/// <summary>
		/// Requires a hit, then checks its distance to 9 decimal places and its point within 1e-9;
		/// the point's text is the failure message.
		/// </summary>
		private static void AssertHit(WorldCollider collider, WorldRay ray, double distance, Real3 hit)
		{
			Assert.True(collider.TryDetectCollision(ray, out double d, out Real3 h));
			Assert.Equal(distance, d, 9);
			Assert.True(Function.IsApproxEqual(hit, h, 1e-9), h.ToString());
		}

		[Fact]
		public void RayCastReportsTheNearestHitOfTheColliders()
		{
			var mesh = Square(2);
			var sphere = new ColliderSphere { Center = new Real3(0.2, 0.1, 6), Radius = 1 };
			// This sphere spans z -5..-3, wholly behind the ray's origin, so it reports no hit.
			var sphereBehind = new ColliderSphere { Center = new Real3(0, 0, -4), Radius = 1 };
			// The bounds centre (3,3) keeps the ray's crossing point (0.2,0.1,1) outside x
			// 2.5..3.5, so the plane misses until its bounds are moved.
			var plane = new ColliderPlaneBounded
			{
				Position = new Real3(0, 0, 1),
				Normal = new Real3(0, 0, 1),
				Bounds = AlignedBox.FromCenterSize(new Real3(3, 3, 1), new Real3(1, 1, 0.1)),
			};
			WorldCollider[] colliders = { sphere, sphereBehind, plane, mesh };

			AssertHit(mesh, Ray, 2, new Real3(0.2, 0.1, 2));
			AssertHit(sphere, Ray, 5, new Real3(0.2, 0.1, 5));
			Assert.False(sphereBehind.TryDetectCollision(Ray, out double _));
			Assert.False(plane.TryDetectCollision(Ray));

			// Only the mesh (distance 2) and the sphere (distance 5) hit, so sorting by distance
			// puts the mesh first.
			var nearest = colliders
				.Select(c => (Collider: c, Hit: c.TryDetectCollision(Ray, out double d), Distance: d))
				.Where(r => r.Hit)
				.OrderBy(r => r.Distance)
				.First();
			Assert.Same(mesh, nearest.Collider);

			// From inside, the sphere reports its exit point; the plane patch hits once its box holds the point.
			AssertHit(sphere, new WorldRay(new Real3(0.2, 0.1, 6), new Real3(0, 0, 1)), 1, new Real3(0.2, 0.1, 7));
			plane.Bounds = AlignedBox.FromCenterSize(new Real3(0, 0, 1), new Real3(1, 1, 0.1));
			AssertHit(plane, Ray, 1, new Real3(0.2, 0.1, 1));
		}

		[Fact]
		public void MeshHitsTriangleFromBothSidesAndMissesParallelOrOutside()
		{
			var mesh = Square(2);

			// Reversed direction flips the sign of the determinant.
			AssertHit(mesh, new WorldRay(new Real3(0.5, -0.5, 5), new Real3(0, 0, -1)), 3, new Real3(0.5, -0.5, 2));
			// A ray along x at z 0 never reaches the square at z 2.
			Assert.False(mesh.TryDetectCollision(new WorldRay(new Real3(0, 0, 0), new Real3(1, 0, 0)), out double _));
			Assert.False(mesh.TryDetectCollision(new WorldRay(new Real3(1.5, 0, 0), new Real3(0, 0, 1)), out double _));
			Assert.False(mesh.TryDetectCollision(new WorldRay(new Real3(0, 0, 3), new Real3(0, 0, 1)), out double _));
		}

		[Fact]
		public void CylinderReportsWhereTheRayEntersThroughSideOrCap()
		{
			var cylinder = new ColliderCylinder { Head = new Real3(0, 0, 0), Tail = new Real3(0, 0, 2), Radius = 1 };

			AssertHit(cylinder, new WorldRay(new Real3(-5, 0, 1), new Real3(1, 0, 0)), 4, new Real3(-1, 0, 1));
			AssertHit(cylinder, new WorldRay(new Real3(0.5, 0, 5), new Real3(0, 0, -1)), 3, new Real3(0.5, 0, 2));
			// Through the cap and out of the side, its closest approach to the axis lying above the cap.
			AssertHit(cylinder, new WorldRay(new Real3(0, 0, 2.5), new Real3(1, 0, -1).Normalized), System.Math.Sqrt(0.5), new Real3(0.5, 0, 2));
		}

		[Fact]
		public void RayBoxSlabTestHandlesHitInsideBehindAndMiss()
		{
			var box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));

			Assert.True(Algorithm.RayCast(box, new WorldRay(new Real3(0.5, 0.5, -1), new Real3(0, 0, 1)), Epsilon.UnitMicro, out double d));
			Assert.Equal(1, d, 9);
			Assert.True(Algorithm.RayCast(box, new WorldRay(new Real3(0.5, 0.5, 0.5), new Real3(1, 0, 0)), Epsilon.UnitMicro, out d));
			Assert.Equal(0, d);
			// The ray starts above the box and moves away from it, so the box lies behind it.
			Assert.False(Algorithm.RayCast(box, new WorldRay(new Real3(0.5, 0.5, 2), new Real3(0, 0, 1)), Epsilon.UnitMicro, out d));
			Assert.False(Algorithm.RayCast(box, new WorldRay(new Real3(2, 0.5, -1), new Real3(0, 0, 1)), Epsilon.UnitMicro, out d));
		}
	}
}
