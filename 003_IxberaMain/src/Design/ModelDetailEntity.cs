/*
 * Keeps the render settings of a model detail mesh in step with its visual state and a tint.
 * UpdateTint and the VisualStateProperty handler both lead to UpdateRenderConfig. That method
 * rewrites the Design surface and wireframe from the current state, and the Model surface from
 * Tint alone. The three public Set…Mode methods fill the surface settings of the demolding view
 * modes separately, and only when they are called, so they read Tint or their arguments at that
 * moment. The constructor subscribes to state changes before running UpdateVisualState, then
 * builds the settings once itself.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Engine;
using System;

namespace Ixbera.Main.Design
{
    public sealed class ModelDetailEntity : BasicGizmo
    {
        /// <summary>
        /// Colour for the idle-style Design surface, the Model surface and the plane overview; it
        /// is read only when one of those settings is rebuilt.
        /// </summary>
        private Color Tint { get; set; }

        /// <summary>
        /// Stores the colour, then rebuilds the Design and Model settings in one go. The demolding
        /// modes are not touched, so a plane overview set earlier keeps the old colour until
        /// SetOverviewMode runs again.
        /// </summary>
        public void UpdateTint(Color value)
        {
            this.Tint = value;
            this.UpdateRenderConfig();
        }

        /// <summary>
        /// Surface for the demolding plane overview. The entity keeps its own tint but is drawn
        /// translucent, with culling off so both faces show, and with plane projection on.
        /// Visibility is forced on here, while the two angle modes take an enabled flag.
        /// </summary>
        public void SetOverviewMode()
        {
            SurfaceConfig config = GetSurfaceConfig(ViewMode.DemoldingPlaneOverview);

            config.Tint = this.Tint;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Translucent;
            config.RenderLayer = 0;

            // Common
            config.Graticule = Logical.True;
            config.Pointer = Logical.False;
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.None;
            config.Lighting = LightingMode.BlinnPhong;
            config.PlaneProjection = Logical.True;
        }

        /// <summary>
        /// Surface for the demolding direction angle view. The tint is replaced by a fixed grey,
        /// drawn opaque with MatCap lighting, and the mapping switches to DirectionAngle with the
        /// given direction stored unchanged. Passing false for enabled hides this mode but still
        /// rewrites all its other settings, including the direction.
        /// </summary>
        public void SetDirectionAngleMode(bool enabled, Real3 direction)
        {
            SurfaceConfig config = GetSurfaceConfig(ViewMode.DemoldingDirectionAngle);
            
            config.Tint = Color.Gray;
            config.Visible = enabled.ToLogical();
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 0;

            // Common
            config.Graticule = Logical.True;
            config.Pointer = Logical.False;
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.DirectionAngle;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Lighting = LightingMode.MatCap;
            config.DirectionVector = direction;
            config.PlaneProjection = Logical.True;
        }

        /// <summary>
        /// Same pattern as SetDirectionAngleMode, but with PlaneAngle mapping, which takes normal
        /// and support instead of a direction; both vectors are stored as passed.
        /// </summary>
        public void SetPlaneAngleMode(bool enabled, Real3 normal, Real3 support)
        {
            SurfaceConfig config = GetSurfaceConfig(ViewMode.DemoldingPlaneAngle);

            config.Tint = Color.Gray;
            config.Visible = enabled.ToLogical();
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 0;

            // Common
            config.Graticule = Logical.True;
            config.Pointer = Logical.False;
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.PlaneAngle;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Lighting = LightingMode.MatCap;
            config.PlaneNormal = normal;
            config.PlaneSupport = support;
            config.PlaneProjection = Logical.True;
        }

        /// <summary>
        /// Drops the mesh and parent references before the base teardown runs; the tint and render
        /// settings are left as they are.
        /// </summary>
        protected override void OnDestroy()
        {
            this.Mesh = null;
            this.Parent = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Rebuilds three settings from the current state, in the same order on every call. The
        /// Design surface follows VisualState through UpdateSurfaceConfig. The Design wireframe
        /// follows it through UpdateWireframeConfig.
        /// </summary>
        private void UpdateRenderConfig()
        {
            var config1 = GetSurfaceConfig(ViewMode.Design);
            UpdateSurfaceConfig(config1, this.VisualState);
            // The Model surface has no visual-state branch: every state yields the same opaque
            // Tint with the graticule on, so hovering or selecting changes only the Design view.
            var config2 = GetSurfaceConfig(ViewMode.Model); 
            config2.Tint = this.Tint;
            config2.Visible = Logical.True;
            config2.Blending = BlendingMode.Opaque;
            config2.RenderLayer = 0;
            // Common
            config2.Graticule = Logical.True;
            config2.Pointer = Logical.False;
            config2.Clipped = Logical.True;
            config2.Bounding = BoundingMode.None;
            config2.Mapping = MappingMode.None;
            config2.Rescaling = Logical.False;
            config2.Billboard = Logical.False;
            config2.Filling = FillingMode.Faces;
            config2.Culling = CullingMode.BackFaces;
            config2.Lighting = LightingMode.BlinnPhong;

            // Only the Design wireframe is written here; this class writes no Model wireframe
            // settings.
            var config3 = GetWireframeConfig(ViewMode.Design);
            UpdateWireframeConfig(config3, this.VisualState);
        }

        /// <summary>
        /// Maps a visual state to tint, visibility and blending, then writes the settings shared by
        /// all handled states. All nine Idle, Selected and Active variants call themselves again
        /// with IdleBase, so they share one look: Tint, visible, opaque. Example: SelectedHovered
        /// enters, recurses with IdleBase, which sets Tint and opaque and runs the shared block. On
        /// return, the outer call runs the shared block a second time with the same values.
        /// </summary>
        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    {
                        config.Tint = Tint;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdleHovered:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.IdlePushed:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.SelectedBase:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.SelectedHovered:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.SelectedPushed:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.ActiveBase:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.ActiveHovered:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                case BasicVisualState.ActivePushed:
                    {
                        this.UpdateSurfaceConfig(config, BasicVisualState.IdleBase);
                        break;
                    }
                // Faint replaces the entity's own colour with a zero-saturation grey from FromHSL
                // and switches to translucent blending.
                case BasicVisualState.GeneralFaint:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.8, 0.4);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                // Hidden turns visibility off and sets the tint to Color.Clear; the shared block
                // below still runs for it.
                case BasicVisualState.GeneralHidden:
                    {
                        config.Tint = Color.Clear;
                        config.Visible = Logical.False;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.ShadowCopy:
                    {
                        throw new NotImplementedException();
                    }
                default:
                    throw new NotImplementedException();
            }

            // Common
            config.PlaneProjection = Logical.False;
            // Shared settings follow the switch, so every handled state ends with the same
            // culling, lighting and filling. The Design surface keeps the graticule and plane
            // projection off here, unlike the Model surface and the demolding modes.
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Lighting = LightingMode.BlinnPhong;
            config.PlaneProjection = Logical.False;
        }

        /// <summary>
        /// Every Idle, Selected and Active variant writes the same translucent tint with thickness
        /// 1, so the Design wireframe does not react to hover, push or selection. Only Faint (a
        /// translucent grey from FromHSL) and Hidden (invisible, clear tint) differ. Clipping,
        /// bounding and billboard are written after the switch for all handled states.
        /// </summary>
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.GeneralHidden:
                    {
                        config.Tint = Color.Clear;
                        config.Thickness = 1;
                        config.Visible = Logical.False;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.GeneralFaint:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.4, 0.6);
                        config.Thickness = 1;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdleHovered:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdlePushed:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.SelectedBase:
                case BasicVisualState.SelectedHovered:
                case BasicVisualState.SelectedPushed:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.ActiveBase:
                case BasicVisualState.ActiveHovered:
                case BasicVisualState.ActivePushed:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.ShadowCopy:
                    {
                        throw new NotImplementedException();
                    }
                default:
                    throw new NotImplementedException();
            }

            // Common
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }

        /// <summary>
        /// Runs on each VisualStateProperty change, ignores sender and arguments, and rebuilds all
        /// three settings from the current VisualState.
        /// </summary>
        private void HandleVisualStateChanged(object sender, EventArgs e)
        {
            this.UpdateRenderConfig();
        }

        /// <summary>
        /// The handler is attached before UpdateVisualState so that a state change made there
        /// already triggers a rebuild. The explicit UpdateRenderConfig afterwards fills the
        /// settings whether or not that change event fired. Tint has not been set yet, so this
        /// first build uses default(Color) until UpdateTint is called.
        /// </summary>
        public ModelDetailEntity() : base()
        {
            this.VisualStateProperty.ValueChanged += this.HandleVisualStateChanged;
            this.UpdateVisualState();

            this.UpdateRenderConfig();
        }
    }
}
