/*
 * Builds a small camera-facing circle that marks a pivot point and holds an entity group parented
 * to it. The constructor first attaches ShadowEntities to the pivot. It then writes a circle into
 * the inherited Mesh and fills the surface and wireframe configs for the six view modes Model,
 * Design, Sculpting, Projection, Isosurface and Custom. In every one of these modes the filled
 * surface is hidden and the wireframe is shown. As a result the pivot appears as a white outline
 * drawn on render layer 100. All colours come from the single Tint property, so the pivot has no
 * per-mode colour.
 */
namespace Ixbera.Main
{
    using Ixbera.Base;
    using Ixbera.Base.Math;
    using Ixbera.Main.Data;
    using Ixbera.Main.Design;
    using Ixbera.Main.Engine;

    public sealed class GizmoPivot : GizmoEntity
    {
        /// <summary>
        /// Entity group whose Parent is this pivot; the pivot creates and parents it here but adds
        /// no members to it itself.
        /// </summary>
        public EntityGroup ShadowEntities { get; }

        /// <summary>
        /// Fixed white, read by all twelve config blocks below, so changing this one getter
        /// recolours both the surface and the wireframe in every view mode.
        /// </summary>
        public Color Tint => Color.White;

        public GizmoPivot() : base()
        {
            ShadowEntities = new EntityGroup();
            // The cast only selects the GizmoEntity type for the Parent assignment; the group is
            // attached before the mesh and configs are built.
            ShadowEntities.Parent = (GizmoEntity)this;

            // Writes a circle into the inherited Mesh at the local origin, passing 0.25 and 64 as
            // its remaining size and resolution arguments; the wireframe configs below draw this
            // mesh.
            MeshBuilder.CreateCircle(Mesh, Real3.Zero, 0.25f, 64);
            CreateSurfaceConfig1();
            CreateWireframeConfig1();
        }

        /// <summary>
        /// Gives every view mode the same surface settings; because Visible is False in each, these
        /// settings only matter if a caller later turns a surface back on, and any change here must
        /// be repeated in all six blocks to keep the modes consistent.
        /// </summary>
        private void CreateSurfaceConfig1()
        {
            // GetSurfaceConfig returns the config object for a mode, and the block edits it in
            // place; nothing is stored or returned.
            var viewModelConfig = GetSurfaceConfig(ViewMode.Model);
            viewModelConfig.Tint = Tint;
            viewModelConfig.Graticule = Logical.False;
            viewModelConfig.Pointer = Logical.False;
            viewModelConfig.Clipped = Logical.False;
            viewModelConfig.Bounding = BoundingMode.None;
            // Hides the filled circle in this mode, leaving only the wireframe outline set up in
            // CreateWireframeConfig1 visible.
            viewModelConfig.Visible = Logical.False;
            viewModelConfig.Mapping = MappingMode.None;
            // Rescaling and Billboard are both on, so a surface, if made visible, would turn to
            // face the camera like the wireframe does.
            viewModelConfig.Rescaling = Logical.True;
            viewModelConfig.Billboard = Logical.True;
            // Filled faces, no culling, opaque and unlit: a shown surface would be a flat white
            // disc visible from both sides.
            viewModelConfig.Filling = FillingMode.Faces;
            viewModelConfig.Culling = CullingMode.None;
            viewModelConfig.Blending = BlendingMode.Opaque;
            viewModelConfig.Lighting = LightingMode.Unlit;
            // Layer 100 matches the wireframe configs here and the surface configs in
            // GizmoTransform, keeping the pivot on the same layer as the transform gizmo.
            viewModelConfig.RenderLayer = 100;

            var designModelConfig = GetSurfaceConfig(ViewMode.Design);
            designModelConfig.Tint = Tint;
            designModelConfig.Graticule = Logical.False;
            designModelConfig.Pointer = Logical.False;
            designModelConfig.Clipped = Logical.False;
            designModelConfig.Bounding = BoundingMode.None;
            designModelConfig.Visible = Logical.False;
            designModelConfig.Mapping = MappingMode.None;
            designModelConfig.Rescaling = Logical.True;
            designModelConfig.Billboard = Logical.True;
            designModelConfig.Filling = FillingMode.Faces;
            designModelConfig.Culling = CullingMode.None;
            designModelConfig.Blending = BlendingMode.Opaque;
            designModelConfig.Lighting = LightingMode.Unlit;
            designModelConfig.RenderLayer = 100;

            // Same settings as the Model and Design blocks; only the view mode passed to
            // GetSurfaceConfig differs.
            var sculptingModelConfig = GetSurfaceConfig(ViewMode.Sculpting);
            sculptingModelConfig.Tint = Tint;
            sculptingModelConfig.Graticule = Logical.False;
            sculptingModelConfig.Pointer = Logical.False;
            sculptingModelConfig.Clipped = Logical.False;
            sculptingModelConfig.Bounding = BoundingMode.None;
            sculptingModelConfig.Visible = Logical.False;
            sculptingModelConfig.Mapping = MappingMode.None;
            sculptingModelConfig.Rescaling = Logical.True;
            sculptingModelConfig.Billboard = Logical.True;
            sculptingModelConfig.Filling = FillingMode.Faces;
            sculptingModelConfig.Culling = CullingMode.None;
            sculptingModelConfig.Blending = BlendingMode.Opaque;
            sculptingModelConfig.Lighting = LightingMode.Unlit;
            sculptingModelConfig.RenderLayer = 100;

            var projectionModelConfig = GetSurfaceConfig(ViewMode.Projection);
            projectionModelConfig.Tint = Tint;
            projectionModelConfig.Graticule = Logical.False;
            projectionModelConfig.Pointer = Logical.False;
            projectionModelConfig.Clipped = Logical.False;
            projectionModelConfig.Bounding = BoundingMode.None;
            projectionModelConfig.Visible = Logical.False;
            projectionModelConfig.Mapping = MappingMode.None;
            projectionModelConfig.Rescaling = Logical.True;
            projectionModelConfig.Billboard = Logical.True;
            projectionModelConfig.Filling = FillingMode.Faces;
            projectionModelConfig.Culling = CullingMode.None;
            projectionModelConfig.Blending = BlendingMode.Opaque;
            projectionModelConfig.Lighting = LightingMode.Unlit;
            projectionModelConfig.RenderLayer = 100;


            // Isosurface and Custom modes repeat the settings too, so the surface stays hidden in
            // all six modes listed.
            var isosurfaceModelConfig = GetSurfaceConfig(ViewMode.Isosurface);
            isosurfaceModelConfig.Tint = Tint;
            isosurfaceModelConfig.Graticule = Logical.False;
            isosurfaceModelConfig.Pointer = Logical.False;
            isosurfaceModelConfig.Clipped = Logical.False;
            isosurfaceModelConfig.Bounding = BoundingMode.None;
            isosurfaceModelConfig.Visible = Logical.False;
            isosurfaceModelConfig.Mapping = MappingMode.None;
            isosurfaceModelConfig.Rescaling = Logical.True;
            isosurfaceModelConfig.Billboard = Logical.True;
            isosurfaceModelConfig.Filling = FillingMode.Faces;
            isosurfaceModelConfig.Culling = CullingMode.None;
            isosurfaceModelConfig.Blending = BlendingMode.Opaque;
            isosurfaceModelConfig.Lighting = LightingMode.Unlit;
            isosurfaceModelConfig.RenderLayer = 100;


            var customModelConfig = GetSurfaceConfig(ViewMode.Custom);
            customModelConfig.Tint = Tint;
            customModelConfig.Graticule = Logical.False;
            customModelConfig.Pointer = Logical.False;
            customModelConfig.Clipped = Logical.False;
            customModelConfig.Bounding = BoundingMode.None;
            customModelConfig.Visible = Logical.False;
            customModelConfig.Mapping = MappingMode.None;
            customModelConfig.Rescaling = Logical.True;
            customModelConfig.Billboard = Logical.True;
            customModelConfig.Filling = FillingMode.Faces;
            customModelConfig.Culling = CullingMode.None;
            customModelConfig.Blending = BlendingMode.Opaque;
            customModelConfig.Lighting = LightingMode.Unlit;
            customModelConfig.RenderLayer = 100;
        }

        /// <summary>
        /// Wireframe settings for the same six modes; unlike the surfaces these are Visible, so the
        /// pivot shows as a thin white circle outline in each mode.
        /// </summary>
        private void CreateWireframeConfig1()
        {
            var viewModelConfig = GetWireframeConfig(ViewMode.Model);
            viewModelConfig.Tint = Tint;
            // Thickness 1 for every mode; there is no per-mode line width.
            viewModelConfig.Thickness = 1f;
            viewModelConfig.Clipped = Logical.False;
            viewModelConfig.Bounding = BoundingMode.None;
            // True in every block, which is what makes the outline the only visible part of the
            // pivot.
            viewModelConfig.Visible = Logical.True;
            // Billboarding keeps the circle facing the camera whatever the pivot's own rotation.
            viewModelConfig.Billboard = Logical.True;
            viewModelConfig.Blending = BlendingMode.Opaque;
            viewModelConfig.RenderLayer = 100;

            var designModelConfig = GetWireframeConfig(ViewMode.Design);
            designModelConfig.Tint = Tint;
            designModelConfig.Thickness = 1f;
            designModelConfig.Clipped = Logical.False;
            designModelConfig.Bounding = BoundingMode.None;
            designModelConfig.Visible = Logical.True;
            designModelConfig.Billboard = Logical.True;
            designModelConfig.Blending = BlendingMode.Opaque;
            designModelConfig.RenderLayer = 100;

            var sculptingModelConfig = GetWireframeConfig(ViewMode.Sculpting);
            sculptingModelConfig.Tint = Tint;
            sculptingModelConfig.Thickness = 1f;
            sculptingModelConfig.Clipped = Logical.False;
            sculptingModelConfig.Bounding = BoundingMode.None;
            sculptingModelConfig.Visible = Logical.True;
            sculptingModelConfig.Billboard = Logical.True;
            sculptingModelConfig.Blending = BlendingMode.Opaque;
            sculptingModelConfig.RenderLayer = 100;

            var projectionModelConfig = GetWireframeConfig(ViewMode.Projection);
            projectionModelConfig.Tint = Tint;
            projectionModelConfig.Thickness = 1f;
            projectionModelConfig.Clipped = Logical.False;
            projectionModelConfig.Bounding = BoundingMode.None;
            projectionModelConfig.Visible = Logical.True;
            projectionModelConfig.Billboard = Logical.True;
            projectionModelConfig.Blending = BlendingMode.Opaque;
            projectionModelConfig.RenderLayer = 100;

            var isosurfaceModelConfig = GetWireframeConfig(ViewMode.Isosurface);
            isosurfaceModelConfig.Tint = Tint;
            isosurfaceModelConfig.Thickness = 1f;
            isosurfaceModelConfig.Clipped = Logical.False;
            isosurfaceModelConfig.Bounding = BoundingMode.None;
            isosurfaceModelConfig.Visible = Logical.True;
            isosurfaceModelConfig.Billboard = Logical.True;
            isosurfaceModelConfig.Blending = BlendingMode.Opaque;
            isosurfaceModelConfig.RenderLayer = 100;

            // Custom mode gets the same outline as the other five; a new view mode would need its
            // own block in both methods to be configured.
            var customModelConfig = GetWireframeConfig(ViewMode.Custom);
            customModelConfig.Tint = Tint;
            customModelConfig.Thickness = 1f;
            customModelConfig.Clipped = Logical.False;
            customModelConfig.Bounding = BoundingMode.None;
            customModelConfig.Visible = Logical.True;
            customModelConfig.Billboard = Logical.True;
            customModelConfig.Blending = BlendingMode.Opaque;
            customModelConfig.RenderLayer = 100;
        }
    }
}
