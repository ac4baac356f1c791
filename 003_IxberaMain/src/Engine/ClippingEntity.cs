/*
 * Sets one fixed render style on an entity as it is constructed. For each of thirteen listed view
 * modes it takes the surface config and the wireframe config from the RenderableEntity base and
 * overwrites their settings. Surfaces get a light tint at low alpha with translucent blending,
 * filled faces and MatCap lighting. Wireframes get a full-white opaque tint at thickness 1. Both
 * get no clipping, no bounding and render layer 0, and derived constructors run after this one, so
 * they can override any of these values.
 */
using Ixbera.Base;
using Ixbera.Main.Data;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Engine
{
    public abstract class ClippingEntity : RenderableEntity
    {
        #region Private Fields

        /// <summary>
        /// Alpha 0.20 on this tint pairs with the translucent blending set in SetSurfaceConfig.
        /// Field initializers run before any constructor body, so both tints are ready when the
        /// constructor uses them.
        /// </summary>
        private readonly Color SurfaceTint = new Color(0.75, 0.75, 0.75, 0.20);
        private readonly Color WireframeTint = new Color(1.00, 1.00, 1.00, 1.00);

        #endregion Private Fields

        #region Public Constructors

        public ClippingEntity()
        {
            Name = "Clipping Entity";

            // Surface settings are written before wireframe settings; the two calls act on
            // different config types, so neither depends on the other.
            CreateSurfaceConfig();

            CreateWireframeConfig();
        }

        #endregion Public Constructors

        #region Private Methods

        private void CreateSurfaceConfig()
        {
            // Each line takes the config GetSurfaceConfig returns for one mode and applies the
            // same values to it; a view mode left out of this list is not touched here.
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Sample));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Model));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Design));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Sculpting));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Projection));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Isosurface));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Custom));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.CompositeIsosurface));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.CompositeProjection));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingDirectionAngle));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingPlaneAngle));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingPlaneOverview));
            SetSurfaceConfig(GetSurfaceConfig(ViewMode.Discretization));
        }

        private void CreateWireframeConfig()
        {
            SetWireframeConfig(GetWireframeConfig(ViewMode.Sample));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Model));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Design));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Sculpting));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Projection));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Isosurface));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Custom));
            SetWireframeConfig(GetWireframeConfig(ViewMode.CompositeIsosurface));
            SetWireframeConfig(GetWireframeConfig(ViewMode.CompositeProjection));
            SetWireframeConfig(GetWireframeConfig(ViewMode.DemoldingDirectionAngle));
            SetWireframeConfig(GetWireframeConfig(ViewMode.DemoldingPlaneAngle));
            SetWireframeConfig(GetWireframeConfig(ViewMode.DemoldingPlaneOverview));
            SetWireframeConfig(GetWireframeConfig(ViewMode.Discretization));
        }

        /// <summary>
        /// Mutates the passed config in place instead of returning a new one. Each call sets the
        /// same fourteen fields to fixed values, so calling it again on a config gives the same
        /// result.
        /// </summary>
        private void SetSurfaceConfig(SurfaceConfig config)
        {
            config.Tint = SurfaceTint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.None;
            config.Blending = BlendingMode.Translucent;
            config.Lighting = LightingMode.MatCap;
            config.RenderLayer = 0;
            config.PlaneProjection = Logical.False;
        }

        /// <summary>
        /// Mutates the passed config with seven fixed values; unlike the surface, the wireframe is
        /// drawn opaque at full alpha.
        /// </summary>
        private void SetWireframeConfig(WireframeConfig config)
        {
            config.Tint = WireframeTint;
            config.Thickness = 1.00;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 0ul;
        } 

        #endregion Private Methods
    }
}
