/*
 * Presets how the entity is drawn in each view mode: the surface is shown only in Isosurface mode,
 * and the wireframe is hidden in every mode configured here. The constructor runs the surface
 * setup and then the wireframe setup; each fetches the per-mode config with GetSurfaceConfig or
 * GetWireframeConfig and assigns every field it lists. The five non-isosurface surface blocks are
 * identical to one another, and all six wireframe blocks are identical too, so a change meant for
 * all of them must be repeated in each block.
 */
using Ixbera.Base;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    public class IsosurfaceEntity : RenderableEntity
    {
        /// <summary>
        /// Model, Design, Sculpting, Projection and Custom all get the same hidden, untinted,
        /// unclipped setup with no mapping and Blinn-Phong lighting; only the Isosurface block
        /// differs.
        /// </summary>
        void CreateSurfaceConfig()
        {
            var modeModel = GetSurfaceConfig(ViewMode.Model);
            modeModel.Tint = Color.Clear;
            modeModel.Graticule = Logical.False;
            modeModel.Pointer = Logical.False;
            modeModel.Clipped = Logical.False;
            modeModel.Bounding = BoundingMode.None;
            modeModel.Visible = Logical.False;
            modeModel.Mapping = MappingMode.None;
            modeModel.Rescaling = Logical.False;
            modeModel.Filling = FillingMode.Faces;
            modeModel.Culling = CullingMode.BackFaces;
            modeModel.Blending = BlendingMode.Opaque;
            modeModel.Lighting = LightingMode.BlinnPhong;
            modeModel.RenderLayer = 0;

            var modeDesign = GetSurfaceConfig(ViewMode.Design);
            modeDesign.Tint = Color.Clear;
            modeDesign.Graticule = Logical.False;
            modeDesign.Pointer = Logical.False;
            modeDesign.Clipped = Logical.False;
            modeDesign.Bounding = BoundingMode.None;
            modeDesign.Visible = Logical.False;
            modeDesign.Mapping = MappingMode.None;
            modeDesign.Rescaling = Logical.False;
            modeDesign.Filling = FillingMode.Faces;
            modeDesign.Culling = CullingMode.BackFaces;
            modeDesign.Blending = BlendingMode.Opaque;
            modeDesign.Lighting = LightingMode.BlinnPhong;
            modeDesign.RenderLayer = 0;

            var modeSculpting = GetSurfaceConfig(ViewMode.Sculpting);
            modeSculpting.Tint = Color.Clear;
            modeSculpting.Graticule = Logical.False;
            modeSculpting.Pointer = Logical.False;
            modeSculpting.Clipped = Logical.False;
            modeSculpting.Bounding = BoundingMode.None;
            modeSculpting.Visible = Logical.False;
            modeSculpting.Mapping = MappingMode.None;
            modeSculpting.Rescaling = Logical.False;
            modeSculpting.Filling = FillingMode.Faces;
            modeSculpting.Culling = CullingMode.BackFaces;
            modeSculpting.Blending = BlendingMode.Opaque;
            modeSculpting.Lighting = LightingMode.BlinnPhong;
            modeSculpting.RenderLayer = 0;

            // The Projection config is held in a variable named modeVolume; it still receives the
            // same hidden setup as the other non-isosurface modes.
            var modeVolume = GetSurfaceConfig(ViewMode.Projection);
            modeVolume.Tint = Color.Clear;
            modeVolume.Graticule = Logical.False;
            modeVolume.Pointer = Logical.False;
            modeVolume.Clipped = Logical.False;
            modeVolume.Bounding = BoundingMode.None;
            modeVolume.Visible = Logical.False;
            modeVolume.Mapping = MappingMode.None;
            modeVolume.Rescaling = Logical.False;
            modeVolume.Filling = FillingMode.Faces;
            modeVolume.Culling = CullingMode.BackFaces;
            modeVolume.Blending = BlendingMode.Opaque;
            modeVolume.Lighting = LightingMode.BlinnPhong;
            modeVolume.RenderLayer = 0;

            // The only visible surface mode: white tint, graticule on, clipping on, volume mapping
            // and MatCap lighting in place of Blinn-Phong, while face filling, back-face culling,
            // opaque blending and render layer 0 match the other modes.
            var modeIsosurface = GetSurfaceConfig(ViewMode.Isosurface);
            modeIsosurface.Tint = Color.White;
            modeIsosurface.Graticule = Logical.True;
            modeIsosurface.Pointer = Logical.False;
            modeIsosurface.Clipped = Logical.True;
            modeIsosurface.Bounding = BoundingMode.None;
            modeIsosurface.Visible = Logical.True;
            modeIsosurface.Mapping = MappingMode.Volume;
            modeIsosurface.Rescaling = Logical.False;
            modeIsosurface.Filling = FillingMode.Faces;
            modeIsosurface.Culling = CullingMode.BackFaces;
            modeIsosurface.Blending = BlendingMode.Opaque;
            modeIsosurface.Lighting = LightingMode.MatCap;
            modeIsosurface.RenderLayer = 0;

            var modeCustom = GetSurfaceConfig(ViewMode.Custom);
            modeCustom.Tint = Color.Clear;
            modeCustom.Graticule = Logical.False;
            modeCustom.Pointer = Logical.False;
            modeCustom.Clipped = Logical.False;
            modeCustom.Bounding = BoundingMode.None;
            modeCustom.Visible = Logical.False;
            modeCustom.Mapping = MappingMode.None;
            modeCustom.Rescaling = Logical.False;
            modeCustom.Filling = FillingMode.Faces;
            modeCustom.Culling = CullingMode.BackFaces;
            modeCustom.Blending = BlendingMode.Opaque;
            modeCustom.Lighting = LightingMode.BlinnPhong;
            modeCustom.RenderLayer = 0;
        }

        /// <summary>
        /// Every mode gets a hidden, untinted, opaque wireframe of thickness 1 on render layer 0,
        /// so in Isosurface mode the entity is drawn through its faces alone.
        /// </summary>
        void CreateWireframeConfig()
        {
            var modeModel = GetWireframeConfig(ViewMode.Model);
            modeModel.Tint = Color.Clear;
            modeModel.Thickness = 1.0;
            modeModel.Clipped = Logical.False;
            modeModel.Bounding = BoundingMode.None;
            modeModel.Visible = Logical.False;
            modeModel.Blending = BlendingMode.Opaque;
            modeModel.RenderLayer = 0;

            var modeDesign = GetWireframeConfig(ViewMode.Design);
            modeDesign.Tint = Color.Clear;
            modeDesign.Thickness = 1.0;
            modeDesign.Clipped = Logical.False;
            modeDesign.Bounding = BoundingMode.None;
            modeDesign.Visible = Logical.False;
            modeDesign.Blending = BlendingMode.Opaque;
            modeDesign.RenderLayer = 0;

            var modeSculpting = GetWireframeConfig(ViewMode.Sculpting);
            modeSculpting.Tint = Color.Clear;
            modeSculpting.Thickness = 1.0;
            modeSculpting.Clipped = Logical.False;
            modeSculpting.Bounding = BoundingMode.None;
            modeSculpting.Visible = Logical.False;
            modeSculpting.Blending = BlendingMode.Opaque;
            modeSculpting.RenderLayer = 0;

            var modeProjection = GetWireframeConfig(ViewMode.Projection);
            modeProjection.Tint = Color.Clear;
            modeProjection.Thickness = 1.0;
            modeProjection.Clipped = Logical.False;
            modeProjection.Bounding = BoundingMode.None;
            modeProjection.Visible = Logical.False;
            modeProjection.Blending = BlendingMode.Opaque;
            modeProjection.RenderLayer = 0;

            var modeIsosurface = GetWireframeConfig(ViewMode.Isosurface);
            modeIsosurface.Tint = Color.Clear;
            // The integer literal 1 converts to the same 1.0 thickness used by the other modes.
            modeIsosurface.Thickness = 1;
            modeIsosurface.Clipped = Logical.False;
            modeIsosurface.Bounding = BoundingMode.None;
            modeIsosurface.Visible = Logical.False;
            modeIsosurface.Blending = BlendingMode.Opaque;
            modeIsosurface.RenderLayer = 0;

            var modeCustom = GetWireframeConfig(ViewMode.Custom);
            modeCustom.Tint = Color.Clear;
            modeCustom.Thickness = 1.0;
            modeCustom.Clipped = Logical.False;
            modeCustom.Bounding = BoundingMode.None;
            modeCustom.Visible = Logical.False;
            modeCustom.Blending = BlendingMode.Opaque;
            modeCustom.RenderLayer = 0;
        }

        /// <summary>
        /// The presets are applied here, once, when the entity is constructed.
        /// </summary>
        public IsosurfaceEntity()
        {
            CreateSurfaceConfig();
            CreateWireframeConfig();
        }
    }
}
