/*
 * Sets up each view mode's drawing settings for a surface entity when it is constructed. The
 * constructor fills the surface settings first and the wireframe settings second, each time
 * fetching a mode's config object and writing to it. Of the six modes touched, the surface is
 * shown only in Projection and Isosurface, and the wireframe is hidden in all six.
 */
using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
	public class ModelSurfaceEntity : RenderableEntity
	{
		/// <summary>
		/// Hidden modes get only their Visible flag written, so every other setting of those
		/// configs stays as GetSurfaceConfig returned it.
		/// </summary>
		private void CreateSurfaceConfig()
		{
			SurfaceConfig cModel = GetSurfaceConfig(ViewMode.Model);
			cModel.Visible    = Logical.False;

			SurfaceConfig cDesign = GetSurfaceConfig(ViewMode.Design);
			cDesign.Visible    = Logical.False;

			SurfaceConfig cSculpting = GetSurfaceConfig(ViewMode.Sculpting);
			cSculpting.Visible    = Logical.False;

			SurfaceConfig cProjection = GetSurfaceConfig(ViewMode.Projection);
			cProjection.Tint        = Color.White;
			cProjection.Graticule   = Logical.True;
			cProjection.Pointer     = Logical.False;
			cProjection.Clipped     = Logical.True;
			cProjection.Bounding    = BoundingMode.None;
			cProjection.Visible     = Logical.True;
			cProjection.Mapping     = MappingMode.Volume;
			cProjection.Rescaling   = Logical.False;
			cProjection.PlaneProjection = Logical.False;
			cProjection.Filling     = FillingMode.Faces;
			cProjection.Culling     = CullingMode.BackFaces;
			cProjection.Blending    = BlendingMode.Opaque;
			cProjection.Lighting    = LightingMode.MatCap;
			cProjection.RenderLayer = 0;

			SurfaceConfig cIsosurface = GetSurfaceConfig(ViewMode.Isosurface);
			// With saturation 0 the hue is ignored, so this is a grey of lightness 0.5 with 0.4 as
			// the fourth argument; it goes with the translucent blending set below.
			cIsosurface.Tint        = Color.FromHSL(0.0, 0.0, 0.5, 0.4);
			cIsosurface.Graticule   = Logical.False;
			cIsosurface.Pointer     = Logical.False;
			cIsosurface.Clipped     = Logical.True;
			cIsosurface.Bounding    = BoundingMode.None;
			cIsosurface.Visible     = Logical.True;
			cIsosurface.Mapping     = MappingMode.None;
			cIsosurface.Rescaling   = Logical.False;
			cIsosurface.PlaneProjection = Logical.False;
			cIsosurface.Filling     = FillingMode.Faces;
			// Unlike Projection, culling is off here, so with translucent blending both sides of
			// the isosurface get drawn.
			cIsosurface.Culling     = CullingMode.None;
			cIsosurface.Blending    = BlendingMode.Translucent;
			cIsosurface.Lighting    = LightingMode.BlinnPhong;
			cIsosurface.RenderLayer = 0;

			SurfaceConfig cCustom = GetSurfaceConfig(ViewMode.Custom);
			cCustom.Visible    = Logical.False;
		}

		private void CreateWireframeConfig()
		{
			WireframeConfig wModel = GetWireframeConfig(ViewMode.Model);
			wModel.Visible = Logical.False;

			WireframeConfig wDesign = GetWireframeConfig(ViewMode.Design);
			wDesign.Visible = Logical.False;

			WireframeConfig wSculpting = GetWireframeConfig(ViewMode.Sculpting);
			wSculpting.Visible = Logical.False;

			WireframeConfig wProjection = GetWireframeConfig(ViewMode.Projection);
			wProjection.Visible = Logical.False;

			WireframeConfig wIsosurface = GetWireframeConfig(ViewMode.Isosurface);
			wIsosurface.Visible = Logical.False;

			WireframeConfig wCustom = GetWireframeConfig(ViewMode.Custom);
			wCustom.Visible = Logical.False;
		}

		public ModelSurfaceEntity()
		{
			// The two helpers write to different config objects, one surface type and one
			// wireframe type, so swapping their order would not change the result.
			CreateSurfaceConfig();
			CreateWireframeConfig();
		}
	}
}
