/*
 * Sets up a composite mesh entity that draws only in the CompositeIsosurface view mode. There it
 * shows opaque, volume-mapped faces lit by MatCap. The constructor passes bounds and resolution to
 * the base class first, so the per-mode configs already exist when it overrides them.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main.Sculpting
{
    public class SculptingIsosurfaceEntity : CompositeMeshEntity
    {
		/// <summary>
		/// Hides the surface in every other mode, including CompositeProjection. In
		/// CompositeIsosurface it uses a clear tint, no graticule or pointer, clipping on,
		/// back-face culling and volume mapping on render layer 0.
		/// </summary>
		private void CreateSurfaceConfig()
		{
			GetSurfaceConfig(ViewMode.Model).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Design).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Sculpting).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Projection).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Isosurface).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Custom).Visible = Logical.False;
			
			SurfaceConfig isoConfig = GetSurfaceConfig(ViewMode.CompositeIsosurface);
			isoConfig.Tint = Color.Clear;
			isoConfig.Graticule = Logical.False;
			isoConfig.Pointer = Logical.False;
			isoConfig.Clipped = Logical.True;
			isoConfig.Bounding = BoundingMode.None;
			isoConfig.Visible = Logical.True;
			isoConfig.Mapping = MappingMode.Volume;
			isoConfig.Rescaling = Logical.False;
			isoConfig.Filling = FillingMode.Faces;
			isoConfig.Culling = CullingMode.BackFaces;
			isoConfig.Blending = BlendingMode.Opaque;
			isoConfig.Lighting = LightingMode.MatCap;
			isoConfig.RenderLayer = 0;
			
			GetSurfaceConfig(ViewMode.CompositeProjection).Visible = Logical.False;
		}

		/// <summary>
		/// Hides the wireframe in all eight view modes, so this entity shows only as a filled
		/// surface.
		/// </summary>
		private void CreateWireframeConfig()
		{
			GetWireframeConfig(ViewMode.Model).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Design).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Sculpting).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Projection).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Isosurface).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Custom).Visible = Logical.False;
			GetWireframeConfig(ViewMode.CompositeIsosurface).Visible = Logical.False;
			GetWireframeConfig(ViewMode.CompositeProjection).Visible = Logical.False;
		}

		/// <summary>
		/// The surface config must be applied before the wireframe config is irrelevant, since they
		/// touch separate settings. Both run after the base constructor has built the grid from
		/// worldBounds and gridResolution.
		/// </summary>
		public SculptingIsosurfaceEntity(AlignedBox worldBounds, Natural3 gridResolution) : base(worldBounds, gridResolution)
		{
			CreateSurfaceConfig();
		    CreateWireframeConfig();
		}
	}
}
