/*
 * Rotation handle that turns around a configurable axis by an angle kept in degrees. Writing Axis
 * or Angle triggers UpdateRotation, which rebuilds the global rotation from both values. A primary
 * press on this gizmo's own fragment records a start point on a plane through the hit with Axis as
 * its normal. Each cursor move then projects onto that plane again and adds the signed angle swept
 * since the last point. Any primary release ends the drag. The constructor loads the mesh
 * synchronously from an STL resource.
 */
namespace Ixbera.Main
{
    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;
    using Ixbera.Main.Input;

    public class GizmoTilt : GizmoEntity
    {
        public PropertyReal3 AxisProperty { get; }

        public PropertyReal AngleProperty { get; }

        private bool DraggingActive { get; set; }

        private Real3 DraggingStart { get; set; }

        public Real3 Axis
        {
            get => AxisProperty.Value;
            set => AxisProperty.Value = value;
        }

        public double Angle
        {
            get => AngleProperty.Value;
            set => AngleProperty.Value = value;
        }


        public GizmoTilt() : base()
        {
            var axisProperty = new PropertyReal3() { Caption = "Axis" };
            axisProperty.Value = Real3.PositiveX1;
            AddFeature(AxisProperty = axisProperty);

            var angleProperty = new PropertyReal() { Caption = "Angle" };
            angleProperty.Value = 0d;
            angleProperty.Unit = "deg";
            // Wraps the value into degrees: -30 gives 360 + (-30 % 360) = 330, 725 gives 5, 360
            // gives 0, while -360 gives 360 + 0 = 360.
            angleProperty.Coercion = x => x < 0 ? 360f + (x % 360f) : x % 360f;
            AddFeature(AngleProperty = angleProperty);

            AxisProperty.ValueChanged += HandleAxisChanged;
            AngleProperty.ValueChanged += HandleAngleChanged;

            // Execute then Await blocks the constructor until the STL resource has been read into
            // Mesh.
            var importTask = new LegacyModelImporter().ImportSTLFile(@"Ixbera.Main.Resources\GizmoTilt.stl", Mesh);
            importTask.Execute();
            importTask.Await();

            CustomSurfaceConfig.Tint = new Color(1d, 0d, 1d, 0.1d);
            CustomSurfaceConfig.Clipped = Logical.False;
            CustomSurfaceConfig.Lighting = LightingMode.Unlit;
            CustomSurfaceConfig.Blending = BlendingMode.Opaque;
            CustomSurfaceConfig.RenderLayer = 100;
        }

        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);

            if ((e.Button == Ixbera.Base.Input.MouseButton.Primary) &&
                (e.ScreenFragment.Id == Id))
            {
                // Projects the cursor onto the plane through the hit position with Axis as the
                // normal; the drag only starts if that projection succeeds.
                if (e.HoveredView.FindPlaneProjection(e.ScreenFragment.Position, Axis, e.ScreenPosition, out var projStart))
                {
                    DraggingActive = true;
                    DraggingStart = projStart;
                }
            }
        }

        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);

            // Ends the drag on any primary release, even when the cursor is off the gizmo or no
            // drag was active.
            if ((e.Button == Ixbera.Base.Input.MouseButton.Primary))
            {
                DraggingActive = false;
                DraggingStart = Real3.Zero;
            }
        }

        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            if (DraggingActive &&
                e.HoveredView.FindPlaneProjection(DraggingStart, Axis, e.ScreenPosition, out var projTarget))
            {
                // Vectors run from the gizmo centre to the previous and current plane points; the
                // cross product's dot with Axis sets the sign. With Axis +Z, start (1,0,0) and
                // target (0,1,0), the cross is (0,0,1), the dot is 1, and Angle grows by 90
                // degrees. Resetting DraggingStart makes each move add only its own increment.
                var start = DraggingStart - Transform.GlobalPosition;
                var target = projTarget - Transform.GlobalPosition;
                var angle = Function.Angle(start, target);
                var cross = Function.ProductCross(start, target);
                var dot = Function.ProductDot(Axis, cross);
                var dir = dot < 0f ? -1f : 1f;
                Angle += angle * dir * Constant.RadToDeg;
                DraggingStart = projTarget;
            }
        }

        private void UpdateRotation()
        {
            // Composes the turn that maps +X onto Axis with a turn of Angle degrees about Axis, so
            // Angle 0 leaves the handle just aligned with Axis.
            var initRot = Quaternion.FromDirections(Real3.PositiveX1, Axis, Epsilon.UnitMicro);
            var axisRot = Quaternion.FromAxisAngle(Axis, Angle * Constant.DegToRad);
            Transform.GlobalRotation = axisRot * initRot;
        }

        private void HandleAxisChanged(object sender, ValueChangedArgs<Real3> e)
        {
            UpdateRotation();
        }

        private void HandleAngleChanged(object sender, ValueChangedArgs<double> e)
        {
            UpdateRotation();
        }
    }
}
