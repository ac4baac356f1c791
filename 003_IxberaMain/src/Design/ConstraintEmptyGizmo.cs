/*
 * Configures the gizmo of an empty constraint so that nothing is drawn: in the design view both
 * its surface and its wireframe are hidden, and rescaling and billboarding are turned off.
 */
using Ixbera.Base;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    public sealed class ConstraintEmptyGizmo : ConstraintGizmo
    {
        protected override void UpdateSurfaceConfig(
            SurfaceConfig config,
            BasicVisualState state)
        {
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;

            config.Visible = Logical.False;
        }

        protected override void UpdateWireframeConfig(
            WireframeConfig config,
            BasicVisualState state)
        {
            config.Visible = Logical.False;
            config.Billboard = Logical.False;
        }

        public ConstraintEmptyGizmo(ConstraintEmpty constraint) : base(constraint)
        {
        }
    }
}
