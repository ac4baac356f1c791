/*
 * Builds and maintains the editing handles around a ReferenceFrame: four L-shaped corner meshes,
 * four line edges and a filled image quad, all parented to this group. The constructor creates the
 * gizmos and the two tint properties. OnInitialize subscribes to the frame's four corner
 * properties and to the view's camera scale and screen resolution, and each change reruns
 * UpdateMesh, which rebuilds the corner and edge meshes and reapplies the image surface settings.
 * The image gizmo calls back into the group to move the frame when dragged, and to enter or exit
 * all eight handles when hovered. OnDestroy removes the same subscriptions.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main;

public sealed class ReferenceFrameEntityGroup : EntityGroup
{
  public IPropertyColor TintCornerProperty;
  public Color TintCorner { get => TintCornerProperty.Value; set => TintCornerProperty.Value = value; }

  public IPropertyColor TintImageProperty;
  public Color TintImage { get => TintImageProperty.Value; set => TintImageProperty.Value = value; }


  #region Constructor

  public ReferenceFrameEntityGroup(
    ReferenceFrame frame,
    ulong imageLayer,
    WorkspaceView view,
    bool flipCorners,
    bool activeGizmos
  )
  {
    View = view;
    Frame = frame;
    ImageLayer = imageLayer;
    FlipCorners = flipCorners;

    // Both tints default to blue and are registered through AddFeature; TintImage is read back in
    // SetImageGizmoSurfaceConfig each time the meshes update.
    TintCornerProperty = new PropertyColor { Value = Color.Blue, Caption = Format.Caption("TintCorner") };
    AddFeature(TintCornerProperty, -1);

    TintImageProperty = new PropertyColor { Value = Color.Blue, Caption = Format.Caption("TintImage") };
    AddFeature(TintImageProperty, -1);


    // The four corner and four edge handles all take activeGizmos, so they are shown or hidden
    // together, while the image gizmo below is always active.
    TopLeftCorner = new ReferenceFrameCornerGizmo(Frame, ReferenceFrameCornerType.TopLeft);
    TopRightCorner = new ReferenceFrameCornerGizmo(Frame, ReferenceFrameCornerType.TopRight);
    BottomLeftCorner = new ReferenceFrameCornerGizmo(Frame, ReferenceFrameCornerType.BottomLeft);
    BottomRightCorner = new ReferenceFrameCornerGizmo(Frame, ReferenceFrameCornerType.BottomRight);

    TopLeftCorner.Parent = this;
    TopLeftCorner.Active = activeGizmos;

    TopRightCorner.Parent = this;
    TopRightCorner.Active = activeGizmos;

    BottomLeftCorner.Parent = this;
    BottomLeftCorner.Active = activeGizmos;

    BottomRightCorner.Parent = this;
    BottomRightCorner.Active = activeGizmos;


    LeftEdge = new ReferenceFrameEdgeGizmo(Frame, ReferenceFrameEdgeType.Left);
    RightEdge = new ReferenceFrameEdgeGizmo(Frame, ReferenceFrameEdgeType.Right);
    TopEdge = new ReferenceFrameEdgeGizmo(Frame, ReferenceFrameEdgeType.Top);
    BottomEdge = new ReferenceFrameEdgeGizmo(Frame, ReferenceFrameEdgeType.Bottom);

    LeftEdge.Parent = this;
    LeftEdge.Active = activeGizmos;

    RightEdge.Parent = this;
    RightEdge.Active = activeGizmos;

    TopEdge.Parent = this;
    TopEdge.Active = activeGizmos;

    BottomEdge.Parent = this;
    BottomEdge.Active = activeGizmos;


    ImageGizmo = new ReferenceFrameImageGizmo(Frame);
    ImageGizmo.Active = true;
    // The image gizmo relies on this Parent link, because its drag and hover callbacks reach the
    // group only when Parent is a ReferenceFrameEntityGroup.
    ImageGizmo.Parent = this;

    Initialize(new EntityList());
  }

  #endregion Constructor


  public ReferenceFrameImageGizmo ImageGizmo { get; }


  private WorkspaceView View { get; }
  private ulong ImageLayer { get; }
  private ReferenceFrame Frame { get; }

  private ReferenceFrameCornerGizmo TopLeftCorner { get; }
  private ReferenceFrameCornerGizmo TopRightCorner { get; }
  private ReferenceFrameCornerGizmo BottomLeftCorner { get; }
  private ReferenceFrameCornerGizmo BottomRightCorner { get; }

  private ReferenceFrameEdgeGizmo LeftEdge { get; }
  private ReferenceFrameEdgeGizmo RightEdge { get; }
  private ReferenceFrameEdgeGizmo BottomEdge { get; }
  private ReferenceFrameEdgeGizmo TopEdge { get; }

  private bool FlipCorners { get; }


  public void TranslateImageGizmo(ReferenceFrameImageGizmo gizmo, Real2 position)
  {
    // Image gizmos other than this group's own are ignored, so only the owned quad can move the
    // frame; the offset is passed to Frame.Translate unchanged.
    if (gizmo == ImageGizmo)
    {
      Frame.Translate(position);
    }
  }


  /// <summary>
  /// The image gizmo calls this when it is entered, and it enters every edge and corner handle at
  /// once so all eight react to hovering the image; ExitImageGizmo reverses it for the same eight.
  /// </summary>
  public void EnterImageGizmo()
  {
    LeftEdge.Enter();
    RightEdge.Enter();
    BottomEdge.Enter();
    TopEdge.Enter();

    BottomLeftCorner.Enter();
    BottomRightCorner.Enter();
    TopLeftCorner.Enter();
    TopRightCorner.Enter();
  }


  public void ExitImageGizmo()
  {
    LeftEdge.Exit();
    RightEdge.Exit();
    BottomEdge.Exit();
    TopEdge.Exit();

    BottomLeftCorner.Exit();
    BottomRightCorner.Exit();
    TopLeftCorner.Exit();
    TopRightCorner.Exit();
  }


  #region Overrides

  /// <summary>
  /// Runs UpdateMesh once after subscribing, so the meshes match the current frame before any
  /// change event fires.
  /// </summary>
  protected override void OnInitialize(IReadOnlyEntityList dependencies)
  {
    base.OnInitialize(dependencies);

    View.Camera.ScaleProperty.ValueChanged += HandleCameraScaleChanged;
    View.ScreenResolutionProperty.ValueChanged += HandleViewScreenResolutionChanged;

    Frame.TopLeftCornerProperty.ValueChanged += CornerValueChanged;
    Frame.TopRightCornerProperty.ValueChanged += CornerValueChanged;
    Frame.BottomLeftCornerProperty.ValueChanged += CornerValueChanged;
    Frame.BottomRightCornerProperty.ValueChanged += CornerValueChanged;

    UpdateMesh();
  }


  /// <summary>
  /// Removes exactly the handlers added in OnInitialize before the base cleanup, so the view and
  /// frame no longer call UpdateMesh on a destroyed group.
  /// </summary>
  protected override void OnDestroy()
  {
    View.Camera.ScaleProperty.ValueChanged -= HandleCameraScaleChanged;
    View.ScreenResolutionProperty.ValueChanged -= HandleViewScreenResolutionChanged;

    Frame.TopLeftCornerProperty.ValueChanged -= CornerValueChanged;
    Frame.TopRightCornerProperty.ValueChanged -= CornerValueChanged;
    Frame.BottomLeftCornerProperty.ValueChanged -= CornerValueChanged;
    Frame.BottomRightCornerProperty.ValueChanged -= CornerValueChanged;

    base.OnDestroy();
  }

  #endregion Overrides


  #region CornerGizmos

  private void CornerValueChanged(object sender, ValueChangedArgs<Real2> e)
  {
    UpdateMesh();
  }


  /// <summary>
  /// Camera scale and screen resolution change how many pixels the frame spans, and
  /// UpdateCornerGizmos uses that pixel size to size the corner brackets.
  /// </summary>
  private void HandleCameraScaleChanged(object sender, ValueChangedArgs<Real2> e)
  {
    UpdateMesh();
  }


  private void HandleViewScreenResolutionChanged(object sender, ValueChangedArgs<Real2> e)
  {
    UpdateMesh();
  }


  private void UpdateMesh()
  {
    UpdateCornerGizmos();
    UpdateEdgeGizmos();
  }


  private void UpdateCornerGizmos()
  {
    Real2 c2;
    Real3 viewPos;
    Real3 clipPos;
    Real3 viewPos2;
    Real3 clipPos2;
    Real2 screenPos;
    Real2 screenPos2;
    Real3[] vertices;
    Real4x4 viewToWorld;
    Natural3[] indices;

    // IMAGE DIRECTION

    viewPos = View.WorldToView(new Real3(Frame.TopRightCorner, 0.5));
    // Together with WorldToView above, this projects the corner at depth 0.5 through view, clip
    // and normalized screen space, and the multiply by ScreenResolution turns the result into
    // pixels.
    clipPos = View.ViewToClip(viewPos);
    screenPos = View.ClipToScreen(clipPos);
    screenPos *= View.ScreenResolution;

    viewPos2 = View.WorldToView(new Real3(Frame.BottomLeftCorner, 0.5));
    clipPos2 = View.ViewToClip(viewPos2);
    screenPos2 = View.ClipToScreen(clipPos2);
    screenPos2 *= View.ScreenResolution;

    // c2 is the frame's on-screen size in pixels: X is top-right minus bottom-left, and Y is
    // bottom-left minus top-right. For example, corners at pixels (300,100) and (100,250) give c2
    // = (200,150).
    c2 = new Real2(screenPos.X - screenPos2.X, screenPos2.Y - screenPos.Y);


    // VERTICES

    vertices = new Real3[6];
    // Six vertices of an L-shaped bracket in local units, with the inner corner at the origin, the
    // outer corner at (-0.04,-0.04), and arms 0.24 long and 0.04 thick along +X and +Y.
    vertices[0] = new Real3(-0.04, 0.24, 0);
    vertices[1] = new Real3(-0.04, -0.04, 0);
    vertices[2] = new Real3(0, 0, 0);
    vertices[3] = new Real3(0.24, -0.04, 0);
    vertices[4] = new Real3(0, 0.24, 0);
    vertices[5] = new Real3(0.24, 0, 0);


    // NORMALS

    Real3[] normals =
    {
      Real3.PositiveX3, Real3.PositiveX3,
      Real3.PositiveX3, Real3.PositiveX3,
      Real3.PositiveX3, Real3.PositiveX3
    };


    // INDICES

    indices =
    [
      new Natural3(0, 1, 2), new Natural3(2, 4, 0),
      new Natural3(1, 3, 2), new Natural3(3, 5, 2)
    ];


    // MESH

    var r = new Real3[6];
    // r holds the bottom-left bracket. Vertices 1 and 2, the outer and inner corner, are copied as
    // is, and only the arm ends are adjusted below.
    r[1] = vertices[1];
    r[2] = vertices[2];

    // When the frame is under 24 pixels wide and corners are not flipped, the +X arm end becomes
    // c2.X / 48 instead of 0.24; 6 pixels gives 0.125, and a negative width also takes this branch
    // and yields a negative x.
    if (c2.X < 24 && FlipCorners == false)
    {
      r[3] = new Real3(c2.X / 48, vertices[3].Y, vertices[3].Z);
      r[5] = new Real3(c2.X / 48, vertices[5].Y, vertices[5].Z);
    }
    else
    {
      r[3] = vertices[3];
      r[5] = vertices[5];
    }

    // Same rule for the +Y arm, using the on-screen height c2.Y.
    if (c2.Y < 24 && FlipCorners == false)
    {
      r[0] = new Real3(vertices[0].X, c2.Y / 48, vertices[0].Z);
      r[4] = new Real3(vertices[4].X, c2.Y / 48, vertices[4].Z);
    }
    else
    {
      r[0] = vertices[0];
      r[4] = vertices[4];
    }

    // Flipped corners are mirrored with scale (-1,-1,1) and shifted by (-0.04,-0.04,0). This moves
    // the outer corner (-0.04,-0.04) to (0,0) and the inner corner to (-0.04,-0.04), so the arms
    // extend toward negative X and Y; without flipping, the identity leaves r unchanged.
    viewToWorld = FlipCorners
      ? Real4x4.AffineTransformation(new Real3(-1, -1, 1), Quaternion.Identity, new Real3(-0.04, -0.04, 0))
      : Real4x4.AffineTransformation(new Real3(1, 1, 1), Quaternion.Identity, Real3.Zero);

    for (var i = 0; i < 6; i++)
    {
      r[i] = Function.TransformPosition(viewToWorld, r[i]);
    }
    // A null Mesh skips this corner; the data is 6 vertices and 4 triangles.
    BottomLeftCorner.Mesh?.SetSurfaceData(6, 4, r, normals, indices);

    // The other three corners mirror the bottom-left bracket: X for bottom-right, X and Y for
    // top-right, and Y for top-left. Each reads the already transformed r, so the flip carries
    // over to all four.
    var r2 = new Real3[6];
    viewToWorld = Real4x4.AffineTransformation(new Real3(-1, 1, 1), Quaternion.Identity, Real3.Zero);
    for (var i = 0; i < 6; i++)
    {
      r2[i] = Function.TransformPosition(viewToWorld, r[i]);
    }
    BottomRightCorner.Mesh?.SetSurfaceData(6, 4, r2, normals, indices);

    var r3 = new Real3[6];
    viewToWorld = Real4x4.AffineTransformation(new Real3(-1, -1, 1), Quaternion.Identity, Real3.Zero);
    for (var i = 0; i < 6; i++)
    {
      r3[i] = Function.TransformPosition(viewToWorld, r[i]);
    }
    TopRightCorner.Mesh?.SetSurfaceData(6, 4, r3, normals, indices);

    var r4 = new Real3[6];
    viewToWorld = Real4x4.AffineTransformation(new Real3(1, -1, 1), Quaternion.Identity, Real3.Zero);
    for (var i = 0; i < 6; i++)
    {
      r4[i] = Function.TransformPosition(viewToWorld, r[i]);
    }
    TopLeftCorner.Mesh?.SetSurfaceData(6, 4, r4, normals, indices);


    // Reapplies the image surface settings, including the current TintImage and ImageLayer, on
    // every corner update.
    SetImageGizmoSurfaceConfig();
  }


  private void UpdateEdgeGizmos()
  {
    // Each edge is one segment between two current frame corners at z = 0, rebuilt on every
    // update; a null Mesh skips that edge.
    LeftEdge.Mesh?.SetWireframeData(2, 1,
      [new Real3(Frame.BottomLeftCorner, 0), new Real3(Frame.TopLeftCorner, 0)],
      [Real3.PositiveX3, Real3.PositiveX3], [new Natural2(0, 1)]);

    RightEdge.Mesh?.SetWireframeData(2, 1,
      [new Real3(Frame.BottomRightCorner, 0), new Real3(Frame.TopRightCorner, 0)],
      [Real3.PositiveX3, Real3.PositiveX3], [new Natural2(0, 1)]);

    BottomEdge.Mesh?.SetWireframeData(2, 1,
      [new Real3(Frame.BottomLeftCorner, 0), new Real3(Frame.BottomRightCorner, 0)],
      [Real3.PositiveX3, Real3.PositiveX3], [new Natural2(0, 1)]);

    TopEdge.Mesh?.SetWireframeData(2, 1,
      [new Real3(Frame.TopLeftCorner, 0), new Real3(Frame.TopRightCorner, 0)],
      [Real3.PositiveX3, Real3.PositiveX3], [new Natural2(0, 1)]);
  }


  private void SetImageGizmoSurfaceConfig()
  {
    // Configures the image only for ViewMode.Plot: opaque, unlit and texture-mapped, never culled,
    // clipped, billboarded or bounded, and drawn on the ImageLayer given to the constructor.
    var surfaceConfig = ImageGizmo.GetSurfaceConfig(ViewMode.Plot);

    surfaceConfig.Tint = TintImage;
    surfaceConfig.Clipped = Logical.False;
    surfaceConfig.Bounding = Engine.BoundingMode.None;
    surfaceConfig.Visible = Logical.True;
    surfaceConfig.Billboard = Logical.False;
    surfaceConfig.Blending = Engine.BlendingMode.Opaque;
    surfaceConfig.RenderLayer = ImageLayer;
    surfaceConfig.Culling = Engine.CullingMode.None;
    surfaceConfig.Mapping = Engine.MappingMode.Texture;
    surfaceConfig.Lighting = Engine.LightingMode.Unlit;
  }

  #endregion CornerGizmos
}
