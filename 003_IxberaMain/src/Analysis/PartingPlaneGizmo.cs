/*
 * Draws a parting plane as a translucent, tinted surface for the demolding plane overview view
 * mode. The mesh is rebuilt from Support and Normal whenever either changes, and a tint change
 * re-applies both render configurations. PartingPlane binds these properties to its own, so the
 * gizmo follows the plane.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main.Analysis
{
  public sealed class PartingPlaneGizmo : GizmoEntity
  {
    #region Properties.

    public Real3 Normal
    {
      get { return this.NormalProperty.Value; }
      set { this.NormalProperty.Value = value; }
    }

    public Real3 Support
    {
      get { return this.SupportProperty.Value; }
      set { this.SupportProperty.Value = value; }
    }

    public Color Tint
    {
      get { return this.TintProperty.Value; }
      set { this.TintProperty.Value = value; }
    }

    #endregion

    #region Connective Properties.

    public IPropertyReal3 NormalProperty { get; }

    public IPropertyReal3 SupportProperty { get; }

    public IPropertyColor TintProperty { get; }

    #endregion

    #region Construction.

    public PartingPlaneGizmo()
    {
      this.AddFeature(this.NormalProperty = new PropertyReal3()
      {
        Caption = Format.Caption("Normal"),
        Coercion = v => v.IsApproxZero ? Real3.PositiveX1 : v.Normalization(),
        Value = Real3.PositiveX1,
      });

      this.AddFeature(this.SupportProperty = new PropertyReal3()
      {
        Caption = Format.Caption("Support"),
        Value = Real3.Zero,
      });

      this.AddFeature(this.TintProperty = new PropertyColor()
      {
        Caption = Format.Caption("Tint"),
        Value = Color.White,
      });

      this.NormalProperty.ValueChanged += this.HandlePlaneParameterChanged;
      this.SupportProperty.ValueChanged += this.HandlePlaneParameterChanged;
      this.TintProperty.ValueChanged += this.HandleVisualParametersChanged;

      // Configs are set before the first mesh build; UpdateMesh does nothing while Mesh is null.
      this.CreateSurfaceConfig();
      this.CreateWireframeConfig();
      this.UpdateMesh();
    }

    #endregion

    #region Input and Output.

    /// <summary>
    /// Rebuilds the mesh on demand from the current support and normal, the same work the change
    /// handlers do.
    /// </summary>
    public void Update()
    {
      this.UpdateMesh();
    }

    #endregion

    #region Update.

    private void CreateSurfaceConfig()
    {
      var config = this.GetSurfaceConfig(ViewMode.DemoldingPlaneOverview);
      // Keeps the tint's colour but fixes alpha at 32, e.g. tint (200, 100, 50, 255) gives (200,
      // 100, 50, 32).
      config.Tint = new Color(this.Tint.R, this.Tint.G, this.Tint.B, 32);
      config.Graticule = Logical.True;
      config.Pointer = Logical.False;
      config.Clipped = Logical.False;
      config.PlaneProjection = Logical.True;
      config.Bounding = BoundingMode.Global;
      config.Visible = Logical.True;
      config.Mapping = MappingMode.None;
      config.Rescaling = Logical.False;
      config.Filling = FillingMode.Faces;
      config.Culling = CullingMode.None;
      config.Blending = BlendingMode.Translucent;
      config.Lighting = LightingMode.BlinnPhong;
      config.RenderLayer = 0ul;
    }

    private void CreateWireframeConfig()
    {
      // The wireframe is configured but left invisible with a clear tint, so only the surface
      // shows.
      var config = this.GetWireframeConfig(ViewMode.DemoldingPlaneOverview);
      config.Tint = Color.Clear;
      config.Thickness = 1.0;
      config.Clipped = Logical.False;
      config.Bounding = BoundingMode.Global;
      config.Visible = Logical.False;
      config.Blending = BlendingMode.Opaque;
      config.RenderLayer = 0ul;
    }

    private void UpdateMesh()
    {
      // Without a mesh there is nothing to rebuild; a later parameter change or Update call builds
      // it.
      if (this.Mesh == null)
        return;
      MeshBuilder.CreatePlane(this.Mesh, this.Support, this.Normal);
    }

    /// <summary>
    /// Re-running both setups rereads Tint, which is how a tint change reaches the render configs.
    /// </summary>
    private void UpdateRenderConfig()
    {
      this.CreateSurfaceConfig();
      this.CreateWireframeConfig();
    }

    #endregion

    #region Event Handling.

    protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
    {
    }

    protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
    {
    }

    protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
    {
    }

    private void HandlePlaneParameterChanged(Object sender, ValueChangedArgs<Real3> e)
    {
      this.UpdateMesh();
    }

    private void HandleVisualParametersChanged(Object sender, EventArgs e)
    {
      this.UpdateRenderConfig();
    }

    #endregion
  }
}
