/*
 * Gives a Compound an on-screen handle that can be hit-tested, projects it onto the intersection
 * of the compound's constraints, and picks surface and wireframe colours by visual state. The
 * constructor stores the compound in a non-editable, non-null property. It then subscribes to the
 * compound's constraint list and to each constraint's parameters, builds the mesh and a shadow
 * copy, and only then computes the constraint and render settings. Any insert, removal or
 * parameter change recomputes the combined constraint, passes it to the shadow, and re-projects
 * the current position. Hit testing resizes a sphere collider on every call so it keeps a fixed
 * size on screen.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Physics;
using Ixbera.Main.Engine;
using Ixbera.Main.Data;
using BoundingMode = Ixbera.Main.Engine.BoundingMode;

namespace Ixbera.Main.Design {
  public sealed class CompoundGizmo : BasicGizmo, ITransformable {
    public Compound Compound {
      get { return CompoundProperty.Value as Compound; }
    }

    public Constraint Constraint {
      get { return ConstraintProperty.Value as Constraint; }
      private set { ConstraintProperty.Value = value; }
    }

    public LayoutElement Element {
      get { return Compound; }
    }

    public GizmoShadowCopy Shadow { get; set; }

    private ColliderSphere Collider { get; }

    public IPropertyEntity CompoundProperty { get; }
    public IPropertyEntity ConstraintProperty { get; }

    /// <summary>
    /// The radius and center are reset on every call, so the hit sphere follows the compound and
    /// keeps about a 12-unit screen footprint at any camera distance.
    /// </summary>
    public bool TryFindHit(WorkspaceView view, WorldRay ray, out double distance) {
      Collider.Radius = FindColliderRadius(view, Compound.Position, Real2.One * 12);
      Collider.Center = Compound.Position;
      return Collider.TryDetectCollision(ray, out distance);
    }

    private void ApplyConstraint(Real3 position) {
      // Whatever TryFindProjection writes into position is applied whether or not it reports
      // success. With no constraint the position passes through unchanged.
      Constraint?.TryFindProjection(position, out position);
      Transform.GlobalPosition = position;
    }

    private void UpdateMesh() {
      if (Mesh == null)
        return;

      // A 0.1-sized square at the local origin. Nothing is built when no Mesh is attached.
      MeshBuilder.CreateSquare(Mesh, Real3.Zero, 0.1);
    }

    private void UpdateConstraint() {
      // Combines all of the compound's constraints into one. The shadow receives the same
      // constraint, and the current position is re-projected so the handle lands on the new
      // constraint. Shadow must already be set.
      Constraint = Constraint.Intersection(Compound.Constraints);
      Shadow.Constraint = Constraint;
      ApplyConstraint(Transform.GlobalPosition);
    }

    private void UpdateRenderConfig() {
      var sconfig = GetSurfaceConfig(ViewMode.Design);
      UpdateSurfaceConfig(sconfig, VisualState);

      var wconfig = GetWireframeConfig(ViewMode.Design);
      UpdateWireframeConfig(wconfig, VisualState);
    }

    /// <summary>
    /// Hue marks the mode (0.33 idle, 0.14 selected, 0.07 active). Lightness marks the pointer
    /// state (0.6 or 0.5 base, 0.8 hovered, 0.2 pushed). Idle base and hovered, faint, hidden and
    /// shadow are translucent; the rest are opaque. A state not listed throws
    /// NotImplementedException. The settings after the switch apply to every handled state, so each
    /// state renders billboarded, rescaled and unlit.
    /// </summary>
    private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state) {
      switch (state) {
        case BasicVisualState.IdleBase:
          config.Tint = Color.FromHSL(0.33, 0.5, 0.6, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Translucent;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.IdleHovered:
          config.Tint = Color.FromHSL(0.33, 0.5, 0.8, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Translucent;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.IdlePushed:
          config.Tint = Color.FromHSL(0.33, 0.5, 0.2, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.SelectedBase:
          config.Tint = Color.FromHSL(0.14, 1.0, 0.5, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.SelectedHovered:
          config.Tint = Color.FromHSL(0.14, 1.0, 0.8, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.SelectedPushed:
          config.Tint = Color.FromHSL(0.14, 1.0, 0.2, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ActiveBase:
          config.Tint = Color.FromHSL(0.07, 1.0, 0.5, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ActiveHovered:
          config.Tint = Color.FromHSL(0.07, 1.0, 0.8, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ActivePushed:
          config.Tint = Color.FromHSL(0.07, 1.0, 0.2, 1);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Opaque;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.GeneralFaint:
          config.Tint = Color.FromHSL(0.33, 0.0, 0.7, 0.2);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Translucent;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.GeneralHidden:
          config.Tint = Color.Clear;
          config.Visible = Logical.False;
          config.Blending = BlendingMode.Translucent;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ShadowCopy:
          config.Tint = Color.FromHSL(0 / 360.0, 0.0, 0.6, 0.5);
          config.Visible = Logical.True;
          config.Blending = BlendingMode.Translucent;
          config.RenderLayer = 102;
          break;
        default:
          throw new NotImplementedException();
      }
      config.Graticule = Logical.False;
      config.Pointer = Logical.False;
      config.Clipped = Logical.False;
      config.Bounding = BoundingMode.None;
      config.Mapping = MappingMode.None;
      config.Rescaling = Logical.True;
      config.Billboard = Logical.True;
      config.Filling = FillingMode.Faces;
      config.Culling = CullingMode.None;
      config.Lighting = LightingMode.Unlit;
    }

    private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state) {
      // Scales lightness so the outline is slightly darker than the surface, e.g. idle base 0.6
      // becomes 0.57. For faint and shadow the alpha is scaled instead: 0.2 becomes 0.19 and 0.5
      // becomes 0.475.
      double coeff = 0.95;
      switch (state) {
        case BasicVisualState.IdleBase:
          config.Tint = Color.FromHSL(0.33, 0.5, 0.6 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.IdleHovered:
          config.Tint = Color.FromHSL(0.33, 0.5, 0.8 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.IdlePushed:
          config.Tint = Color.FromHSL(0.33, 0.5, 0.2 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.SelectedBase:
          config.Tint = Color.FromHSL(0.14, 1.0, 0.5 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.SelectedHovered:
          config.Tint = Color.FromHSL(0.14, 1.0, 0.8 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.SelectedPushed:
          config.Tint = Color.FromHSL(0.14, 1.0, 0.2 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ActiveBase:
          config.Tint = Color.FromHSL(0.07, 1.0, 0.5 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ActiveHovered:
          config.Tint = Color.FromHSL(0.07, 1.0, 0.8 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ActivePushed:
          config.Tint = Color.FromHSL(0.07, 1.0, 0.2 * coeff, 1);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.GeneralFaint:
          config.Tint = Color.FromHSL(0.33, 0.0, 0.7, 0.2 * coeff);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.GeneralHidden:
          config.Tint = Color.Clear;
          config.Visible = Logical.False;
          config.RenderLayer = 102;
          break;
        case BasicVisualState.ShadowCopy:
          config.Tint = Color.FromHSL(0 / 360.0, 0.0, 0.6, 0.5 * coeff);
          config.Visible = Logical.True;
          config.RenderLayer = 102;
          break;
        default:
          throw new NotImplementedException();
      }
      config.Clipped = Logical.False;
      config.Thickness = 1;
      // Blending is set after the switch, so wireframes are translucent in every state, even where
      // the surface is opaque.
      config.Blending = BlendingMode.Translucent;
      config.Bounding = BoundingMode.None;
      config.Billboard = Logical.True;
    }

    /// <summary>
    /// Takes the world point to screen space, moves it by screenSize divided by the screen
    /// resolution, then maps it back at the same clip depth. The world distance between the two
    /// points is the radius. With Real2.One * 12 on a 1200-wide screen the x offset is 12/1200 =
    /// 0.01, and both axes move, so the step is diagonal.
    /// </summary>
    private double FindColliderRadius(WorkspaceView view,
      Real3 worldPosition, Real2 screenSize)
    {
      Real3 A = worldPosition;
      Real3 B = view.WorldToView(A);
      Real3 C = view.ViewToClip(B);
      Real2 D = view.ClipToScreen(C) + screenSize / view.ScreenResolution;
      Real3 E = view.ScreenToClip(D, C.Z);
      Real3 F = view.ClipToView(E);
      Real3 G = view.ViewToWorld(F);
      return Function.Distance(A, G);
    }

    protected override void OnInteract() {
      base.OnInteract();
      var app = Application.Instance;
      app.UserInterface.ShowEntityDialog(Compound);
    }

    private void HandlePositionChanged(object sender, EventArgs e) {
      Collider.Center = Compound.Position;
    }

    private void HandleVisualStateChanged(object sender, EventArgs e) {
      UpdateRenderConfig();
    }

    private void HandleConstraintParameterChanged(object sender, EventArgs e) {
      UpdateConstraint();
    }

    /// <summary>
    /// Keeps the ParameterChanged subscriptions in step with the list: subscribe on insert,
    /// unsubscribe on remove. Any other action only recomputes the constraint.
    /// </summary>
    private void HandleVertexConstraintsChanged(object sender, ListItemsChangedArgs e) {
      if (e.Action == ListItemsChangedAction.Insert) {
        if (e.Item is Constraint c) {
          c.ParameterChanged += HandleConstraintParameterChanged;
        }
      }
      else if (e.Action == ListItemsChangedAction.Remove) {
        if (e.Item is Constraint c) {
          c.ParameterChanged -= HandleConstraintParameterChanged;
        }
      }
      UpdateConstraint();
    }

    public CompoundGizmo(Compound compound) {
      {
        var feature = new PropertyEntity() { Caption = Format.Caption("Compound") };
        // A null compound is rejected with ArgumentNullException, and the property is neither
        // editable nor mutable, so the gizmo stays tied to one compound.
        feature.Coercion = e => e ?? throw new ArgumentNullException();
        feature.Value = compound;
        feature.Editable = false;
        feature.Mutable = false;
        AddFeature(CompoundProperty = feature);
      }
      {
        var feature = new PropertyEntity() { Caption = Format.Caption("Constraint") };
        feature.Value = null;
        feature.Editable = false;
        AddFeature(ConstraintProperty = feature);
      }
      Collider = new ColliderSphere();
      VisualStateProperty.ValueChanged += HandleVisualStateChanged;
      Compound.ConstraintList.ItemsChanged += HandleVertexConstraintsChanged;
      // Constraints already in the list get their subscription here, because ItemsChanged reports
      // only later inserts and removals.
      foreach (var constraint in Compound.Constraints) {
        constraint.ParameterChanged += HandleConstraintParameterChanged;
      }
      UpdateMesh();
      // Created before UpdateConstraint, which writes Shadow.Constraint.
      Shadow = new GizmoShadowCopy(this);
      UpdateConstraint();
      UpdateVisualState();
      UpdateRenderConfig();
      // The shadow is styled once with the ShadowCopy state, apart from the VisualState-driven
      // updates of the gizmo itself.
      UpdateSurfaceConfig(Shadow.GetSurfaceConfig(ViewMode.Design),
        BasicVisualState.ShadowCopy);
      UpdateWireframeConfig(Shadow.GetWireframeConfig(ViewMode.Design),
        BasicVisualState.ShadowCopy);
    }
  }
}
