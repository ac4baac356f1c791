/*
 * Draws a translucent bar along one screen edge of a CurveView, horizontal or vertical by
 * constructor flag, shown only while hovered. The mesh is sized from screen resolution and
 * Thickness in pixels divided by 50 and is rebuilt when either changes, while tint and hover
 * changes only refresh render settings. On each camera update the gizmo moves to the world point
 * under screen position (0, 1), keeping the bar anchored to that corner. TestCollision works in
 * normalized screen coordinates, and the two bars split their shared corner square along a
 * 45-degree diagonal that matches the slanted end of each mesh.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Plotting
{
    public sealed class LabelBarGizmo : GizmoEntity
    {
        // -- construction --

        public LabelBarGizmo(CurveView view, bool horizontal)
        {
            // Tint defaults to white at alpha 32 and Thickness to 50 pixels.
            View = view;
            Horizontal = horizontal;
            TintProperty = new PropertyColor {Caption = "Tint", Value = new Color(255, 255, 255, 32)};
            ThicknessProperty = new PropertyNatural {Caption = "Thickness", Value = 50};
        }

        // -- properties --

        public Color Tint
        {
            get => TintProperty.Value;
            set => TintProperty.Value = value;
        }

        public PropertyColor TintProperty { get; }

        public ulong Thickness
        {
            get => ThicknessProperty.Value;
            set => ThicknessProperty.Value = value;
        }

        public PropertyNatural ThicknessProperty { get; }

        private CurveView View { get; }

        private bool Horizontal { get; }

        // -- methods --

        public bool TestCollision(Real2 screenPosition)
        {
            // Thickness as a fraction of screen width and height; resolution 1000 by 500 with
            // Thickness 50 gives abso 0.05, ordi 0.1 and aspect 2.
            var abso = Thickness / View.View.ScreenResolution.X;
            var ordi = Thickness / View.View.ScreenResolution.Y;

            var x = screenPosition.X;
            // Y is flipped so the anchor corner at screen (0, 1) becomes x = 0, y = 0.
            var y = 1 - screenPosition.Y;
            var aspect = View.View.ScreenResolution.X / View.View.ScreenResolution.Y;

            if (Horizontal)
            {
                // Beyond the corner the horizontal bar is hit within ordi of its edge; inside it,
                // y / aspect <= x compares the two offsets in pixels and claims the side where the
                // y offset is at most the x offset.
                if (x >= abso) return y <= ordi;
                return y / aspect <= x;
            }

            // A point in the corner square goes to exactly one bar because the vertical test is
            // the opposite one: x 0.02, Y 0.95 gives y 0.05 and y / aspect 0.025 > 0.02, so only
            // the vertical bar is hit.
            if (y >= ordi) return x < abso;

            return y / aspect > x;
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Each handler attached here is removed in OnDestroy, and the initial UpdateMesh and
            // UpdateRenderConfig calls bring the gizmo in line with the current values.
            View.View.ScreenResolutionProperty.ValueChanged += HandleScreenResolutionChanged;
            View.Camera.CameraUpdated += HandleCameraUpdated;
            HoveredProperty.ValueChanged += HandleHoveredChanged;
            TintProperty.ValueChanged += HandleTintChanged;
            ThicknessProperty.ValueChanged += HandleThicknessChanged;

            UpdateMesh();
            UpdateRenderConfig();
        }

        protected override void OnDestroy()
        {
            View.View.ScreenResolutionProperty.ValueChanged -= HandleScreenResolutionChanged;
            View.Camera.CameraUpdated -= HandleCameraUpdated;
            HoveredProperty.ValueChanged -= HandleHoveredChanged;
            TintProperty.ValueChanged -= HandleTintChanged;
            ThicknessProperty.ValueChanged -= HandleThicknessChanged;

            base.OnDestroy();
        }

        private void UpdateRenderConfig()
        {
            {
                var cfg = GetSurfaceConfig(ViewMode.Plot);
                // Surface and wireframe are visible only while hovered; the wireframe keeps the
                // tint's color at alpha 1.
                cfg.Visible = Conversion.ToLogical(Hovered);
                cfg.Tint = Tint;
                cfg.Lighting = LightingMode.Unlit;
                cfg.Blending = BlendingMode.Translucent;
                cfg.Rescaling = Logical.True;
            }
            {
                var cfg = GetWireframeConfig(ViewMode.Plot);
                cfg.Visible = Conversion.ToLogical(Hovered);
                cfg.Tint = new Color(Tint.R, Tint.G, Tint.B, 0x01);
                cfg.Blending = BlendingMode.Translucent;
                cfg.Thickness = 2;
            }
        }

        private void UpdateMesh()
        {
            // With no mesh there is nothing to fill; the next resolution or thickness change calls
            // this again.
            if (Mesh == null)
                return;

            if (Horizontal)
            {
                // Pixels are scaled by 1/50 into mesh units, so width 1000 and Thickness 50 give a
                // 20 by 1 strip.
                var extWidth = View.View.ScreenResolution.X / 50;
                var extHeight = Thickness / 50.0;

                // The counts 4, 4, 2 match the lengths of the position, edge and triangle arrays,
                // and the fourth vertex at (extHeight, extHeight) slants the strip's corner end
                // along the diagonal that TestCollision uses.
                Mesh.SetData
                (
                    4, 4, 2,
                    new Real3[]
                    {
                        // abs. positive
                        new Real3(0, 0, 0),
                        new Real3(extWidth, 0, 0),
                        new Real3(extWidth, extHeight, 0),
                        new Real3(extHeight, extHeight, 0)
                    },
                    new[]
                    {
                        Real3.PositiveX3,
                        Real3.PositiveX3,
                        Real3.PositiveX3,
                        Real3.PositiveX3
                    },
                    new Natural2[]
                    {
                        new Natural2(0, 1),
                        new Natural2(1, 2),
                        new Natural2(2, 3),
                        new Natural2(3, 0)
                    },
                    new Natural3[]
                    {
                        new Natural3(0, 1, 2),
                        new Natural3(0, 2, 3)
                    }
                );
            }
            else
            {
                // Mirror of the horizontal strip, with the second vertex at (extWidth, extWidth)
                // slanting the corner end.
                var extWidth = Thickness / 50.0;
                var extHeight = View.View.ScreenResolution.Y / 50;
                Mesh.SetData
                (
                    4, 4, 2,
                    new Real3[]
                    {
                        // abs. positive
                        new Real3(0, 0, 0),
                        new Real3(extWidth, extWidth, 0),
                        new Real3(extWidth, extHeight, 0),
                        new Real3(0, extHeight, 0)
                    },
                    new[]
                    {
                        Real3.PositiveX3,
                        Real3.PositiveX3,
                        Real3.PositiveX3,
                        Real3.PositiveX3
                    },
                    new Natural2[]
                    {
                        new Natural2(0, 1),
                        new Natural2(1, 2),
                        new Natural2(2, 3),
                        new Natural2(3, 0)
                    },
                    new Natural3[]
                    {
                        new Natural3(0, 1, 2),
                        new Natural3(0, 2, 3)
                    }
                );
            }
        }

        private void HandleScreenResolutionChanged(object sender, ValueChangedArgs<Real2> e)
        {
            UpdateMesh();
        }

        private void HandleCameraUpdated()
        {
            // Screen (0, 1) at depth 0 is carried through clip and view space into world space so
            // the mesh origin stays at that corner; the mesh itself is not rebuilt here.
            var screenCorner = View.View.ScreenToClip(new Real2(0, 1), 0.0);
            var viewCorner = View.View.ClipToView(screenCorner);
            var worldCorner = View.View.ViewToWorld(viewCorner);

            Transform.GlobalPosition = worldCorner;
        }

        private void HandleHoveredChanged(object sender, ValueChangedArgs<Logical> e)
        {
            UpdateRenderConfig();
        }

        private void HandleTintChanged(object sender, ValueChangedArgs<Color> e)
        {
            UpdateRenderConfig();
        }

        private void HandleThicknessChanged(object sender, ValueChangedArgs<ulong> e)
        {
            UpdateMesh();
        }
    }
}
