using Ixbera.Base;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    /// <summary>
    /// Entity whose surface is shown only in the Isosurface view mode; every other mode hides both
    /// surface and wireframe.
    /// </summary>
    public class IsosurfaceEntity : RenderableEntity
    {
        void CreateSurfaceConfig()
        {
            // Each mode gets the full set of settings, so nothing depends on the defaults returned
            // by GetSurfaceConfig.
            var modeModel = GetSurfaceConfig(ViewMode.Model);
            modeModel.Tint = Color.Clear;
            modeModel.Graticule = false;
            modeModel.Pointer = false;
            modeModel.Clipped = false;
            modeModel.Bounding = BoundingMode.None;
            modeModel.Visible = false;
            modeModel.Mapping = MappingMode.None;
            modeModel.Rescaling = false;
            modeModel.Filling = FillingMode.Faces;
            modeModel.Culling = CullingMode.BackFaces;
            modeModel.Blending = BlendingMode.Opaque;
            modeModel.Lighting = LightingMode.BlinnPhong;
            modeModel.RenderLayer = 0;

            var modeDesign = GetSurfaceConfig(ViewMode.Design);
            modeDesign.Tint = Color.Clear;
            modeDesign.Graticule = false;
            modeDesign.Pointer = false;
            modeDesign.Clipped = false;
            modeDesign.Bounding = BoundingMode.None;
            modeDesign.Visible = false;
            modeDesign.Mapping = MappingMode.None;
            modeDesign.Rescaling = false;
            modeDesign.Filling = FillingMode.Faces;
            modeDesign.Culling = CullingMode.BackFaces;
            modeDesign.Blending = BlendingMode.Opaque;
            modeDesign.Lighting = LightingMode.BlinnPhong;
            modeDesign.RenderLayer = 0;

            var modeSculpting = GetSurfaceConfig(ViewMode.Sculpting);
            modeSculpting.Tint = Color.Clear;
            modeSculpting.Graticule = false;
            modeSculpting.Pointer = false;
            modeSculpting.Clipped = false;
            modeSculpting.Bounding = BoundingMode.None;
            modeSculpting.Visible = false;
            modeSculpting.Mapping = MappingMode.None;
            modeSculpting.Rescaling = false;
            modeSculpting.Filling = FillingMode.Faces;
            modeSculpting.Culling = CullingMode.BackFaces;
            modeSculpting.Blending = BlendingMode.Opaque;
            modeSculpting.Lighting = LightingMode.BlinnPhong;
            modeSculpting.RenderLayer = 0;

            // Despite the variable name, this configures the Projection view mode.
            var modeVolume = GetSurfaceConfig(ViewMode.Projection);
            modeVolume.Tint = Color.Clear;
            modeVolume.Graticule = false;
            modeVolume.Pointer = false;
            modeVolume.Clipped = false;
            modeVolume.Bounding = BoundingMode.None;
            modeVolume.Visible = false;
            modeVolume.Mapping = MappingMode.None;
            modeVolume.Rescaling = false;
            modeVolume.Filling = FillingMode.Faces;
            modeVolume.Culling = CullingMode.BackFaces;
            modeVolume.Blending = BlendingMode.Opaque;
            modeVolume.Lighting = LightingMode.BlinnPhong;
            modeVolume.RenderLayer = 0;

            // The only visible mode: white tint, graticule, clipping, volume mapping and MatCap
            // lighting, unlike the hidden modes, which use BlinnPhong.
            var modeIsosurface = GetSurfaceConfig(ViewMode.Isosurface);
            modeIsosurface.Tint = Color.White;
            modeIsosurface.Graticule = true;
            modeIsosurface.Pointer = false;
            modeIsosurface.Clipped = true;
            modeIsosurface.Bounding = BoundingMode.None;
            modeIsosurface.Visible = true;
            modeIsosurface.Mapping = MappingMode.Volume;
            modeIsosurface.Rescaling = false;
            modeIsosurface.Filling = FillingMode.Faces;
            modeIsosurface.Culling = CullingMode.BackFaces;
            modeIsosurface.Blending = BlendingMode.Opaque;
            modeIsosurface.Lighting = LightingMode.MatCap;
            modeIsosurface.RenderLayer = 0;

            var modeCustom = GetSurfaceConfig(ViewMode.Custom);
            modeCustom.Tint = Color.Clear;
            modeCustom.Graticule = false;
            modeCustom.Pointer = false;
            modeCustom.Clipped = false;
            modeCustom.Bounding = BoundingMode.None;
            modeCustom.Visible = false;
            modeCustom.Mapping = MappingMode.None;
            modeCustom.Rescaling = false;
            modeCustom.Filling = FillingMode.Faces;
            modeCustom.Culling = CullingMode.BackFaces;
            modeCustom.Blending = BlendingMode.Opaque;
            modeCustom.Lighting = LightingMode.BlinnPhong;
            modeCustom.RenderLayer = 0;
        }

        /// <summary>
        /// The wireframe is hidden in every view mode, including Isosurface.
        /// </summary>
        void CreateWireframeConfig()
        {
            var modeModel = GetWireframeConfig(ViewMode.Model);
            modeModel.Tint = Color.Clear;
            modeModel.Thickness = 1.0;
            modeModel.Clipped = false;
            modeModel.Bounding = BoundingMode.None;
            modeModel.Visible = false;
            modeModel.Blending = BlendingMode.Opaque;
            modeModel.RenderLayer = 0;

            var modeDesign = GetWireframeConfig(ViewMode.Design);
            modeDesign.Tint = Color.Clear;
            modeDesign.Thickness = 1.0;
            modeDesign.Clipped = false;
            modeDesign.Bounding = BoundingMode.None;
            modeDesign.Visible = false;
            modeDesign.Blending = BlendingMode.Opaque;
            modeDesign.RenderLayer = 0;

            var modeSculpting = GetWireframeConfig(ViewMode.Sculpting);
            modeSculpting.Tint = Color.Clear;
            modeSculpting.Thickness = 1.0;
            modeSculpting.Clipped = false;
            modeSculpting.Bounding = BoundingMode.None;
            modeSculpting.Visible = false;
            modeSculpting.Blending = BlendingMode.Opaque;
            modeSculpting.RenderLayer = 0;

            var modeProjection = GetWireframeConfig(ViewMode.Projection);
            modeProjection.Tint = Color.Clear;
            modeProjection.Thickness = 1.0;
            modeProjection.Clipped = false;
            modeProjection.Bounding = BoundingMode.None;
            modeProjection.Visible = false;
            modeProjection.Blending = BlendingMode.Opaque;
            modeProjection.RenderLayer = 0;

            var modeIsosurface = GetWireframeConfig(ViewMode.Isosurface);
            modeIsosurface.Tint = Color.Clear;
            modeIsosurface.Thickness = 1;
            modeIsosurface.Clipped = false;
            modeIsosurface.Bounding = BoundingMode.None;
            modeIsosurface.Visible = false;
            modeIsosurface.Blending = BlendingMode.Opaque;
            modeIsosurface.RenderLayer = 0;

            var modeCustom = GetWireframeConfig(ViewMode.Custom);
            modeCustom.Tint = Color.Clear;
            modeCustom.Thickness = 1.0;
            modeCustom.Clipped = false;
            modeCustom.Bounding = BoundingMode.None;
            modeCustom.Visible = false;
            modeCustom.Blending = BlendingMode.Opaque;
            modeCustom.RenderLayer = 0;
        }

        /// <summary>
        /// Surface settings are applied before wireframe settings; both are set once, at
        /// construction.
        /// </summary>
        public IsosurfaceEntity()
        {
            CreateSurfaceConfig();
            CreateWireframeConfig();
        }
    }
}
