/*
 * Colours a model preview in the Sample view from its visual state and the hue of a bindable tint
 * property. VisualStateProperty and TintProperty both raise ValueChanged into one handler, so a
 * new tint or a new state leads to the same full rebuild of the Sample surface and wireframe. The
 * surface keeps only the hue of Tint and picks saturation, lightness, the last FromHSL argument
 * and blending per state. The wireframe is grey and varies its lightness and thickness with hover
 * and push. Interaction forwards to the Model given at construction.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Engine;
using System;

namespace Ixbera.Main.Design
{
    public sealed class ModelPreviewGizmo : BasicGizmo
    {
        /// <summary>
        /// Thin wrapper over TintProperty. Setting it goes through the property, whose ValueChanged
        /// handler rebuilds the render settings.
        /// </summary>
        public Color Tint
        {
            get => this.TintProperty.Value;
            set
            {
                this.TintProperty.Value = value;
            }
        }

        /// <summary>
        /// Read only by OnInteract; set by the constructor and cleared by OnDestroy.
        /// </summary>
        private Model Model { get; set; }

        /// <summary>
        /// Created in the constructor through AddFeature, with a caption from Format.Caption. It
        /// must exist before any rebuild, because the Tint getter reads it.
        /// </summary>
        public IPropertyColor TintProperty { get; }

        /// <summary>
        /// Releases the model, mesh and parent references before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            this.Model = null;
            this.Mesh = null;
            this.Parent = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Runs the base interaction first, then asks the model for its context panel. This relies
        /// on Model still being set, which holds between construction with a model and OnDestroy.
        /// </summary>
        protected override void OnInteract()
        {
            base.OnInteract();

            this.Model.ShowContextPanel();
        }

        /// <summary>
        /// Only the Sample view is written; other view modes are not touched by this class.
        /// </summary>
        private void UpdateRenderConfig()
        {
            var config1 = GetSurfaceConfig(ViewMode.Sample);
            UpdateSurfaceConfig(config1, this.VisualState);

            var config2 = GetWireframeConfig(ViewMode.Sample);
            UpdateWireframeConfig(config2, this.VisualState);
        }

        /// <summary>
        /// Only the hue of Tint is kept. Idle states use saturation 0.6 and a fourth argument of
        /// 0.6 with translucent blending. Selected and Active states use 0.4 and 1 with opaque
        /// blending. Within each group, lightness is 0.6 at base, 0.5 when hovered and 0.7 when
        /// pushed. Example: a tint with hue h in SelectedHovered gives FromHSL(h, 0.4, 0.5, 1),
        /// opaque. Selected and Active variants produce identical settings.
        /// </summary>
        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.6, 0.6, 0.6);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.IdleHovered:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.6, 0.5, 0.6);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.IdlePushed:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.6, 0.7, 0.6);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.SelectedBase:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.4, 0.6, 1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        break;
                    }
                case BasicVisualState.SelectedHovered:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.4, 0.5, 1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        break;
                    }
                case BasicVisualState.SelectedPushed:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.4, 0.7, 1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        break;
                    }
                case BasicVisualState.ActiveBase:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.4, 0.6, 1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        break;
                    }
                case BasicVisualState.ActiveHovered:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.4, 0.5, 1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        break;
                    }
                case BasicVisualState.ActivePushed:
                    {
                        config.Tint = Color.FromHSL(this.Tint.Hue, 0.4, 0.7, 1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Opaque;
                        break;
                    }
                case BasicVisualState.GeneralFaint:
                    {
                        throw new NotImplementedException();
                    }
                case BasicVisualState.GeneralHidden:
                    {
                        throw new NotImplementedException();
                    }
                case BasicVisualState.ShadowCopy:
                    {
                        throw new NotImplementedException();
                    }
                    default:
                    throw new NotImplementedException();
            }

            // Configure the rest
            config.RenderLayer = 0;
            // Render layer and the shared settings are written once, after the switch, for every
            // handled state.
            config.Graticule = Logical.True;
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
        /// The wireframe is a zero-saturation grey that is the same for Idle, Selected and Active.
        /// It has lightness 0.4 and thickness 1 at base, 0.9 and thickness 2 when hovered, and 0.2
        /// and thickness 2 when pushed, always translucent. Example: IdlePushed and ActivePushed
        /// both yield FromHSL(0, 0, 0.2, 0.6) at thickness 2.0.
        /// </summary>
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.4, 0.6);
                        config.Thickness = 1.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.IdleHovered:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.9, 0.6);
                        config.Thickness = 2.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.IdlePushed:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.2, 0.6);
                        config.Thickness = 2.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.SelectedBase:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.4, 0.6);
                        config.Thickness = 1.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.SelectedHovered:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.9, 0.6);
                        config.Thickness = 2.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.SelectedPushed:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.2, 0.6);
                        config.Thickness = 2.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.ActiveBase:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.4, 0.6);
                        config.Thickness = 1.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.ActiveHovered:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.9, 0.6);
                        config.Thickness = 2.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.ActivePushed:
                    {
                        config.Tint = Color.FromHSL(0, 0, 0.2, 0.6);
                        config.Thickness = 2.0;
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        break;
                    }
                case BasicVisualState.GeneralFaint:
                    {
                        throw new NotImplementedException();
                    }
                case BasicVisualState.GeneralHidden:
                    {
                        throw new NotImplementedException();
                    }
                case BasicVisualState.ShadowCopy:
                    {
                        throw new NotImplementedException();
                    }
                default:
                    throw new NotImplementedException();
            }

            // Configure the rest
            config.RenderLayer = 0;
            // Unlike the surface, which is clipped, the wireframe has clipping turned off.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }

        /// <summary>
        /// Shared by the visual-state and tint change events; either one triggers the full Sample
        /// rebuild, whichever fired.
        /// </summary>
        private void HandleAppearanceChanged(object sender, EventArgs e)
        {
            this.UpdateRenderConfig();
        }

        /// <summary>
        /// TintProperty is created before any handler is attached, because UpdateRenderConfig reads
        /// Tint through it. Then the model is stored and both change events are subscribed.
        /// UpdateVisualState runs before the explicit first build, which covers the case where no
        /// change event fires. No tint value is assigned here, so the first build uses whatever hue
        /// the new PropertyColor starts with.
        /// </summary>
        public ModelPreviewGizmo(Model model) : base()
        {
            this.TintProperty = this.AddFeature(new PropertyColor { Caption = Format.Caption(nameof(Tint)) });

            this.Model = model;

            this.VisualStateProperty.ValueChanged += this.HandleAppearanceChanged;
            this.TintProperty.ValueChanged += this.HandleAppearanceChanged;
            this.UpdateVisualState();

            this.UpdateRenderConfig();
        }
    }
}
