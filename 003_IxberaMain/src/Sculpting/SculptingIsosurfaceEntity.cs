using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main.Sculpting
{
    /// <summary>
    /// Composite mesh shown only as an opaque matcap isosurface; every other view mode hides both
    /// its surface and its wireframe.
    /// </summary>
    public class SculptingIsosurfaceEntity : CompositeMeshEntity
    {
		private void CreateSurfaceConfig()
		{
			GetSurfaceConfig(ViewMode.Model).Visible = false;
			GetSurfaceConfig(ViewMode.Design).Visible = false;
			GetSurfaceConfig(ViewMode.Sculpting).Visible = false;
			GetSurfaceConfig(ViewMode.Projection).Visible = false;
			GetSurfaceConfig(ViewMode.Isosurface).Visible = false;
			GetSurfaceConfig(ViewMode.Custom).Visible = false;
			
			// The composite isosurface view is the only mode left visible, opaque with back faces
			// culled and volume mapping.
			SurfaceConfig isoConfig = GetSurfaceConfig(ViewMode.CompositeIsosurface);
			isoConfig.Tint = Color.Clear;
			isoConfig.Graticule = false;
			isoConfig.Pointer = false;
			isoConfig.Clipped = true;
			isoConfig.Bounding = BoundingMode.None;
			isoConfig.Visible = true;
			isoConfig.Mapping = MappingMode.Volume;
			isoConfig.Rescaling = false;
			isoConfig.Filling = FillingMode.Faces;
			isoConfig.Culling = CullingMode.BackFaces;
			isoConfig.Blending = BlendingMode.Opaque;
			isoConfig.Lighting = LightingMode.MatCap;
			isoConfig.RenderLayer = 0;
			
			GetSurfaceConfig(ViewMode.CompositeProjection).Visible = false;
		}

		/// <summary>
		/// No view mode draws a wireframe for this entity.
		/// </summary>
		private void CreateWireframeConfig()
		{
			GetWireframeConfig(ViewMode.Model).Visible = false;
			GetWireframeConfig(ViewMode.Design).Visible = false;
			GetWireframeConfig(ViewMode.Sculpting).Visible = false;
			GetWireframeConfig(ViewMode.Projection).Visible = false;
			GetWireframeConfig(ViewMode.Isosurface).Visible = false;
			GetWireframeConfig(ViewMode.Custom).Visible = false;
			GetWireframeConfig(ViewMode.CompositeIsosurface).Visible = false;
			GetWireframeConfig(ViewMode.CompositeProjection).Visible = false;
		}

		/// <summary>
		/// The constructor applies the display configs once, so later changes to a mode's config
		/// are not reset by it.
		/// </summary>
		public SculptingIsosurfaceEntity(AlignedBox worldBounds, Natural3 gridResolution) : base(worldBounds, gridResolution)
		{
			CreateSurfaceConfig();
		    CreateWireframeConfig();
		}
	}
}
