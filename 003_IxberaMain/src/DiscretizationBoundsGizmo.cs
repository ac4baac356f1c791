using Ixbera.Base;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
  /// A renderable entity that shows the outer bounds of a discretized model domain

  public class DiscretizationBoundsGizmo: RenderableEntity
  {
    /// Initializes the surface config for projection mode rendering

    private void CreateSurfaceConfig ()
    {
      // Only the projection-mode surface config is set here; other view modes keep whatever
      // GetSurfaceConfig gives them.
      SurfaceConfig surfaceConfiguration = GetSurfaceConfig (ViewMode.Projection);

      surfaceConfiguration.Tint = Color.White;
      surfaceConfiguration.Graticule = Logical.True;
      surfaceConfiguration.Pointer = Logical.False;
      surfaceConfiguration.Clipped = Logical.True;
      // The gizmo draws the bounds itself, so no extra bounding display is added.
      surfaceConfiguration.Bounding = BoundingMode.None;
      surfaceConfiguration.Visible = Logical.True;
      surfaceConfiguration.Mapping = MappingMode.Volume;
      surfaceConfiguration.Rescaling = Logical.False;
      surfaceConfiguration.PlaneProjection = Logical.False;
      surfaceConfiguration.Filling = FillingMode.Faces;
      // Back faces are culled, so only the faces turned toward the camera are filled.
      surfaceConfiguration.Culling = CullingMode.BackFaces;
      surfaceConfiguration.Blending = BlendingMode.Opaque;
      surfaceConfiguration.Lighting = LightingMode.Unlit;
      surfaceConfiguration.RenderLayer = 0;
    }

    /// Initializes the wireframe config so that the wireframe is hidden in discretization mode

    private void CreateWireframeConfig ()
    {
      // Only the wireframe for discretization mode is hidden; wireframes for other modes are left
      // as they are.
      WireframeConfig wireframeConfig = GetWireframeConfig (ViewMode.Discretization);

      wireframeConfig.Visible = Logical.False;
    }

    /// Initializes the instance with its surface and wireframe configs

    public DiscretizationBoundsGizmo ()
    {
      // Both configs are set once, when the gizmo is created.
      CreateSurfaceConfig ();
      CreateWireframeConfig ();
    }
  }
}
