/*
 * CameraLocking derives from CameraOrbiting, and each of its three overrides only calls the base
 * method, so rotation, tilt and button presses behave as in CameraOrbiting.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public class CameraLocking : CameraOrbiting
    {
        public override void Rotate(Real2 delta)
        {
            base.Rotate(delta);
        }
        public override void Tilt(double deltaAngle)
        {
            base.Tilt(deltaAngle);
        }

        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);
        }
    }
}
