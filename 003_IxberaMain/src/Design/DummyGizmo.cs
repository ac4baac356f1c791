/*
 * Wireframe-only gizmo for a Subdomain component: showing the component's entity dialog is its
 * interaction. The gizmo starts faint and re-applies its Design-view render configs whenever its
 * visual state changes. Selected and active states reuse the idle wireframe settings through a
 * recursive call.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Physics;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// A special gizmo for a component.
    /// </summary>
    public sealed class DummyGizmo : BasicGizmo
    {
        //  PROPERTIES

        public ColliderMesh Collider { get; set; }

        /// <summary>
        /// The component set at construction is what OnInteract opens.
        /// </summary>
        public Subdomain ComponentReference { get; }

        /// <summary>
        /// Updates the surface and wireframe configs to reflect changes
        /// to the visual state and other factors.
        /// </summary>
        private void UpdateRenderConfig()
        {
            //  Update the surface config:

            var surfaceConfig = GetSurfaceConfig(ViewMode.Design);

            // Only the Design view mode's configs are updated here.
            UpdateSurfaceConfig(surfaceConfig, VisualState);

            //  Update the wireframe config:

            var wireframeConfig = GetWireframeConfig(ViewMode.Design);

            // The wireframe config is computed from the current VisualState each time this runs.
            UpdateWireframeConfig(wireframeConfig, VisualState);
        }

        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            // The surface stays hidden and never rescales or billboards, whatever the state.
            config.Visible = Logical.False;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
        }

        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:

                    // Idle wireframes use translucent blending at a 0.8 last component, while
                    // hovered and pushed switch to opaque at 1.
                    config.Tint = Color.FromHSL(0, 0.5, 0.5, 0.8);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.IdleHovered:

                    config.Tint = Color.FromHSL(0, 0.5, 0.8, 1);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.IdlePushed:

                    config.Tint = Color.FromHSL(0, 0.5, 0.2, 1);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.ActiveBase:

                    // The active and selected states below delegate to the matching idle state;
                    // the recursive call also applies the trailing settings, which then run again
                    // here.
                    UpdateWireframeConfig(config, BasicVisualState.IdleBase);
                    break;

                case BasicVisualState.ActiveHovered:

                    UpdateWireframeConfig(config, BasicVisualState.IdleHovered);
                    break;

                case BasicVisualState.ActivePushed:

                    UpdateWireframeConfig(config, BasicVisualState.IdlePushed);
                    break;

                case BasicVisualState.SelectedBase:

                    UpdateWireframeConfig(config, BasicVisualState.IdleBase);
                    break;

                case BasicVisualState.SelectedHovered:

                    UpdateWireframeConfig(config, BasicVisualState.IdleHovered);
                    break;

                case BasicVisualState.SelectedPushed:

                    UpdateWireframeConfig(config, BasicVisualState.IdlePushed);
                    break;

                case BasicVisualState.GeneralFaint:

                    // Faint uses zero saturation and is the only state apart from IdleBase that
                    // blends translucently.
                    config.Tint = Color.FromHSL(0, 0, 0.5, 0.5);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.GeneralHidden:

                    config.Tint = Color.Clear;
                    config.Thickness = 1;
                    config.Visible = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.ShadowCopy:

                    // ShadowCopy is rejected outright, and values outside the enum throw
                    // ArgumentOutOfRangeException.
                    throw new NotSupportedException();

                default:

                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // Unlike ConstraintPointGizmo, this gizmo uses no bounding and no billboard.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }

        //  CONSTRUCTORS

        public DummyGizmo(Subdomain component)
        {
            // The component is stored before the first render update.
            ComponentReference = component;

            //  Subscribe to events:

            VisualStateProperty.ValueChanged += HandleVisualStateChanged;

            //  Perform first-run initialization:

            Faint = true;
            // Faint is set before the visual state is recomputed, so the first config applied is
            // based on the faint state.
            UpdateVisualState();
            UpdateRenderConfig();
        }

        //  EVENT HANDLERS

        protected override void OnInteract()
        {
            // Interacting opens the stored component's entity dialog through the application-wide
            // user interface.
            Application.Instance.UserInterface.ShowEntityDialog(ComponentReference);
        }

        private void HandleVisualStateChanged(object sender, EventArgs e)
        {
            // Every visual-state change reapplies both Design-view configs.
            UpdateRenderConfig();
        }
    }
}
