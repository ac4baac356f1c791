/*
 * Shared mouse handling for the cylinder's surfaces. A left press on this entity's own screen
 * fragment starts a drag at the picked 3D point. Each cursor move then either translates the whole
 * cylinder while Caps Lock is down or calls the subclass's DragSurface, and the returned point
 * becomes the next drag start.
 */
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main.Engine
{
    public abstract class ClippingCylinderSurface : ClippingEntity
    {
        private bool DraggingActive { get; set; }

        private Real3 DraggingStart { get; set; }

        protected abstract Real3 DragSurface(MouseCursorEventArgs e, Real3 draggingStart);

        protected Real3 MoveObject(MouseCursorEventArgs e)
        {

            var endPosition = Real3.Zero;
            // Projecting onto the plane through the drag start, facing the camera, moves the
            // cylinder by exactly the cursor's displacement since the previous drag point.
            if (e.HoveredView.FindPlaneProjection(DraggingStart, e.HoveredView.Camera.Transform.Forward, e.ScreenPosition, out endPosition))
            {
                if ((Parent is ClippingCylinder cylinder))
                {
                    cylinder.Transform.GlobalPosition += (endPosition - DraggingStart);
                }
            }
            return endPosition;
        }

        protected override void OnMouseButtonPressed(Ixbera.Main.Input.MouseButtonEventArgs e)
        {
            if (e.Button is MouseButton.Left)
            {
                // Only a press on this entity's own fragment starts a drag. The release handler
                // does not check the fragment, so a left release anywhere ends the drag.
                if (e.ScreenFragment.Id == Id)
                {
                    DraggingActive = true;
                    DraggingStart = e.ScreenFragment.Position;
                };
            }
        }
        protected override void OnMouseButtonReleased(Ixbera.Main.Input.MouseButtonEventArgs e)
        {
            if (e.Button is MouseButton.Left)
            {
                DraggingActive = false;
                DraggingStart = Real3.Zero;
            }
        }

        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            if (DraggingActive)
            {

                var endPosition = Real3.Zero;

                // With Caps Lock held down, dragging moves the whole volume instead of reshaping
                // it.
                if (e.HoveredView.Keyboard.GetState(KeyCode.CapsLock) is KeyState.Down)
                {
                    endPosition = MoveObject(e);
                }
                else
                {

                    endPosition = DragSurface(e, DraggingStart);
                }
                // Storing the returned point makes each move relative to the previous one; a
                // subclass that returns draggingStart keeps the reference point fixed.
                DraggingStart = endPosition;
            }
        }
    }
}
