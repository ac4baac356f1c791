/*
 * Draws a profile's sketch mesh as a translucent filled surface and switches the profile's arrow
 * and label on or off with the gizmo's visual state. The constructor fixes the profile, subscribes
 * to visual-state changes, then computes the state and applies the design-view render settings
 * right away. Each later state change re-applies the surface and wireframe configs and updates the
 * arrow and label visibility. Interacting with the gizmo opens the entity dialog for the profile's
 * data.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    public sealed class ProfileGizmo : BasicGizmo
    {
        public Profile Profile
        {
            get => ProfileProperty.Value as Profile;
            set => ProfileProperty.Value = value;
        }
        /// <summary>
        /// The coercion rejects null and the entity is not mutable, so Profile stays the one passed
        /// to the constructor.
        /// </summary>
        public IPropertyEntity ProfileProperty { get; }

        /// <summary>
        /// Only the ViewMode.Design configs are changed; other view modes keep their settings.
        /// </summary>
        private void UpdateRenderConfig()
        {
            SurfaceConfig surfaceConfig = GetSurfaceConfig(ViewMode.Design);
            UpdateSurfaceConfig(surfaceConfig, VisualState);

            WireframeConfig wireConfig = GetWireframeConfig(ViewMode.Design);
            UpdateWireframeConfig(wireConfig, VisualState);
        }

        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            // Idle states use hue 0.4, Selected and Active states share hue 0.14, and the two
            // groups are otherwise identical. Lightness is 0.6 for base, 0.8 for hovered and 0.2
            // for pushed, all at alpha 0.5.
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    config.Tint = Color.FromHSL(0.4, 0.5, 0.6, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.IdleHovered:
                    config.Tint = Color.FromHSL(0.4, 0.5, 0.8, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.IdlePushed:
                    config.Tint = Color.FromHSL(0.4, 0.5, 0.2, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 0.5, 0.6, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 0.5, 0.8, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 0.5, 0.2, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.14, 0.5, 0.6, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.14, 0.5, 0.8, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.14, 0.5, 0.2, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                // Saturation 0 and alpha 0.2 give a fainter grey tint than any other state.
                case BasicVisualState.GeneralFaint:
                    config.Tint = Color.FromHSL(0.4, 0.0, 0.6, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 1;
                    break;
                // The hidden state turns the surface off with a clear tint and opaque blending.
                case BasicVisualState.GeneralHidden:
                    config.Tint = Color.Clear;
                    config.Visible = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 1;
                    break;
                // Any state without a case throws, so a new BasicVisualState value needs its own
                // branch here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // These settings apply to every state after the switch: faces are filled, culling is
            // off so both sides draw, and lighting is MatCap.
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.None;
            config.Lighting = LightingMode.MatCap;
        }
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            // The wireframe is hidden in every state; the state argument is not read.
            config.Visible = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }

        protected override void OnInteract() => Application.Instance.UserInterface
            .ShowEntityDialog(Profile.Data);

        /// <summary>
        /// Render settings are refreshed first. The arrow and label hide in the hidden and faint
        /// states and show in all others.
        /// </summary>
        private void HandleVisualStateChanged(object sender, EventArgs e)
        {
            UpdateRenderConfig();
            if (VisualState == BasicVisualState.GeneralHidden ||
                VisualState == BasicVisualState.GeneralFaint)
            {
                Profile.Arrow.Visible = false;
                Profile.Label.Visible = false;
            }
            else
            {
                Profile.Arrow.Visible = true;
                Profile.Label.Visible = true;
            }
        }

        public ProfileGizmo(Profile profile)
        {
            AddFeature(ProfileProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Profile)),
                Coercion = e => e ?? throw new ArgumentNullException(),
                Value = profile,
                Editable = false,
                Mutable = false
            });

            // The handler reads Profile.Arrow and Profile.Label, which the Profile constructor
            // creates before OnInitialize builds this gizmo. UpdateRenderConfig is also called
            // directly so the settings are applied even if UpdateVisualState raises no change.
            VisualStateProperty.ValueChanged += HandleVisualStateChanged;
            UpdateVisualState();
            UpdateRenderConfig();
        }
    }
}
