/*
 * Builds each primitive through the modeling menu's action in a new project, sets its sizes, and
 * checks its computed volume, surface area and modulus against closed formulas. For some
 * primitives it also checks the preview mesh, which Mesh copies out of the kernel into arrays so
 * that MeshData can count its parts and sum the volume it encloses.
 */
using System;
using System.Linq;

using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Primitives;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class PrimitiveTests
	{
		[Fact]
		public void CubeOfGivenSizeBuildsPreviewMeshAndMeasures()
		{
			StandIn.Run(() =>
			{
				var cube = Create<Cube>(menu => menu.Cube());

				cube.Diameter = 10.0;

				Assert.Equal(1000.0, cube.SolidVolume, 9);
				Assert.Equal(600.0, cube.SurfaceArea, 9);
				// The modulus is volume over area, scaled here by 0.1: 1000 / 600 × 0.1 ≈ 0.1667.
				Assert.Equal(1000.0 / 600.0 * 0.1, cube.Modulus, 9);

				var mesh = Mesh(cube);
				// Four corners for each of six faces give 24 positions, and two triangles per face
				// give 12 triangles, beside the cube's 12 wireframe edges.
				Assert.Equal(24, mesh.Positions.Length);
				Assert.Equal(12, mesh.Triangles.Length);
				Assert.Equal(12, mesh.Edges.Length);
				Assert.Equal(1000.0, mesh.EnclosedVolume, 6);
			});
		}

		[Fact]
		public void ZeroSizeGivesZeroModulusAndClearsMesh()
		{
			StandIn.Run(() =>
			{
				var cube = Create<Cube>(menu => menu.Cube());

				cube.Diameter = 10.0;
				cube.Diameter = 0.0;

				// A zero size gives a zero modulus rather than 0/0, and the mesh built at size 10
				// is emptied.
				Assert.Equal(0.0, cube.Modulus);
				Assert.Equal(0UL, cube.Data.Mesh.VertexCount);
			});
		}

		[Fact]
		public void OpenCylinderSectorCountsSweepAndCutFaces()
		{
			StandIn.Run(() =>
			{
				var cylinder = Create<Cylinder>(menu => menu.Cylinder());
				cylinder.Radius = 10.0;
				cylinder.Height = 20.0;
				cylinder.Closed = false;
				// Going from 300 to 60 degrees sweeps 120, a third of a turn, so the volume, caps
				// and side all scale by 1/3. The open sector adds two cut rectangles of radius ×
				// height, 10 × 20 each.
				cylinder.Angle = new Real2(300.0, 60.0);

				Assert.Equal(Math.PI * 100.0 * 20.0 / 3.0, cylinder.SolidVolume, 6);
				Assert.Equal((2.0 * Math.PI * 100.0 + 2.0 * Math.PI * 10.0 * 20.0) / 3.0 + 2.0 * 10.0 * 20.0, cylinder.SurfaceArea, 6);

				cylinder.Inverted = true;

				// Inverting takes the other 240 degrees, which is two thirds of the full volume.
				Assert.Equal(Math.PI * 100.0 * 20.0 * 2.0 / 3.0, cylinder.SolidVolume, 6);
			});
		}

		[Fact]
		public void ConeFrustumMeshEnclosesItsVolume()
		{
			StandIn.Run(() =>
			{
				var cone = Create<Cone>(menu => menu.Cone());
				cone.Radius = new Real2(10.0, 5.0);
				cone.Height = 30.0;
				cone.Closed = true;

				// The frustum volume is πh(R² + Rr + r²)/3, and the faceted mesh may be up to 2%
				// off it.
				Assert.Equal(Math.PI * 30.0 * (100.0 + 50.0 + 25.0) / 3.0, cone.SolidVolume, 6);
				Assert.Equal(cone.SolidVolume, Mesh(cone).EnclosedVolume, cone.SolidVolume * 0.02);
			});
		}

		[Fact]
		public void OpenTorusAddsBothEndDiscs()
		{
			StandIn.Run(() =>
			{
				var torus = Create<Torus>(menu => menu.Torus());
				torus.Radius = 15.0;
				torus.Thickness = 5.0;
				torus.Closed = false;
				torus.Angle = new Real2(0.0, 180.0);

				// This is half a torus of ring radius 15 and tube radius 5: π²·15·25 is half of
				// 2π²Rr². The area is half of 4π²Rr plus the two end discs of πr² each.
				Assert.Equal(Math.PI * Math.PI * 15.0 * 25.0, torus.SolidVolume, 6);
				Assert.Equal(2.0 * Math.PI * Math.PI * 15.0 * 5.0 + 2.0 * Math.PI * 25.0, torus.SurfaceArea, 6);
			});
		}

		[Fact]
		public void SphericalEllipsoidIntegratesAreaAndCutFaces()
		{
			StandIn.Run(() =>
			{
				var ellipsoid = Create<Ellipsoid>(menu => menu.Ellipsoid());
				ellipsoid.Semidiameter = new Real3(2.0, 2.0, 2.0);
				ellipsoid.Closed = true;

				Assert.Equal(32.0 * Math.PI / 3.0, ellipsoid.SolidVolume, 6);
				// For a sphere of radius 2, the volume is 4πr³/3 = 32π/3 and the area is 4πr² =
				// 16π; the area is checked to four places only.
				Assert.Equal(16.0 * Math.PI, ellipsoid.SurfaceArea, 4);

				ellipsoid.Closed = false;
				ellipsoid.Angle = new Real2(0.0, 180.0);

				// The half from 0 to 180 halves the volume, and the area becomes the hemisphere's
				// 8π plus its cut disc of 4π.
				Assert.Equal(16.0 * Math.PI / 3.0, ellipsoid.SolidVolume, 6);
				Assert.Equal(8.0 * Math.PI + 4.0 * Math.PI, ellipsoid.SurfaceArea, 4);
			});
		}

		#region Helpers

		/// <summary>
		/// Builds a primitive with the modeling menu's action (below its licence gate) in a new
		/// project, on the program's modeling kernel and data provider.
		/// </summary>
		private static T Create<T>(Action<MenuModeling> command) where T : Primitive
		{
			var project = Project.CreateNew();
			command(project.ModelingMenu);
			// Last picks the primitive the action just added.
			return project.Data.Models.OfType<T>().Last();
		}

		private static MeshData Mesh(Primitive primitive)
		{
			var mesh = primitive.Data.Mesh;
			// Copies positions, wireframe edges and surface triangles out of the kernel mesh by
			// index.
			return new MeshData(
				Enumerable.Range(0, (int)mesh.VertexCount).Select(i => mesh.GetVertexPosition((ulong)i)).ToArray(),
				Enumerable.Range(0, (int)mesh.WireframeEdgeCount).Select(i => mesh.GetWireframeEdge((ulong)i)).ToArray(),
				Enumerable.Range(0, (int)mesh.SurfaceTriangleCount).Select(i => mesh.GetSurfaceTriangle((ulong)i)).ToArray());
		}

		private sealed class MeshData
		{
			public Real3[] Positions { get; }
			public Natural2[] Edges { get; }
			public Natural3[] Triangles { get; }

			public double EnclosedVolume
			{
				get
				{
					double volume = 0.0;
					foreach (var t in Triangles)
						volume += Function.ProductDot(Positions[t.N1], Function.ProductCross(Positions[t.N2], Positions[t.N3])) / 6.0;
					return volume;
				}
			}

			public MeshData(Real3[] positions, Natural2[] edges, Natural3[] triangles)
			{
				Positions = positions;
				Edges = edges;
				Triangles = triangles;
			}
		}

		#endregion
	}
}
