using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
	/// <summary>
	/// Surface entity whose defaults show the surface only in Projection and Isosurface view modes;
	/// every other mode hides it and all wireframes stay hidden.
	/// </summary>
	public class ModelSurfaceEntity : RenderableEntity
	{
		/// <summary>
		/// Mutates the configs returned per mode, so only the listed fields change; anything not
		/// set here keeps the config's own default.
		/// </summary>
		private void CreateSurfaceConfig()
		{
			SurfaceConfig cModel = GetSurfaceConfig(ViewMode.Model);
			cModel.Visible    = Logical.FALSE;

			SurfaceConfig cDesign = GetSurfaceConfig(ViewMode.Design);
			cDesign.Visible    = Logical.FALSE;

			SurfaceConfig cSculpting = GetSurfaceConfig(ViewMode.Sculpting);
			cSculpting.Visible    = Logical.FALSE;

			SurfaceConfig cProjection = GetSurfaceConfig(ViewMode.Projection);
			cProjection.Tint        = Color.White;
			cProjection.Graticule   = Logical.TRUE;
			cProjection.Pointer     = Logical.FALSE;
			cProjection.Clipped     = Logical.TRUE;
			cProjection.Bounding    = BoundingMode.None;
			cProjection.Visible     = Logical.TRUE;
			cProjection.Mapping     = MappingMode.Volume;
			cProjection.Rescaling   = Logical.FALSE;
			cProjection.PlaneProjection = Logical.FALSE;
			cProjection.Filling     = FillingMode.Faces;
			cProjection.Culling     = CullingMode.BackFaces;
			cProjection.Blending    = BlendingMode.Opaque;
			cProjection.Lighting    = LightingMode.MatCap;
			cProjection.RenderLayer = 0;

			SurfaceConfig cIsosurface = GetSurfaceConfig(ViewMode.Isosurface);
			// Mid-grey with alpha 0.4, paired with translucent blending so inner structure stays
			// visible through the surface.
			cIsosurface.Tint        = Color.FromHSL(0.0, 0.0, 0.5, 0.4);
			cIsosurface.Graticule   = Logical.FALSE;
			cIsosurface.Pointer     = Logical.FALSE;
			cIsosurface.Clipped     = Logical.TRUE;
			cIsosurface.Bounding    = BoundingMode.None;
			cIsosurface.Visible     = Logical.TRUE;
			cIsosurface.Mapping     = MappingMode.None;
			cIsosurface.Rescaling   = Logical.FALSE;
			cIsosurface.PlaneProjection = Logical.FALSE;
			cIsosurface.Filling     = FillingMode.Faces;
			// Culling is off because a translucent surface should show its back faces through the
			// front ones.
			cIsosurface.Culling     = CullingMode.None;
			cIsosurface.Blending    = BlendingMode.Translucent;
			cIsosurface.Lighting    = LightingMode.BlinnPhong;
			cIsosurface.RenderLayer = 0;

			SurfaceConfig cCustom = GetSurfaceConfig(ViewMode.Custom);
			cCustom.Visible    = Logical.FALSE;
		}

		private void CreateWireframeConfig()
		{
			WireframeConfig wModel = GetWireframeConfig(ViewMode.Model);
			wModel.Visible = Logical.FALSE;

			WireframeConfig wDesign = GetWireframeConfig(ViewMode.Design);
			wDesign.Visible = Logical.FALSE;

			WireframeConfig wSculpting = GetWireframeConfig(ViewMode.Sculpting);
			wSculpting.Visible = Logical.FALSE;

			WireframeConfig wProjection = GetWireframeConfig(ViewMode.Projection);
			wProjection.Visible = Logical.FALSE;

			WireframeConfig wIsosurface = GetWireframeConfig(ViewMode.Isosurface);
			wIsosurface.Visible = Logical.FALSE;

			WireframeConfig wCustom = GetWireframeConfig(ViewMode.Custom);
			wCustom.Visible = Logical.FALSE;
		}

		/// <summary>
		/// Surface setup runs before wireframe setup; the two touch separate configs, so the order
		/// is not load-bearing.
		/// </summary>
		public ModelSurfaceEntity()
		{
			CreateSurfaceConfig();
			CreateWireframeConfig();
		}
	}
}
