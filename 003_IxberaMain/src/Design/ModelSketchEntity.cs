/*
 * A selection-aware wireframe gizmo whose look in design view depends on its visual state and a
 * settable tint. The constructor sets a grey tint, hooks the visual-state change event, marks the
 * gizmo faint and builds the first render configuration. After that, UpdateTint and every
 * visual-state change both rebuild the design-view surface and wireframe configs through
 * UpdateRenderConfig. The surface is always switched off, so only the wireframe is ever drawn. The
 * tint must be set before any rebuild, because the idle base state reads it.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Physics;

using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// Represents a sketch <see cref="BasicEntity"/>.
    /// </summary>
    public sealed class ModelSketchEntity : BasicGizmo
    {
        #region Properties

        /// <summary>
        /// The <see cref="WorldCollider"/> for the <see cref="ModelSketchEntity"/>.
        /// </summary>
        public WorldCollider Collider { get; set; }

        /// <summary>
        /// The constant tinting <see cref="Color"/>.
        /// </summary>
        private Color Tint { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Assigns a new constant tinting <see cref="Color"/>.
        /// </summary>
        /// <param name="value">The new tinting <see cref="Color"/>.</param>
        public void UpdateTint(Color value)
        {
            // Tint is stored here and read by UpdateWireframeConfig for the normal state.
            Tint = value;

            // The rebuild runs right away, so a new tint shows without waiting for a visual-state
            // change, but only while the state is IdleBase.
            UpdateRenderConfig();
        }

        protected override void OnDestroy()
        {
            // Mesh and Parent are cleared before the base teardown runs, so the gizmo is already
            // detached when base cleanup happens.
            Mesh = null;
            Parent = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Updates the rendering configuration to reflect the <see cref="Entity"/>'s
        /// properties.
        /// </summary>
        private void UpdateRenderConfig()
        {
            // Only the ViewMode.Design configurations are touched; configs for other view modes
            // keep whatever they already hold.
            var surfaceConfig = GetSurfaceConfig(ViewMode.Design);

            // Both configs are rebuilt from the same VisualState value, so surface and wireframe
            // always reflect one state.
            UpdateSurfaceConfig(surfaceConfig, VisualState);

            var wireframeConfig = GetWireframeConfig(ViewMode.Design);

            UpdateWireframeConfig(wireframeConfig, VisualState);
        }

        /// <summary>
        /// Updates the surface rendering configuration to reflect the state.
        /// </summary>
        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            // The surface is turned off whatever the state, so the gizmo renders as wireframe
            // only.
            config.Visible = Logical.False;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
        }

        /// <summary>
        /// Updates the wireframe rendering configuration to reflect the state.
        /// </summary>
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            // Every handled case sets the same five fields. Base states use thickness 1.0, while
            // hovered and pushed states use 2.0. Within each group, lightness is 0.5 or the tint
            // for base, 0.8 for hovered and 0.2 for pushed.
            switch (state)
            {
                case BasicVisualState.IdleBase:
                {
                        // Normal uses the constant tint (a mid grey unless changed), hovered is
                        // lighter and selected is darker, with saturation 0 so hue has no effect.
                        config.Tint = Tint;
                        config.Thickness = 1.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.IdleHovered:
                {
                        config.Tint = Color.FromHSL(0d, 0.0, 0.8);
                        config.Thickness = 2.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.IdlePushed:
                {
                        config.Tint = Color.FromHSL(0d, 0.0, 0.2);
                        config.Thickness = 2.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.SelectedBase:
                {
                        // Selected and Active states use identical colours and thicknesses, so the
                        // wireframe cannot tell them apart.
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.5);
                        config.Thickness = 1.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.SelectedHovered:
                {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.8);
                        config.Thickness = 2.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.SelectedPushed:
                {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.2);
                        config.Thickness = 2.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.ActiveBase:
                {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.5);
                        config.Thickness = 1.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.ActiveHovered:
                {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.8);
                        config.Thickness = 2.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.ActivePushed:
                {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.2);
                        config.Thickness = 2.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.GeneralFaint:
                {
                        // This is the only state with translucent blending; the fourth FromHSL
                        // argument of 0.6 goes with it.
                        config.Tint = Color.FromHSL(0.0, 0.0, 0.4, 0.6);
                        config.Thickness = 1.0;

                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;

                        break;
                    }
                case BasicVisualState.GeneralHidden:
                {
                        // Hidden sets Visible to false as well as using a clear tint.
                        config.Tint = Color.Clear;
                        config.Thickness = 1.0;

                        config.Visible = Logical.False;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;
                        break;
                    }
                default:
                    // Any state without a case throws here. A new BasicVisualState member
                    // therefore needs its own case, or the constructor and the state-change
                    // handler will throw from UpdateRenderConfig.
                    throw new NotImplementedException();
            }

            // These settings apply after every handled case, so no state can enable clipping,
            // bounding or billboarding.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }

        private void HandleVisualStateChanged(Object sender, EventArgs e)
        {
            // Visual-state changes trigger a full rebuild of both configs rather than just the
            // wireframe.
            UpdateRenderConfig();
        }

        #endregion

        #region Constructors

        public ModelSketchEntity()
        {
            // The tint gets its default (lightness 0.4, saturation 0) before the first rebuild,
            // because the IdleBase case reads it.
            Tint = Color.FromHSL(0d, 0.0, 0.4);

            // The handler is attached before Faint and UpdateVisualState run, so state changes
            // they cause already trigger rebuilds.
            VisualStateProperty.ValueChanged += HandleVisualStateChanged;

            Faint = true;

            UpdateVisualState();
            // An explicit rebuild ensures the configs are set even when the computed state raises
            // no change event.
            UpdateRenderConfig();
        }

        #endregion
    }
}
