/*
 * Provides a draggable handle for one edge of a ReferenceFrame. IsHit tests a ray against a
 * capsule laid along the edge, pushed outward by a radius derived from a 15-pixel screen
 * footprint. DragTo writes a new coordinate for that edge back into the frame. No subscription to
 * the frame is kept; the collider is rebuilt from the frame's current corners on each hit test.
 * The pointer-state overrides restyle the plot-mode wireframe and choose blending from the tint's
 * alpha.
 */
namespace Ixbera.Main
{
    public sealed class ReferenceFrameEdgeGizmo : GizmoEntity
    {
        private Base.Math.Real2 DragPosition { get; set; }

        private ReferenceFrame Frame { get; }
        private ReferenceFrameEdgeType EdgeType { get; }

        public Base.Color Tint { get; set; }
        public Base.Color TintHovered { get; set; }
        public Base.Color TintPushed { get; set; }

        public bool IsHit(WorkspaceView hoveredView, Base.Physics.WorldRay worldRay)
        {
            // One radius both moves the capsule outward from the edge and sets its head and tail
            // radii, so the grab zone widens as the view zooms out.
            var radius = FindColliderRadius(hoveredView, Transform.GlobalPosition, Base.Math.Real2.One * 15.0);
            var capsule = new Base.Physics.ColliderCapsule();
            var headPosition = Base.Math.Real3.Zero;
            var tailPosition = Base.Math.Real3.Zero;

            // Head and tail sit on the edge's two corners, shifted outward along one axis: -x for
            // left, +x for right, +y for top and -y for bottom. For example, a left edge from (0,
            // 10) to (0, 0) with radius 0.5 runs from (-0.5, 10) to (-0.5, 0).
            if (EdgeType == ReferenceFrameEdgeType.Left)
            {
                headPosition = new Base.Math.Real3(Frame.TopLeftCorner + new Base.Math.Real2(-radius, 0.0), 0.0);
                tailPosition = new Base.Math.Real3(Frame.BottomLeftCorner + new Base.Math.Real2(-radius, 0.0), 0.0);
            }
            else if (EdgeType == ReferenceFrameEdgeType.Right)
            {
                headPosition = new Base.Math.Real3(Frame.TopRightCorner + new Base.Math.Real2(radius, 0.0), 0.0);
                tailPosition = new Base.Math.Real3(Frame.BottomRightCorner + new Base.Math.Real2(radius, 0.0), 0.0);
            }
            else if (EdgeType == ReferenceFrameEdgeType.Top)
            {
                headPosition = new Base.Math.Real3(Frame.TopLeftCorner + new Base.Math.Real2(0.0, radius), 0.0);
                tailPosition = new Base.Math.Real3(Frame.TopRightCorner + new Base.Math.Real2(0.0, radius), 0.0);
            }
            else if (EdgeType == ReferenceFrameEdgeType.Bottom)
            {
                headPosition = new Base.Math.Real3(Frame.BottomRightCorner + new Base.Math.Real2(0.0, -radius), 0.0);
                tailPosition = new Base.Math.Real3(Frame.BottomLeftCorner + new Base.Math.Real2(0.0, -radius), 0.0);
            }
            else
            {
                // Throwing here prevents a test against a zero-length capsule left at the origin.
                throw new System.Exception("Invalid edge type.");
            }
            capsule.HeadPosition = headPosition;
            capsule.TailPosition = tailPosition;
            capsule.HeadRadius = radius;
            capsule.TailRadius = radius;
            return capsule.TryDetectCollision(worldRay);
        }

        /// <summary>
        /// Each edge moves along one axis only: left and right use position.X, and top and bottom
        /// use position.Y. That component is subtracted from a coordinate read from a frame corner,
        /// and the first matching branch returns.
        /// </summary>
        public void DragTo(Base.Math.Real2 position)
        {
            if (EdgeType == ReferenceFrameEdgeType.Left)
            {
                Frame.SetLeftEdgePosition(Frame.TopLeftCorner.X - position.X);
                return;
            }

            if (EdgeType == ReferenceFrameEdgeType.Top)
            {
                Frame.SetTopEdgePosition(Frame.TopLeftCorner.Y - position.Y);
                return;
            }

            if (EdgeType == ReferenceFrameEdgeType.Right)
            {
                Frame.SetRightEdgePosition(Frame.TopRightCorner.X1 - position.X);
               return;
            }

            if (EdgeType == ReferenceFrameEdgeType.Bottom)
            {
                Frame.SetBottomEdgePosition(Frame.BottomRightCorner.X2 - position.Y);
                return;
            }
        }

        /// <summary>
        /// Hover and push show the highlight tint, while exit and release restore Tint. Each
        /// handler also resets thickness and visibility and uses translucent blending when the
        /// tint's alpha is below 255, opaque otherwise.
        /// </summary>
        protected override void OnEnter()
        {
            var wireframeConfig = GetWireframeConfig(ViewMode.Plot);
            wireframeConfig.Tint = TintHovered;
            wireframeConfig.Thickness = 1.0;
            wireframeConfig.Visible = Base.Logical.True;
            wireframeConfig.Blending = wireframeConfig.Tint.A < 255 ? Engine.BlendingMode.Translucent : Engine.BlendingMode.Opaque;
        }

        protected override void OnExit()
        {
            var wireframeConfig = GetWireframeConfig(ViewMode.Plot);
            wireframeConfig.Tint = Tint;
            wireframeConfig.Thickness = 1.0;
            wireframeConfig.Visible = Base.Logical.True;
            wireframeConfig.Blending = wireframeConfig.Tint.A < 255 ? Engine.BlendingMode.Translucent : Engine.BlendingMode.Opaque;
        }

        protected override void OnPush()
        {
            var wireframeConfig = GetWireframeConfig(ViewMode.Plot);
            wireframeConfig.Tint = TintPushed;
            wireframeConfig.Thickness = 1.0;
            wireframeConfig.Visible = Base.Logical.True;
            wireframeConfig.Blending = wireframeConfig.Tint.A < 255 ? Engine.BlendingMode.Translucent : Engine.BlendingMode.Opaque;
        }

        protected override void OnRelease()
        {
            var wireframeConfig = GetWireframeConfig(ViewMode.Plot);
            wireframeConfig.Tint = Tint;
            wireframeConfig.Thickness = 1.0;
            wireframeConfig.Visible = Base.Logical.True;
            wireframeConfig.Blending = wireframeConfig.Tint.A < 255 ? Engine.BlendingMode.Translucent : Engine.BlendingMode.Opaque;
        }

        protected override void OnInitialize(Base.Binding.IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // Starting wireframe look: idle Tint, thickness 1, unclipped, on render layer 100,
            // with blending chosen from Tint's alpha in the same way as the hover handlers.
            var plotConfig = GetWireframeConfig(ViewMode.Plot);
            plotConfig.Tint = Tint;
            plotConfig.Thickness = 1.0;
            plotConfig.Clipped = Base.Logical.False;
            plotConfig.Bounding = Engine.BoundingMode.None;
            plotConfig.Visible = Base.Logical.True;
            plotConfig.Billboard = Base.Logical.False;
            plotConfig.RenderLayer = 100;
            plotConfig.Blending = Tint.A < 255 ? Engine.BlendingMode.Translucent : Engine.BlendingMode.Opaque;
        }

        /// <summary>
        /// Performs the same projection round trip as the corner gizmo: the world distance that
        /// screenSize pixels covers at worldPosition's depth in the given view.
        /// </summary>
        private double FindColliderRadius(WorkspaceView view, Base.Math.Real3 worldPosition, Base.Math.Real2 screenSize)
        {
            var oldWorldPosition = worldPosition;
            var oldViewPosition = view.WorldToView(oldWorldPosition);
            var oldClipPosition = view.ViewToClip(oldViewPosition);
            var oldScreenPosition = view.ClipToScreen(oldClipPosition);
            var newScreenPosition = oldScreenPosition + screenSize / view.ScreenResolution;
            var newClipPosition = view.ScreenToClip(newScreenPosition, oldClipPosition.Z);
            var newViewPosition = view.ClipToView(newClipPosition);
            var newWorldPosition = view.ViewToWorld(newViewPosition);
            var worldDistance = Base.Math.Function.Distance(oldWorldPosition, newWorldPosition);
            return worldDistance;
        }

        /// <summary>
        /// Tints are set before Initialize so OnInitialize can read Tint; Initialize receives an
        /// empty dependency list.
        /// </summary>
        public ReferenceFrameEdgeGizmo(ReferenceFrame frame, ReferenceFrameEdgeType edgeType)
        {
            Frame = frame;
            EdgeType = edgeType;
            Tint = new Base.Color(1.0, 1.0, 1.0, 0.2);
            TintHovered = new Base.Color(1.0, 1.0, 1.0, 1.0);
            TintPushed = new Base.Color(1.0, 1.0, 1.0, 1.0);
            Initialize(new Base.Binding.EntityList());
        }
    }
}
