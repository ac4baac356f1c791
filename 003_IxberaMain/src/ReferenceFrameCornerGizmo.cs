/*
 * Provides a draggable handle for one corner of a ReferenceFrame. OnInitialize places the handle
 * on its corner and subscribes to that corner's change event, so HandlePositionChanged keeps the
 * transform on the corner; OnDestroy removes the same subscription. IsHit tests a ray against a
 * square plane collider sized from a 15-pixel screen footprint by FindColliderRadius. DragTo
 * writes a new corner position back into the frame. The pointer-state overrides switch the
 * plot-mode surface between a translucent idle tint and an opaque highlight.
 */
namespace Ixbera.Main
{
    public sealed class ReferenceFrameCornerGizmo : GizmoEntity
    {
        private Base.Math.Real2 DragPosition { get; set; }

        private ReferenceFrame Frame { get; }
        private ReferenceFrameCornerType CornerType { get; }

        public Base.Color Tint { get; set; }
        public Base.Color TintHovered { get; set; }
        public Base.Color TintPushed { get; set; }

        /// <summary>
        /// Picks the setter matching CornerType and passes the current corner minus position. For
        /// example, a top-left corner at (10, 20) and position (2, 3) is set to (8, 17). Each
        /// branch returns, so at most one corner changes, and an unmatched type changes nothing.
        /// </summary>
        public void DragTo(Base.Math.Real2 position)
        {
            if (CornerType == ReferenceFrameCornerType.TopLeft)
            {
                Frame.SetTopLeftCornerPosition(Frame.TopLeftCorner - position);
                return;
            }

            if (CornerType == ReferenceFrameCornerType.TopRight)
            {
                Frame.SetTopRightCornerPosition(Frame.TopRightCorner - position);
                return;
            }

            if (CornerType == ReferenceFrameCornerType.BottomLeft)
            {
                Frame.SetBottomLeftCornerPosition(Frame.BottomLeftCorner - position);
                return;
            }

            if (CornerType == ReferenceFrameCornerType.BottomRight)
            {
                Frame.SetBottomRightCornerPosition(Frame.BottomRightCorner - position);
                return;
            }
        }

        /// <summary>
        /// Builds a bounded plane whose box has extents of radius and is centred one radius outward
        /// from the corner on the corner's own side. For example, with radius 0.5 a bottom-left
        /// corner at (0, 0) gives a centre of (-0.5, -0.5). An unknown corner type throws instead
        /// of testing an unset box.
        /// </summary>
        public bool IsHit(WorkspaceView hoveredView, Base.Physics.WorldRay worldRay)
        {
            var plane = new Base.Physics.ColliderPlaneBounded();
            // Radius is the world distance that 15 pixels covers at the gizmo's position, so the
            // hit area keeps its on-screen size as the view zooms.
            var radius = FindColliderRadius(hoveredView, Transform.GlobalPosition, Base.Math.Real2.One * 15.0);
            plane.Position = Base.Math.Real3.Zero;
            plane.Normal = Base.Math.Real3.NegativeX3;

            if (CornerType == ReferenceFrameCornerType.BottomLeft)
            {
                plane.Bounds = Base.Math.AlignedBox.FromCenterExtents(Transform.GlobalPosition + new Base.Math.Real3(-radius, -radius, 0.0), Base.Math.Real3.One * radius);
            }
            else if (CornerType == ReferenceFrameCornerType.BottomRight)
            {
                plane.Bounds = Base.Math.AlignedBox.FromCenterExtents(Transform.GlobalPosition + new Base.Math.Real3(radius, -radius, 0.0), Base.Math.Real3.One * radius);
            }
            else if (CornerType == ReferenceFrameCornerType.TopRight)
            {
                plane.Bounds = Base.Math.AlignedBox.FromCenterExtents(Transform.GlobalPosition + new Base.Math.Real3(radius, radius, 0.0), Base.Math.Real3.One * radius);
            }
            else if (CornerType == ReferenceFrameCornerType.TopLeft)
            {
                plane.Bounds = Base.Math.AlignedBox.FromCenterExtents(Transform.GlobalPosition + new Base.Math.Real3(-radius, radius, 0.0), Base.Math.Real3.One * radius);
            }
            else
            {
                throw new System.Exception("Invalid corner type.");
            }
            return plane.TryDetectCollision(worldRay);
        }

        /// <summary>
        /// Hover and push switch to opaque highlight tints, while exit and release restore the idle
        /// Tint with translucent blending, matching the starting look set in OnInitialize.
        /// </summary>
        protected override void OnEnter()
        {
            var plotConfig = GetSurfaceConfig(ViewMode.Plot);
            plotConfig.Tint = TintHovered;
            plotConfig.Blending = Engine.BlendingMode.Opaque;
        }

        protected override void OnExit()
        {
            var plotConfig = GetSurfaceConfig(ViewMode.Plot);
            plotConfig.Tint = Tint;
            plotConfig.Blending = Engine.BlendingMode.Translucent;
        }

        protected override void OnPush()
        {
            var plotConfig = GetSurfaceConfig(ViewMode.Plot);
            plotConfig.Tint = TintPushed;
            plotConfig.Blending = Engine.BlendingMode.Opaque;
        }

        protected override void OnRelease()
        {
            var plotConfig = GetSurfaceConfig(ViewMode.Plot);
            plotConfig.Tint = Tint;
            plotConfig.Blending = Engine.BlendingMode.Translucent;
        }

        /// <summary>
        /// Keeps the gizmo on its corner: every change to the subscribed corner moves the transform
        /// to the new value at z = 0.
        /// </summary>
        private void HandlePositionChanged(object sender, Base.Binding.ValueChangedArgs<Base.Math.Real2> e)
        {
            Transform.GlobalPosition = new Base.Math.Real3(e.CurrentValue, 0.0);
        }

        protected override void OnInitialize(Base.Binding.IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Only the property matching CornerType gets the handler, and OnDestroy must remove it
            // from that same property.
            if (CornerType == ReferenceFrameCornerType.TopLeft)
            {
                Transform.GlobalPosition = new Base.Math.Real3(Frame.TopLeftCorner, 0.0);
                Frame.TopLeftCornerProperty.ValueChanged += HandlePositionChanged;
            }
            else if (CornerType == ReferenceFrameCornerType.TopRight)
            {
                Transform.GlobalPosition = new Base.Math.Real3(Frame.TopRightCorner, 0.0);
                Frame.TopRightCornerProperty.ValueChanged += HandlePositionChanged;
            }
            else if (CornerType == ReferenceFrameCornerType.BottomLeft)
            {
                Transform.GlobalPosition = new Base.Math.Real3(Frame.BottomLeftCorner, 0.0);
                Frame.BottomLeftCornerProperty.ValueChanged += HandlePositionChanged;
            }
            else if (CornerType == ReferenceFrameCornerType.BottomRight)
            {
                Transform.GlobalPosition = new Base.Math.Real3(Frame.BottomRightCorner, 0.0);
                Frame.BottomRightCornerProperty.ValueChanged += HandlePositionChanged;
            }

            // Starting look: idle Tint with translucent blending, unclipped, unculled and unlit,
            // on render layer 100.
            var plotConfig = GetSurfaceConfig(ViewMode.Plot);
            plotConfig.Tint = Tint;
            plotConfig.Clipped = Base.Logical.False;
            plotConfig.Bounding = Engine.BoundingMode.None;
            plotConfig.Visible = Base.Logical.True;
            plotConfig.Billboard = Base.Logical.False;
            plotConfig.Blending = Engine.BlendingMode.Translucent;
            plotConfig.RenderLayer = 100;
            plotConfig.Culling = Engine.CullingMode.None;
            plotConfig.Mapping = Engine.MappingMode.None;
            plotConfig.Lighting = Engine.LightingMode.Unlit;
            plotConfig.Rescaling = Base.Logical.True;
        }

        protected override void OnDestroy()
        {
            // Detaches the handler before base.OnDestroy, so later corner changes no longer move
            // this destroyed gizmo.
            if (CornerType == ReferenceFrameCornerType.TopLeft)
            {
                Frame.TopLeftCornerProperty.ValueChanged -= HandlePositionChanged;
            }
            else if (CornerType == ReferenceFrameCornerType.TopRight)
            {
                Frame.TopRightCornerProperty.ValueChanged -= HandlePositionChanged;
            }
            else if (CornerType == ReferenceFrameCornerType.BottomLeft)
            {
                Frame.BottomLeftCornerProperty.ValueChanged -= HandlePositionChanged;
            }
            else if (CornerType == ReferenceFrameCornerType.BottomRight)
            {
                Frame.BottomRightCornerProperty.ValueChanged -= HandlePositionChanged;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Projects worldPosition to screen space and offsets it by screenSize divided by
        /// ScreenResolution. It then unprojects the offset point and returns the world distance
        /// between the two points. For example, (15, 15) over a (1500, 1000) resolution is a screen
        /// offset of (0.01, 0.015).
        /// </summary>
        private double FindColliderRadius(WorkspaceView view, Base.Math.Real3 worldPosition, Base.Math.Real2 screenSize)
        {
            var oldWorldPosition = worldPosition;
            var oldViewPosition = view.WorldToView(oldWorldPosition);
            var oldClipPosition = view.ViewToClip(oldViewPosition);
            var oldScreenPosition = view.ClipToScreen(oldClipPosition);
            var newScreenPosition = oldScreenPosition + screenSize / view.ScreenResolution;
            // Reusing the original clip depth keeps both points at the same depth, so the distance
            // reflects only the on-screen offset.
            var newClipPosition = view.ScreenToClip(newScreenPosition, oldClipPosition.Z);
            var newViewPosition = view.ClipToView(newClipPosition);
            var newWorldPosition = view.ViewToWorld(newViewPosition);
            var worldDistance = Base.Math.Function.Distance(oldWorldPosition, newWorldPosition);
            return worldDistance;
        }

        /// <summary>
        /// Tint is assigned before Initialize runs, because OnInitialize reads it for the starting
        /// surface colour. All three tints are white and differ only in alpha.
        /// </summary>
        public ReferenceFrameCornerGizmo(ReferenceFrame frame, ReferenceFrameCornerType cornerType)
        {
            Frame = frame;
            CornerType = cornerType;
            Tint = new Base.Color(1.0, 1.0, 1.0, 0.2);
            TintHovered = new Base.Color(1.0, 1.0, 1.0, 1.0);
            TintPushed = new Base.Color(1.0, 1.0, 1.0, 1.0);
            Initialize(new Base.Binding.EntityList());
        }
    }
}
