/*
 * Sets up a renderable entity so that, in the custom view mode, it draws as an opaque green
 * wireframe two units thick. The constructor runs the surface setup and then the wireframe setup.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Analysis
{
    public class FeedingPathPlot : RenderableEntity
    {
        private void UpdateSurfaceConfig()
        {
        }

        private void UpdateWireframeConfig()
        {
            // Only the custom view mode's wireframe settings are changed here. No other view mode
            // is touched.
            WireframeConfig config = this.GetWireframeConfig(ViewMode.Custom);
            config.Tint = Color.Green;
            config.Thickness = 2;
            config.Clipped = Logical.True;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.Mapping = MappingMode.Volume;
            config.RenderLayer = 0u;
        }

        public FeedingPathPlot()
        {
            this.UpdateSurfaceConfig();
            this.UpdateWireframeConfig();
        }
    }
}
