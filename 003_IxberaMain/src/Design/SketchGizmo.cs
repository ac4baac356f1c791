/*
 * Draws a subdomain as a wireframe outline in design view, with the surface tier always hidden.
 * UpdateRenderConfig rebuilds both tiers from the current VisualState. The constructor reruns it
 * on every visual-state change, and UpdateTint reruns it when the owning Subdomain pushes its
 * domain's display color (white when there is no domain). Only the idle base state uses that tint;
 * the other states use fixed lightness variants. Interacting with the outline opens the entity
 * dialog of the subdomain that owns it.
 */
using System;

using Vector2 = Ixbera.Base.Math.Real2;
using Vector3 = Ixbera.Base.Math.Real3;
using Vector4 = Ixbera.Base.Math.Real4;
using Matrix3 = Ixbera.Base.Math.Real3x3;
using Matrix4 = Ixbera.Base.Math.Real4x4;
using Color = Ixbera.Base.Color;
using UniqueId = Ixbera.Base.UniqueId;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Design;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// This sketch displays the domain voxels in form of a contour outline.
    /// </summary>
    public sealed class SketchGizmo : BasicGizmo
    {
        /// <summary>
        /// The collider to be used for ray-casting.
        /// </summary>
        public Ixbera.Base.Physics.WorldCollider Collider { get; set; }

        /// <summary>
        /// Set once in the constructor; OnInteract uses it to show the owner's dialog.
        /// </summary>
        private Subdomain SubdomainReference { get; }

        /// <summary>
        /// Read by the wireframe styling below for the idle state; the other visual states pick
        /// their own gray or yellow tints.
        /// </summary>
        private Color Tint { get; set; }

        /// <summary>
        /// Updates the tint of the outline. This method is called when the
        /// domain changes.
        /// </summary>
        public void UpdateTint(Color value)
        {
            Tint = value;
            // The tint has to be reapplied here, because only a visual-state change would
            // otherwise rebuild the configs.
            UpdateRenderConfig();
        }

        /// <summary>
        /// Constructs the appearance.
        /// </summary>
        private void UpdateRenderConfig()
        {
            // Update the two _tiers_ (the surface and the wire).
            var surfaceConfig = GetSurfaceConfig(ViewMode.Design);
            // Both configs are taken for ViewMode.Design and filled in from the same VisualState,
            // so the two tiers always reflect one state.
            UpdateSurfaceConfig(surfaceConfig, VisualState);
            var wireframeConfig = GetWireframeConfig(ViewMode.Design);
            UpdateWireframeConfig(wireframeConfig, VisualState);
        }

        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            // The surface stays invisible in every state, so the gizmo shows only as an outline.
            config.Visible = Logical.False;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
        }

        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            // Each case sets tint, thickness, visibility, blending and layer. Base states draw at
            // thickness 1 and hovered or pushed states at thickness 2.
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    // Inert takes the tint (a mid gray at lightness 0.4 unless changed); Flashing
                    // brightens to 0.8 and Active darkens to 0.2, both at thickness 2.
                    config.Tint = Tint;
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                // Hovered and pushed states use fixed grays at lightness 0.8 and 0.2 and ignore
                // the Tint property.
                case BasicVisualState.IdleHovered:
                    config.Tint = Color.FromHSL(0, 0, 0.8);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.IdlePushed:
                    config.Tint = Color.FromHSL(0, 0, 0.2);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                // Selected and active states share one palette: hue 0.14 at full saturation, with
                // lightness 0.5 for base, 0.8 for hovered and 0.2 for pushed.
                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 1, 0.5);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 1, 0.8);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 1, 0.2);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.14, 1, 0.5);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.14, 1, 0.8);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.14, 1, 0.2);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                // This is the only translucent state: gray at lightness 0.4 with alpha 0.6,
                // blended as translucent.
                case BasicVisualState.GeneralFaint:
                    config.Tint = Color.FromHSL(0, 0, 0.4, 0.6);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 0;
                    break;
                // The outline is turned off with Visible false; the clear tint alone is not relied
                // on.
                case BasicVisualState.GeneralHidden:
                    config.Tint = Color.Clear;
                    config.Thickness = 1;
                    config.Visible = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 0;
                    break;
                case BasicVisualState.ShadowCopy:
                    // ShadowCopy has no styling, so asking for it throws instead of leaving the
                    // config half set.
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
            // These apply to every state that reaches this point: no clipping, no bounding, no
            // billboarding.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }

        protected override void OnInteract()
        {
            // The dialog opens for the owning subdomain, not for the gizmo itself.
            Application.Instance.UserInterface.ShowEntityDialog(SubdomainReference);
        }

        private void HandleVisualStateChanged(object sender, System.EventArgs e)
        {
            // Every state change rebuilds both tiers, so the styling follows hover, push and
            // selection.
            UpdateRenderConfig();
        }

        public SketchGizmo(Subdomain component)
        {
            SubdomainReference = component;
            // Mid gray at lightness 0.4 until the owner calls UpdateTint; Subdomain does so right
            // after creating the gizmo.
            Tint = Color.FromHSL(0, 0, 0.4);
            // The handler is attached before UpdateVisualState runs, so a state change raised
            // there is styled too.
            VisualStateProperty.ValueChanged += HandleVisualStateChanged;
            Faint = true;
            UpdateVisualState();
            // Applies the styling directly as well, whether or not the event fired.
            UpdateRenderConfig();
        }
    }
}
