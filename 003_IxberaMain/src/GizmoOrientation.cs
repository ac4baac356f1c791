/*
 * Keeps a three-axis orientation gizmo at a fixed spot near the bottom-left of the view and at a
 * constant on-screen size. The constructor creates one child per axis and subscribes to visibility
 * changes. Each change calls Update, which copies the gizmo's visibility into each axis and
 * refreshes its label. Every frame arrange recomputes scale and position from the camera.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Graphics;
namespace Ixbera.Main
{
	public class GizmoOrientation : GizmoEntity
	{
		public GizmoOrientationAxis AxisX
		{
			get;
		}
		public GizmoOrientationAxis AxisY
		{
			get;
		}
		public GizmoOrientationAxis AxisZ
		{
			get;
		}
		public void Update()
		{
			AxisX.Visible = Visible;
			AxisY.Visible = Visible;
			AxisZ.Visible = Visible;
			AxisX.UpdateOverlay();
			AxisY.UpdateOverlay();
			AxisZ.UpdateOverlay();
		}
		protected override void OnFrameArrange(FrameArrangeEventArgs e)
		{
			base.OnFrameArrange(e);
			double zNear = e.View.Camera.NearPlane + 10.0;
			double verticalSize = e.View.Camera.ProjectionMode == CameraProjectionMode.Perspective ? e.View.Camera.GetVerticalSizeAt(zNear) : e.View.Camera.OrthographicSize;
			double horizontalSize = verticalSize * e.View.ScreenResolution.X / e.View.ScreenResolution.Y;
			// Depth just past the near plane; screenScale is the world size of 50 pixels there,
			// e.g. a vertical size of 2 on a 1000-pixel-high screen gives 0.1.
			double screenScale = 50 * verticalSize / e.View.ScreenResolution.Y;
			if (e.View.Camera.ProjectionMode == CameraProjectionMode.Perspective)
			{
				zNear = Function.Max(zNear, zNear * screenScale);
			}
			double originScreenX = 96;
			double originScreenY = 96;
			this.Transform.GlobalScale = new Real3(screenScale, screenScale, screenScale);
			// Offsets from the screen centre to a point 96 pixels in from the left and bottom
			// edges; at 1920 pixels wide the leftward offset is 0.45 of the horizontal size.
			this.Transform.GlobalPosition = e.View.Camera.Transform.GlobalPosition + e.View.Camera.Transform.Forward * zNear + e.View.Camera.Transform.Leftward * (horizontalSize * (0.5 - originScreenX / e.View.ScreenResolution.X)) + e.View.Camera.Transform.Downward * (verticalSize * (0.5 - originScreenY / e.View.ScreenResolution.Y));
		}
		private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e)
		{
			Update();
		}
		public GizmoOrientation(WorkspaceBasis basis)
		{
			AxisX = new GizmoOrientationAxis(Real3.Axis.X1, basis);
			AxisX.Parent = this;
			AxisY = new GizmoOrientationAxis(Real3.Axis.X2, basis);
			AxisY.Parent = this;
			AxisZ = new GizmoOrientationAxis(Real3.Axis.X3, basis);
			AxisZ.Parent = this;
			VisibleProperty.ValueChanged += HandleVisibleChanged;
		}
	}
}
