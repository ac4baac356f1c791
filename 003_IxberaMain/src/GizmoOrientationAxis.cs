/*
 * Draws one colored arm of the orientation gizmo with a text label. The constructor loads the
 * arm's STL mesh and waits for the import, adds a black overlay 1.5 units out along the axis and
 * sets its text. It then applies the same visible, back-face-culled surface and wireframe settings
 * to thirteen view modes. UpdateOverlay runs again whenever the parent gizmo's visibility changes.
 * It picks an empty label, the axis's view direction, its short letter or its enum name according
 * to the basis labeling mode.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Wf = Ixbera.Main.Engine.WireframeConfig;
using Sf = Ixbera.Main.Engine.SurfaceConfig;
namespace Ixbera.Main
{
	public sealed class GizmoOrientationAxis : GizmoEntity
	{
		/// <summary>
		/// Resource path of the arm's mesh; any axis other than X1, X2 or X3 yields an empty path.
		/// </summary>
		private string ModelFilepath
		{
			get
			{
				switch (Axis)
				{
				case Real3.Axis.X1:
					return "Ixbera.Main.Resources\\GizmoOrientationX.stl";
				case Real3.Axis.X2:
					return "Ixbera.Main.Resources\\GizmoOrientationY.stl";
				case Real3.Axis.X3:
					return "Ixbera.Main.Resources\\GizmoOrientationZ.stl";
				}
				return string.Empty;
			}
		}
		/// <summary>
		/// Red, green and blue for X1, X2 and X3, used as both surface and wireframe tint.
		/// </summary>
		private Color Tint
		{
			get
			{
				switch (Axis)
				{
				case Real3.Axis.X1:
					return Color.Red;
				case Real3.Axis.X2:
					return Color.Green;
				case Real3.Axis.X3:
					return Color.Blue;
				}
				return Color.Clear;
			}
		}
		private Real3.Axis Axis
		{
			get;
		}
		private OverlayText Overlay
		{
			get;
		}
		private WorkspaceBasis Basis
		{
			get;
		}
		private void CreateSurfaceConfig()
		{
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Sample));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Model));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Design));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Sculpting));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Projection));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Isosurface));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Custom));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.CompositeIsosurface));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.CompositeProjection));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingDirectionAngle));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingPlaneAngle));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingPlaneOverview));
			SetSurfaceConfig(GetSurfaceConfig(ViewMode.Discretization));
		}
		private void CreateWireframeConfig()
		{
			SetWireframeConfig(GetWireframeConfig(ViewMode.Sample));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Model));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Design));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Sculpting));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Projection));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Isosurface));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Custom));
			SetWireframeConfig(GetWireframeConfig(ViewMode.CompositeIsosurface));
			SetWireframeConfig(GetWireframeConfig(ViewMode.CompositeProjection));
			SetWireframeConfig(GetWireframeConfig(ViewMode.DemoldingDirectionAngle));
			SetWireframeConfig(GetWireframeConfig(ViewMode.DemoldingPlaneAngle));
			SetWireframeConfig(GetWireframeConfig(ViewMode.DemoldingPlaneOverview));
			SetWireframeConfig(GetWireframeConfig(ViewMode.Discretization));
		}
		/// <summary>
		/// Unlike the locator, arm surfaces are visible, not rescaled and back-face culled, on
		/// render layer 100.
		/// </summary>
		private void SetSurfaceConfig(Sf config)
		{
			config.Tint = Tint;
			config.Graticule = Logical.False;
			config.Pointer = Logical.False;
			config.Clipped = Logical.False;
			config.Bounding = BoundingMode.None;
			config.Visible = Logical.True;
			config.Mapping = MappingMode.None;
			config.Rescaling = Logical.False;
			config.Filling = FillingMode.Faces;
			config.Culling = CullingMode.BackFaces;
			config.Blending = BlendingMode.Opaque;
			config.Lighting = LightingMode.Unlit;
			config.RenderLayer = 100ul;
			config.PlaneProjection = Logical.False;
		}
		private void SetWireframeConfig(Wf config)
		{
			config.Tint = Tint;
			config.Thickness = 1.0;
			config.Clipped = Logical.False;
			config.Bounding = BoundingMode.None;
			config.Visible = Logical.True;
			config.Blending = BlendingMode.Opaque;
			config.RenderLayer = 100ul;
		}
		/// <summary>
		/// Short letter shown in Technical labeling; null for any other axis.
		/// </summary>
		private string GetAxisName()
		{
			switch (Axis)
			{
			case Real3.Axis.X1:
				return "X";
			case Real3.Axis.X2:
				return "Y";
			case Real3.Axis.X3:
				return "Z";
			}
			return null;
		}
		/// <summary>
		/// Maps the axis's unit vector through the basis inverse matrix and names the result only
		/// when it matches one of the six signed unit axes within 1e-6. A result of (0, 0, 1) reads
		/// "Upward", while a tilted direction gives an empty label.
		/// </summary>
		private string GetAxisDirection()
		{
			var direction = Function.TransformPosition(Basis.InverseMatrix, Real3.FromAxis(Axis));
			if (Function.IsApproxEqual(Real3.NegativeX1, direction, 1e-06))
			{
				return "Leftward";
			}
			if (Function.IsApproxEqual(Real3.PositiveX1, direction, 1e-06))
			{
				return "Rightward";
			}
			if (Function.IsApproxEqual(Real3.NegativeX2, direction, 1e-06))
			{
				return "Backward";
			}
			if (Function.IsApproxEqual(Real3.PositiveX2, direction, 1e-06))
			{
				return "Forward";
			}
			if (Function.IsApproxEqual(Real3.NegativeX3, direction, 1e-06))
			{
				return "Downward";
			}
			if (Function.IsApproxEqual(Real3.PositiveX3, direction, 1e-06))
			{
				return "Upward";
			}
			return string.Empty;
		}
		/// <summary>
		/// Overlay visibility copies the arm's own, so Visible must be set first, as
		/// GizmoOrientation.Update does.
		/// </summary>
		public void UpdateOverlay()
		{
			Overlay.Visible = Visible;
			switch (Basis.GizmoLabeling)
			{
			case GizmoBasisLabeling.None:
				Overlay.Text = string.Empty;
				return;
			case GizmoBasisLabeling.Visual:
				Overlay.Text = GetAxisDirection();
				return;
			case GizmoBasisLabeling.Technical:
				Overlay.Text = GetAxisName();
				return;
			case GizmoBasisLabeling.Mathematical:
				// Mathematical uses the enum member name, which can differ from the short name in
				// Technical mode.
				Overlay.Text = Axis.ToString();
				return;
			}
		}
		public GizmoOrientationAxis(Real3.Axis axis, WorkspaceBasis basis)
		{
			Axis = axis;
			Basis = basis;
			var importer = new LegacyModelImporter();
			// Execute then Await blocks until the STL data is loaded into Mesh, before the overlay
			// and configs are set up.
			var importTask = importer.ImportSTLFile(ModelFilepath, Mesh);
			importTask.Execute();
			importTask.Await();
			this.Overlay = new OverlayText();
			Overlay.Foreground = Color.Black;
			Overlay.Parent = this;
			Overlay.Transform.LocalPosition += Real3.FromAxis(Axis) * 1.5;
			Overlay.Margin = Real4.One * 5.0;
			UpdateOverlay();
			CreateSurfaceConfig();
			CreateWireframeConfig();
		}
	}
}
