/*
 * Draws a point constraint as a billboarded crosshair wireframe with no visible surface, placed at
 * the constraint's position. The colour and line thickness change with the visual state: each
 * state family (idle, selected, active) has its own hue. Within a family, hovering raises the
 * lightness and pushing lowers it, apart from SelectedPushed, and thickness goes from 1 to 2. The
 * constructor subscribes to the constraint's PositionProperty, so each position change rebuilds
 * the mesh and moves the transform. The constructor also calls UpdateMesh once, so a new gizmo
 * starts at the current position.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// The gizmo for a point constraint.
    /// </summary>
    public sealed class ConstraintPointGizmo : ConstraintGizmo
    {
        /// <summary>
        /// The surface is switched off in every state, so the gizmo is drawn by its wireframe
        /// alone; the state argument is not used.
        /// </summary>
        protected override void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            config.Rescaling = Logical.True;
            config.Billboard = Logical.True;
            config.Visible = Logical.False;
        }

        protected override void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            // Each state sets tint, thickness, visibility, blending and render layer in full, so
            // no value from an earlier state carries over.
            switch (state)
            {
                case BasicVisualState.IdleBase:

                    // Idle states use hue 0 and saturation 0.5; the base lightness is 0.6 and the
                    // last component is 0.5.
                    config.Tint = Color.FromHSL(0, 0.5, 0.6, 0.5);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.IdleHovered:

                    // Hovering keeps the hue and raises the lightness from 0.6 to 0.8, and
                    // thickness goes from 1 to 2.
                    config.Tint = Color.FromHSL(0, 0.5, 0.8, 0.5);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.IdlePushed:

                    // Pushing lowers the lightness to 0.2 at the same thickness as hovering.
                    config.Tint = Color.FromHSL(0, 0.5, 0.2, 0.5);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.SelectedBase:

                    // Selected states switch to hue 0.14 and saturation 0.8, with base lightness
                    // 0.5.
                    config.Tint = Color.FromHSL(0.14, 0.8, 0.5, 0.5);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.SelectedHovered:

                    config.Tint = Color.FromHSL(0.14, 0.8, 0.8, 0.5);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.SelectedPushed:

                    // SelectedPushed keeps lightness 0.5 and differs from SelectedBase only in
                    // thickness.
                    config.Tint = Color.FromHSL(0.14, 0.8, 0.5, 0.5);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.ActiveBase:

                    // Active states use hue 0.07 with the same saturation and lightness steps as
                    // selected, except pushed, which drops to 0.2.
                    config.Tint = Color.FromHSL(0.07, 0.8, 0.5, 0.5);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.ActiveHovered:

                    config.Tint = Color.FromHSL(0.07, 0.8, 0.8, 0.5);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.ActivePushed:

                    config.Tint = Color.FromHSL(0.07, 0.8, 0.2, 0.5);
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.GeneralFaint:

                    // Faint matches IdleBase except that the last component drops from 0.5 to 0.1.
                    config.Tint = Color.FromHSL(0, 0.5, 0.6, 0.1);
                    config.Thickness = 1;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.GeneralHidden:

                    // Hidden turns the wireframe off and uses opaque blending with a clear tint.
                    config.Tint = Color.Clear;
                    config.Thickness = 1;
                    config.Visible = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = (uint)RenderLayer.Default;

                    break;

                case BasicVisualState.ShadowCopy:

                    // ShadowCopy is rejected outright, and any value outside the enum falls to the
                    // default case.
                    throw new NotSupportedException();

                default:

                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // These settings are applied after every state that does not throw: no clipping,
            // global bounding, and a billboard that keeps facing the viewer.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.Global;
            config.Billboard = Logical.True;
        }

        private void UpdateMesh()
        {
            // The gizmo does nothing unless its constraint is a ConstraintPoint.
            if (Constraint is ConstraintPoint pointConstraint)
            {
                //  Update the mesh:

                if (Mesh != null)
                {
                    // The crosshair is rebuilt into the existing mesh only when one exists.
                    MeshBuilder.CreateCrosshair(
                        Mesh, 
                        0.1, 0.3, true);
                }

                //  Update the transform:

                Transform.GlobalPosition = pointConstraint.Position;
            }
        }

        /// <summary>
        /// The position is moved even when Mesh is null, so the gizmo still follows the constraint.
        /// </summary>
        private void HandleConstraintParameterChanged(object sender, EventArgs e)
        {
            UpdateMesh();
        }

        //  CONSTRUCTORS

        /// <summary>
        /// Constructs a gizmo for a point constraint.
        /// </summary>
        public ConstraintPointGizmo(ConstraintPoint constraint)
            : base(constraint)
        {
            // Subscribing directly to PositionProperty makes the gizmo react to each position
            // change.
            constraint.PositionProperty.ValueChanged += HandleConstraintParameterChanged;
            // The initial call places the gizmo before any change event has fired.
            UpdateMesh();
        }
    }
}
