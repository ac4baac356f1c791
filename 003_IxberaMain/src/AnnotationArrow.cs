/*
 * Draws an annotation's leader line as a two-segment wireframe from the anchor, through the
 * spacing point, to the label position. The mesh is rebuilt when the annotation's position or
 * spacing changes. Color and style are reapplied when the owning gizmo's foreground or selection
 * changes. Handlers are attached in OnInitialize and detached in OnDestroy.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    public sealed class AnnotationArrow : GizmoEntity
    {
        private AnnotationGizmo Gizmo { get; set; }

        /// <summary>
        /// Render configs are set up before initialization, but the mesh is first built in
        /// OnInitialize.
        /// </summary>
        public AnnotationArrow(AnnotationGizmo gizmo)
        {
            Gizmo = gizmo;

            UpdateSurfaceConfig();
            UpdateWireframeConfig();
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            Gizmo.Annotation.PositionProperty.ValueChanged += HandlePositionChanged;
            Gizmo.Annotation.SpacingProperty.ValueChanged += HandleSpacingChanged;
            Gizmo.ForegroundProperty.ValueChanged += HandleForegroundChanged;
            Gizmo.SelectedProperty.ValueChanged += HandleSelectedChanged;

            UpdateMesh();
            UpdateSurfaceConfig();
            UpdateWireframeConfig();
        }

        protected override void OnDestroy()
        {
            Mesh?.Clear();
            Gizmo.Annotation.PositionProperty.ValueChanged -= HandlePositionChanged;
            Gizmo.Annotation.SpacingProperty.ValueChanged -= HandleSpacingChanged;
            Gizmo.ForegroundProperty.ValueChanged -= HandleForegroundChanged;
            Gizmo.SelectedProperty.ValueChanged -= HandleSelectedChanged;
            // Cleared only after unsubscribing, because the unsubscriptions need Gizmo.
            Gizmo = null;

            base.OnDestroy();
        }

        private void UpdateMesh()
        {
            // Nothing is built while no mesh exists.
            if (Mesh == null)
                return;

            var positions = new Real3[3];
            var normals = new Real3[3];
            var connectivity = new Natural2[2];

            // Vertices are local to the anchor at the origin: vertex 1 is the spacing offset and
            // vertex 2 is the label position, both at z 0.
            positions[0] = Real3.Zero;
            positions[1] = new Real3(Gizmo.Annotation.Spacing, 0);
            positions[2] = new Real3(Gizmo.LabelPosition, 0);

            normals[0] = Real3.PositiveX3;
            normals[1] = Real3.PositiveX3;
            normals[2] = Real3.PositiveX3;

            // Two segments share vertex 1, giving a bent line from anchor to spacing point to
            // label.
            connectivity[0] = new Natural2(0, 1);
            connectivity[1] = new Natural2(1, 2);

            Mesh.SetWireframeData(3, 2, positions, normals, connectivity);
        }
        private void UpdateSurfaceConfig()
        {
            // The surface is hidden in every view mode, so only the wireframe is visible.
            foreach (var viewMode in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
            {
                var surfaceConfig = GetSurfaceConfig(viewMode);
                surfaceConfig.Visible = Logical.False;
                surfaceConfig.Billboard = Logical.True;
                surfaceConfig.Rescaling = Logical.True;
            }
        }
        private void UpdateWireframeConfig()
        {
            foreach (var viewMode in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
            {
                var wireframeConfig = GetWireframeConfig(viewMode);
                // Selected arrows draw white, and unselected ones use the gizmo's foreground
                // color.
                wireframeConfig.Tint = Gizmo.Selected ? Color.White : Gizmo.Foreground;
                wireframeConfig.Thickness = Gizmo.Thickness;
                wireframeConfig.Clipped = Logical.False;
                wireframeConfig.Bounding = BoundingMode.None;
                wireframeConfig.Visible = Logical.True;
                wireframeConfig.Billboard = Logical.True;
                wireframeConfig.Blending = BlendingMode.Opaque;
                // Layer 100 with clipping and bounding off places the line apart from ordinary
                // scene geometry.
                wireframeConfig.RenderLayer = 100;
            }
        }

        // Event Handling ----------------------------------------------------------------------
        private void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            UpdateMesh();
        }
        private void HandleSpacingChanged(object sender, ValueChangedArgs<Real2> e)
        {
            UpdateMesh();
        }
        private void HandleForegroundChanged(object sender, ValueChangedArgs<Color> e)
        {
            UpdateSurfaceConfig();
            UpdateWireframeConfig();
        }
        private void HandleSelectedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            UpdateSurfaceConfig();
            UpdateWireframeConfig();
        }
    }
}
