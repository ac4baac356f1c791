/*
 * Shows a translucent triangle spanned by three measuring nodes and holds a frame that maps a
 * local XY plane onto the plane of those nodes. The constructor checks the nodes and rejects
 * degenerate positions. It then takes Normal from the edge cross product and Support from node 1,
 * and computes Matrix and InvertedMatrix from the two. It sets the render configs and builds a
 * one-triangle mesh last. Update rebuilds the mesh from the nodes' current positions, but Normal,
 * Support and both matrices keep their construction-time values.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
	public sealed class MeasuringPlane : GizmoEntity
	{
		/// <summary>
		/// Raw cross product of the two edges from Node1; for nodes (0,0,0), (2,0,0), (0,3,0) it is
		/// (0,0,6).
		/// </summary>
		public Real3 Normal { get; }
		public Real3 Support { get; }
		
		/// <summary>
		/// Maps points of the local XY plane to global space; InvertedMatrix maps them back.
		/// </summary>
		public Real4x4 Matrix { get; }
		public Real4x4 InvertedMatrix { get; }

		public MeasuringNode Node1 { get; }
		public MeasuringNode Node2 { get; }
		public MeasuringNode Node3 { get; }

		/// <summary>
		/// Re-reads node positions only; Normal is not recomputed here.
		/// </summary>
		public void Update()
		{
			UpdateMesh();
		}

		/// <summary>
		/// Faces are filled with culling off, so the triangle shows from both sides in every
		/// ViewMode.
		/// </summary>
		private void CreateSurfaceConfig()
		{
			foreach (var key in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
			{
				var config = GetSurfaceConfig(key);
				config.Tint = new Color(0, 1, 0, 0.2);
				config.Graticule = Logical.True;
				config.Pointer = Logical.False;
				config.Clipped = Logical.False;
				config.PlaneProjection = Logical.True;
				config.Bounding = BoundingMode.Global;
				config.Visible = Logical.True;
				config.Mapping = MappingMode.None;
				config.Rescaling = Logical.False;
				config.Filling = FillingMode.Faces;
				config.Culling = CullingMode.None;
				config.Blending = BlendingMode.Translucent;
				config.Lighting = LightingMode.BlinnPhong;
				config.RenderLayer = 0;
			}
		}

		private void CreateWireframeConfig()
		{
			foreach (var key in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
			{
				var config = GetWireframeConfig(key);
				config.Tint = Color.Clear;
				config.Thickness = 1;
				config.Clipped = Logical.False;
				config.Bounding = BoundingMode.Global;
				config.Visible = Logical.False;
				config.Blending = BlendingMode.Opaque;
				config.RenderLayer = 0;
			}
		}

		private void UpdateMesh()
		{
			if (Mesh == null)
			{
				return;
			}

			// A single facet needs three vertices, which matches the three node positions below.
			const ulong numberOfFacets = 1;
			const ulong numberOfVertices = numberOfFacets * 3;

			var positions = new[] { Node1.Position, Node2.Position, Node3.Position };
			var normals = new[] { Normal, Normal, Normal };
			// Indices into positions, in the order Node1, Node2, Node3.
			var triangles = new[] { new Natural3(0, 1, 2) };

			Mesh.SetSurfaceData(numberOfVertices, numberOfFacets, positions, normals, triangles);
		}

		private void UpdateRenderConfig()
		{
			CreateSurfaceConfig();
			CreateWireframeConfig();
		}

		private Real4x4 FindXYTransform()
		{
			var z = Normal;
			// X is built perpendicular to the normal by crossing it with an axis; the fallback
			// axis covers the case noted below.
			var x = Function.ProductCross(Real3.PositiveX2, z);
			if (x.IsApproxZero) //X2 and normal are collinear
			{
				x = Function.ProductCross(Real3.PositiveX3, z);
			}
			x = x.Normalized;
			// Crossing X with Z gives the remaining axis, so X, Y and Z form the rotation's
			// columns.
			var y = Function.ProductCross(x, z).Normalized; //Y is perpendicular to X and Z

			var scale = Real3.One;

			//Matrix transforming a point in the local XY plane to global frame
			var rotation = Real3x3.FromColumns(x, y, z);
			var position = Support;

			// Unit scale, rotation by the frame's columns, then translation to Support.
			return Real4x4.AffineTransformation(scale, rotation, position);
		}

		/////////////////////// //EVENT HANDLER ///////////////////////
		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
		}

		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
		}

		protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
		}

		/////////////////////// PARAMETER HANDLER ///////////////////////
		private void HandlePlaneParameterChanged(object sender, ValueChangedArgs<Real3> e)
		{
			UpdateMesh();
		}

		private void HandleVisualParametersChanged(object sender, EventArgs e)
		{
			UpdateRenderConfig();
		}

		/////////////////////// CONSTRUCTORS ///////////////////////

		public MeasuringPlane(MeasuringNode node1, MeasuringNode node2, MeasuringNode node3)
		{
			if (node1 == null || node2 == null || node3 == null)
			{
				throw new ArgumentException("Nodes cannot be null.");
			}

			Node1 = node1;
			Node2 = node2;
			Node3 = node3;

			var first = node2.Position - node1.Position;
			var second = node3.Position - node1.Position;

			var normal = Function.ProductCross(first, second);
			// Collinear or coincident nodes give a zero cross product, for example (0,0,0),
			// (1,0,0), (2,0,0) gives (0,0,0). Non-finite positions fail IsValid, and both cases
			// throw.
			if (normal.IsApproxZero || !normal.IsValid)
			{
				throw new ArgumentException("Invalid node positions.");
			}
			Normal = normal;
			Support = node1.Position;

			// Must follow the Normal and Support assignments because FindXYTransform reads both.
			Matrix = FindXYTransform();
			InvertedMatrix = Matrix.Inverted;

			CreateSurfaceConfig();
			CreateWireframeConfig();

			UpdateMesh();
		}
	}
}
