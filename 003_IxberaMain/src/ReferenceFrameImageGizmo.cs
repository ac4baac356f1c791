/*
 * Draws the filled quad spanned by a ReferenceFrame's four corners and serves as its drag and
 * hover handle. The quad is rebuilt whenever any corner property changes. Drags, enters and exits
 * are forwarded to a parent ReferenceFrameEntityGroup, which moves the frame and enters or exits
 * its edge and corner handles.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;

namespace Ixbera.Main;

public sealed class ReferenceFrameImageGizmo : GizmoEntity
{
  public ReferenceFrameImageGizmo(ReferenceFrame meshFrame)
  {
    Name = "Texture Gizmo";
    MeshFrame = meshFrame;
    // The idle tint is white scaled by 0.9, and the hovered tint is full white.
    Tint = Color.White * 0.9;
    TintHovered = Color.White * 1;
    Initialize(new EntityList());
  }


  public bool Dragging { get; private set; }
  public Color Tint { get; set; }
  public Color TintHovered { get; set; }


  private Real2 DragPosition { get; set; }

  private ReferenceFrame MeshFrame { get; }


  /// <summary>
  /// A hit requires the ray origin's X and Y to lie strictly inside the box from BottomLeftCorner
  /// to TopRightCorner; only the origin is tested, and a point exactly on an edge misses.
  /// </summary>
  public bool IsHit(WorkspaceView hoveredView, WorldRay worldRay)
  {
    return
      worldRay.Origin.X > MeshFrame.BottomLeftCorner.X &&
      worldRay.Origin.X < MeshFrame.TopRightCorner.X &&
      worldRay.Origin.Y > MeshFrame.BottomLeftCorner.Y &&
      worldRay.Origin.Y < MeshFrame.TopRightCorner.Y;
  }


  public void DragTo(Real2 position)
  {
    // Sends the offset from position to the frame's bottom-left corner to the parent group, and
    // does nothing unless Parent is a ReferenceFrameEntityGroup.
    if (Parent is ReferenceFrameEntityGroup r)
    {
      r.TranslateImageGizmo(this, MeshFrame.BottomLeftCorner - position);
    }
  }


  protected override void OnEnter()
  {
    if (Parent is ReferenceFrameEntityGroup r)
    {
      r.EnterImageGizmo();
    }
  }


  protected override void OnExit()
  {
    if (Parent is ReferenceFrameEntityGroup r)
    {
      r.ExitImageGizmo();
    }
  }


  #region Overrides

  protected override void OnInitialize(IReadOnlyEntityList dependencies)
  {
    base.OnInitialize(dependencies);

    MeshFrame.TopLeftCornerProperty.ValueChanged += CornerValueChanged;
    MeshFrame.TopRightCornerProperty.ValueChanged += CornerValueChanged;
    MeshFrame.BottomLeftCornerProperty.ValueChanged += CornerValueChanged;
    MeshFrame.BottomRightCornerProperty.ValueChanged += CornerValueChanged;

    UpdateMesh();
  }


  protected override void OnDestroy()
  {
    MeshFrame.TopLeftCornerProperty.ValueChanged -= CornerValueChanged;
    MeshFrame.TopRightCornerProperty.ValueChanged -= CornerValueChanged;
    MeshFrame.BottomLeftCornerProperty.ValueChanged -= CornerValueChanged;
    MeshFrame.BottomRightCornerProperty.ValueChanged -= CornerValueChanged;

    base.OnDestroy();
  }

  #endregion Overrides


  private void HandlePositionChanged(object sender, ValueChangedArgs<Real2> e)
  {
    Transform.GlobalPosition = new Real3(e.CurrentValue, 0);
  }


  private void CornerValueChanged(object sender, ValueChangedArgs<Real2> e)
  {
    UpdateMesh();
  }


  /// <summary>
  /// Projects worldPosition to normalized screen space and shifts it by screenSize converted from
  /// pixels, so 10 pixels on a 1000-pixel-wide screen shifts by 0.01. It then unprojects at the
  /// same clip depth and returns the world distance.
  /// </summary>
  private double FindColliderRadius(WorkspaceView view, Real3 worldPosition, Real2 screenSize)
  {
    var actualWorldPosition = worldPosition;
    var viewPos = view.WorldToView(actualWorldPosition);
    var clipPos = view.ViewToClip(viewPos);
    var screenPos = view.ClipToScreen(clipPos) + screenSize / view.ScreenResolution;
    var clippedRadiusPos = view.ScreenToClip(screenPos, clipPos.Z);
    var clippedRadiusViewPos = view.ClipToView(clippedRadiusPos);
    var actualWorldPosition2 = view.ViewToWorld(clippedRadiusViewPos);
    var globalSize = Function.Distance(actualWorldPosition, actualWorldPosition2);
    return globalSize;
  }


  private void UpdateMesh()
  {
    // With no mesh yet there is nothing to fill, so the change is ignored until a later update.
    if (Mesh == null)
    {
      return;
    }

    // Vertices run bottom-left, bottom-right, top-right, top-left, so triangles (0,1,2) and
    // (0,2,3) split the quad along the bottom-left to top-right diagonal.
    Real3[] vertices =
    [
      new(MeshFrame.BottomLeftCorner.X1, MeshFrame.BottomLeftCorner.X2, 0),
      new(MeshFrame.BottomRightCorner.X1, MeshFrame.BottomRightCorner.X2, 0),
      new(MeshFrame.TopRightCorner.X1, MeshFrame.TopRightCorner.X2, 0),
      new(MeshFrame.TopLeftCorner.X1, MeshFrame.TopLeftCorner.X2, 0)
    ];

    Real3[] normals =
    [
      Real3.PositiveX3, Real3.PositiveX3,
      Real3.PositiveX3, Real3.PositiveX3
    ];

    Natural3[] indices =
    [
      new Natural3(0, 1, 2),
      new Natural3(0, 2, 3)
    ];

    Mesh.SetSurfaceData(4, 2, vertices, normals, indices);
  }
}
