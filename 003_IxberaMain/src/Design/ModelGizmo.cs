/*
 * Drives the render settings of a gizmo tied to one Subdomain, which it receives in the
 * constructor and passes to the entity dialog on interaction. UpdateTint and visual-state changes
 * both lead to UpdateRenderConfig. That method rebuilds the Design surface and wireframe from the
 * state, and the Model surface from Tint only. The three Configure… methods each write a few
 * settings of one demolding view mode and leave the rest as they were. Construction stores the
 * subdomain, subscribes to state changes, updates the state, then builds all settings once.
 */
using Ixbera.Base;
using Ixbera.Main.Engine;
using Ixbera.Base.Math;
using System;

namespace Ixbera.Main.Design
{
    public sealed class ModelGizmo : BasicGizmo
    {
        /// <summary>
        /// Set once in the constructor and read only by OnInteract.
        /// </summary>
        private Subdomain SubdomainReference { get; }

        /// <summary>
        /// Colour for the idle-style Design surface, the Model surface and the plane overview; it
        /// is read only when those are rebuilt or configured.
        /// </summary>
        private Color Tint { get; set; }

        /// <summary>
        /// Stores the colour and rebuilds the Design and Model settings. Demolding settings are not
        /// refreshed, so a plane overview already configured keeps its previous tint until
        /// ConfigurePlaneOverviewMode runs again.
        /// </summary>
        public void UpdateTint(Color value)
        {
            this.Tint = value;
            this.UpdateRenderConfig();
        }

        /// <summary>
        /// The same three steps run whatever changed. The Design surface follows VisualState. The
        /// Model surface is always opaque Tint and ignores the state. The Design wireframe follows
        /// the state.
        /// </summary>
        private void UpdateRenderConfig()
        {
            var config1 = GetSurfaceConfig(ViewMode.Design);
            UpdateSurfaceConfig(config1, this.VisualState);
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

            var config3 = GetWireframeConfig(ViewMode.Design);
            UpdateWireframeConfig(config3, this.VisualState);
        }

        /// <summary>
        /// All Idle, Selected and Active variants re-enter with IdleBase, so they look identical:
        /// Tint, visible, opaque. Example: ActivePushed calls itself with IdleBase, which writes
        /// those values and the shared block; on return, the outer call writes the shared block
        /// again with the same values. GeneralFaint uses a zero-saturation grey from FromHSL with
        /// translucent blending. GeneralHidden turns visibility off and clears the tint.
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
                case BasicVisualState.GeneralFaint:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.8, 0.4);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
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
            config.Graticule = Logical.True;
            // Written after the switch, so every handled state ends with the same settings. Unlike
            // the detail entity, this Design surface keeps the graticule on, and plane projection
            // is not written at all.
            config.Pointer = Logical.False;
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Lighting = LightingMode.BlinnPhong;
        }

        /// <summary>
        /// Every Idle, Selected and Active variant writes the same translucent tint with thickness
        /// 1.0, so the wireframe does not react to hover, push or selection; only Faint and Hidden
        /// differ. Clipping, bounding and billboard are shared and written after the switch.
        /// </summary>
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.GeneralHidden:
                    {
                        config.Tint = Color.Clear;
                        config.Thickness = 1.0;
                        config.Visible = Logical.False;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.GeneralFaint:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.4, 0.6);
                        config.Thickness = 1.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdleHovered:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdlePushed:
                    {
                        config.Tint = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                        config.Thickness = 1.0;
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
                        config.Thickness = 1.0;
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
                        config.Thickness = 1.0;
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
        /// Writes only visibility, tint, graticule, clipping, mapping and plane projection for the
        /// plane overview. Blending, culling, lighting and the rest keep whatever the surface
        /// settings already held. Tint is copied at call time.
        /// </summary>
        public void ConfigurePlaneOverviewMode(bool enabled)
        {
            var config = GetSurfaceConfig(ViewMode.DemoldingPlaneOverview);
            config.Tint = Tint;
            config.Visible = enabled.ToLogical();
            config.Graticule = Logical.True;
            config.Clipped = Logical.True;
            config.Mapping = MappingMode.None;
            config.PlaneProjection = Logical.True;
        }

        /// <summary>
        /// The same partial update for the direction angle mode, with DirectionAngle mapping and
        /// the direction stored as passed. No tint is written, so the colour is whatever the
        /// settings already held. Passing false hides the mode but still records the direction.
        /// </summary>
        public void ConfigureDirectionAngleMode(bool enabled, Real3 direction)
        {
            var config = GetSurfaceConfig(ViewMode.DemoldingDirectionAngle);
            config.Visible = enabled.ToLogical();
            config.Graticule = Logical.True;
            config.Clipped = Logical.True;
            config.Mapping = MappingMode.DirectionAngle;
            config.DirectionVector = direction;
            config.PlaneProjection = Logical.True;
        }

        /// <summary>
        /// Partial update for the plane angle mode, with PlaneAngle mapping and normal and support
        /// stored as passed. As in the direction mode, tint, blending and lighting are left alone.
        /// </summary>
        public void ConfigurePlaneAngleMode(bool enabled, Real3 normal, Real3 support)
        {
            var config = GetSurfaceConfig(ViewMode.DemoldingPlaneAngle);
            config.Visible = enabled.ToLogical();
            config.Graticule = Logical.True;
            config.Clipped = Logical.True;
            config.Mapping = MappingMode.PlaneAngle;
            config.PlaneNormal = normal;
            config.PlaneSupport = support;
            config.PlaneProjection = Logical.True;
        }

        /// <summary>
        /// Opens the entity dialog for the subdomain given at construction, through the
        /// application-wide user interface.
        /// </summary>
        protected override void OnInteract()
        {
            Application.Instance.UserInterface.ShowEntityDialog(this.SubdomainReference);
        }

        /// <summary>
        /// Ignores sender and arguments and rebuilds everything from the current VisualState.
        /// </summary>
        private void HandleVisualStateChanged(object sender, EventArgs e)
        {
            this.UpdateRenderConfig();
        }

        /// <summary>
        /// Stores the subdomain first, then attaches the handler before UpdateVisualState so that a
        /// change there triggers a rebuild. The final UpdateRenderConfig also covers the case where
        /// no change event fires. Tint is still default(Color) during this first build.
        /// </summary>
        public ModelGizmo(Subdomain component) : base()
        {
            this.SubdomainReference = component;

            this.VisualStateProperty.ValueChanged += this.HandleVisualStateChanged;
            this.UpdateVisualState();

            this.UpdateRenderConfig();
        }
    }
}
