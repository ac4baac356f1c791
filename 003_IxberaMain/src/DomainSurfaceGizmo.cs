/*
 * Draws one surface in the Discretization view mode, with a tint exposed as an editable color
 * property. The constructor registers the tint property, then sets that mode's surface config to
 * opaque, lit, clipped face filling with back faces culled, and hides the wireframe config.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public class DomainSurfaceGizmo : RenderableEntity
    {
        #region Public Properties

        /// <summary>
        /// Reads the property, so edits made through TintProperty appear here; the surface config
        /// keeps the tint passed to the constructor, since nothing here copies later changes into
        /// it.
        /// </summary>
        public Color Tint { get => TintProperty.Value; }

        public IPropertyColor TintProperty { get; }

        #endregion

        #region Non-Public Methods

        private void CreateSurfaceConfig(Color tint)
        {
            var surfaceConfig = GetSurfaceConfig(ViewMode.Discretization);
            surfaceConfig.Tint = tint;
            surfaceConfig.Graticule = Logical.True;
            surfaceConfig.Pointer = Logical.False;
            surfaceConfig.Clipped = Logical.True;
            surfaceConfig.Bounding = Engine.BoundingMode.None;
            surfaceConfig.Visible = Logical.True;
            surfaceConfig.Mapping = Engine.MappingMode.None;
            surfaceConfig.Rescaling = Logical.False;
            surfaceConfig.PlaneProjection = Logical.True;
            surfaceConfig.Filling = Engine.FillingMode.Faces;
            surfaceConfig.Culling = Engine.CullingMode.BackFaces;
            surfaceConfig.Blending = Engine.BlendingMode.Opaque;
            surfaceConfig.Lighting = Engine.LightingMode.BlinnPhong;
            surfaceConfig.RenderLayer = 0;
        }

        private void CreateWireframeConfig()
        {
            var wireframeConfig = GetWireframeConfig(ViewMode.Discretization);
            wireframeConfig.Visible = Logical.False;
        }

        #endregion

        #region Constructors

        public DomainSurfaceGizmo(Color tint)
        {
            PropertyColor prop = new PropertyColor();
            prop.Caption = Format.Caption(nameof(Tint));
            prop.Value = tint;
            AddFeature(prop);
            TintProperty = prop;

            CreateSurfaceConfig(tint);
            CreateWireframeConfig();
        }

        #endregion
    }
}
