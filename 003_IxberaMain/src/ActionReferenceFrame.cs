/*
 * Lets the user drag the corner, edge and image gizmos of two reference frames in a plot-mode
 * workspace view. It also keeps that view's background texture sized to the source frame. Mouse
 * presses pick a gizmo to drag, and cursor moves either push the drag offset into that gizmo or
 * update which gizmo is hovered. Target-frame gizmos are always tested before source-frame gizmos.
 * Event subscriptions on both frames are added in OnInitialize and removed in OnDestroy, so the
 * two must stay paired.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public sealed class ActionReferenceFrame : WorkspaceAction
    {
        private WorkspaceView View { get; }

        private ReferenceFrame SourceFrame { get; }
        private ReferenceFrame TargetFrame { get; }

        private ReferenceFrameEntityGroup SourceFrameEntity { get; }
        private ReferenceFrameEntityGroup TargetFrameEntity { get; }

        /// <summary>
        /// Gizmo under the cursor while no drag is active; null when nothing is hovered.
        /// </summary>
        private GizmoEntity HoveredGizmo { get; set; }
        /// <summary>
        /// Gizmo held by the left button; while it is non-null, cursor moves drag it instead of
        /// updating the hover.
        /// </summary>
        private GizmoEntity DraggedGizmo { get; set; }

        /// <summary>
        /// Plane position of the cursor at the last drag step, used to compute the per-move offset.
        /// </summary>
        private Real2 DragPosition { get; set; }

        public ActionReferenceFrame(ReferenceFrame sourceFrame, ReferenceFrame targetFrame, ReferenceFrameEntityGroup sourceFrameEntity, ReferenceFrameEntityGroup targetFrameEntity, WorkspaceView view, ProjectWorkspace workspace, IKeyboardAdapter keyboard, IMouseAdapter mouse)
            : base(workspace, keyboard, mouse)
        {
            SourceFrame = sourceFrame ?? throw new ArgumentNullException(nameof(SourceFrame));
            TargetFrame = targetFrame ?? throw new ArgumentNullException(nameof(TargetFrame));

            SourceFrameEntity = sourceFrameEntity ?? throw new ArgumentNullException(nameof(sourceFrameEntity));
            TargetFrameEntity = targetFrameEntity ?? throw new ArgumentNullException(nameof(targetFrameEntity));

            View = view ?? throw new ArgumentNullException(nameof(view));
        }

        protected override void OnInitialize([SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")] IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            UpdateTextureSettings();
            SubscribeEvents();
        }
        protected override void OnDestroy()
        {
            UnsubscribeEvents();

            base.OnDestroy();
        }

        /// <summary>
        /// Sizes the view's background texture from the source frame's corners, anchored at its
        /// bottom-left corner. For example, corners BL (10,20), BR (110,20) and TR (110,70) give a
        /// width of 110-10=100 and a height of 70-20=50.
        /// </summary>
        private void UpdateTextureSettings()
        {
            var resolution = new Natural2((ulong)(SourceFrame.BottomRightCorner.X1 - SourceFrame.BottomLeftCorner.X1), (ulong)(SourceFrame.TopRightCorner.X2 - SourceFrame.BottomRightCorner.X2));
            View.SetBackgroundTextureResolution(SourceFrame.BottomLeftCorner, resolution);
        }

        /// <summary>
        /// Calls Exit on the previous gizmo before calling Enter on the new one; passing null only
        /// exits. Passing the already hovered gizmo exits and re-enters it.
        /// </summary>
        private void HoverGizmo(GizmoEntity gizmo)
        {
            HoveredGizmo?.Exit();
            gizmo?.Enter();

            HoveredGizmo = gizmo;
        }
        /// <summary>
        /// Releases the previous dragged gizmo with false before pushing the new one; passing null
        /// ends any drag.
        /// </summary>
        private void DragGizmo(GizmoEntity gizmo)
        {
            DraggedGizmo?.Release(false);
            gizmo?.Push();

            DraggedGizmo = gizmo;
        }

        private void SubscribeEvents()
        {
            SourceFrame.WidthProperty.ValueChanged += ResolutionChanged;
            SourceFrame.HeightProperty.ValueChanged += ResolutionChanged;
            SourceFrame.PositionProperty.ValueChanged += PositionChanged;
            // Target frame changes also call UpdateTextureSettings, which reads only the source
            // frame, so these handlers just force a recompute.
            TargetFrame.WidthProperty.ValueChanged += ResolutionChanged;
            TargetFrame.HeightProperty.ValueChanged += ResolutionChanged;
            TargetFrame.PositionProperty.ValueChanged += PositionChanged;
        }
        private void UnsubscribeEvents()
        {
            SourceFrame.WidthProperty.ValueChanged -= ResolutionChanged;
            SourceFrame.HeightProperty.ValueChanged -= ResolutionChanged;
            SourceFrame.PositionProperty.ValueChanged -= PositionChanged;
            TargetFrame.WidthProperty.ValueChanged -= ResolutionChanged;
            TargetFrame.HeightProperty.ValueChanged -= ResolutionChanged;
            TargetFrame.PositionProperty.ValueChanged -= PositionChanged;
        }
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private void ResolutionChanged(object sender, ValueChangedArgs<ulong> e)
        {
            UpdateTextureSettings();
        }
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private void PositionChanged(object sender, ValueChangedArgs<Integer2> e)
        {
            UpdateTextureSettings();
        }

        protected override void OnKeyPressed(KeyboardEventArgs e)
        {
            base.OnKeyPressed(e);
        }
        protected override void OnKeyHeld(KeyboardEventArgs e)
        {
            base.OnKeyHeld(e);
        }
        protected override void OnKeyReleased(KeyboardEventArgs e)
        {
            base.OnKeyReleased(e);
        }

        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);

            // Ignores presses in other views and in any non-plot mode of this view.
            if (e.HoveredView != View || e.HoveredView.Mode != ViewMode.Plot)
                return;

            // Projects the cursor onto the plane through the origin facing the camera's forward
            // direction; only left presses that land on that plane can start or cancel a drag.
            if (e.Button == MouseButton.Left && e.HoveredView.FindPlaneProjection(Real3.Zero, e.HoveredView.Camera.Transform.Forward, e.ScreenPosition, out var planeNormal))
            {
                // The first active, hit child wins, and target children are scanned before source
                // children, so an overlapping target gizmo takes priority.
                foreach (var entity in TargetFrameEntity.Children)
                {
                    if (!entity.Active)
                        continue;

                    if (entity is ReferenceFrameCornerGizmo frameCorner)
                    {
                        // A missed corner or edge skips to the next child rather than testing the
                        // other gizmo types.
                        if (!frameCorner.IsHit(e.HoveredView, e.WorldRay))
                            continue;

                        DragGizmo(frameCorner);
                        // Records the starting plane point so the first cursor move yields only
                        // the distance moved since the press.
                        DragPosition = planeNormal.XY;
                        return;
                    }
                    if (entity is ReferenceFrameEdgeGizmo frameEdge)
                    {
                        if (!frameEdge.IsHit(e.HoveredView, e.WorldRay))
                            continue;

                        DragGizmo(frameEdge);
                        DragPosition = planeNormal.XY;
                        return;
                    }
                    if (entity is ReferenceFrameImageGizmo frameImage && frameImage.IsHit(e.HoveredView, e.WorldRay))
                    {
                        DragGizmo(frameImage);
                        DragPosition = planeNormal.XY;
                        return;
                    }
                }
                foreach (var entity in SourceFrameEntity.Children)
                {
                    if (!entity.Active)
                        continue;

                    if (entity is ReferenceFrameCornerGizmo frameCorner)
                    {
                        if (!frameCorner.IsHit(e.HoveredView, e.WorldRay))
                            continue;

                        DragGizmo(frameCorner);
                        DragPosition = planeNormal.XY;
                        return;
                    }
                    if (entity is ReferenceFrameEdgeGizmo frameEdge)
                    {
                        if (!frameEdge.IsHit(e.HoveredView, e.WorldRay))
                            continue;

                        DragGizmo(frameEdge);
                        DragPosition = planeNormal.XY;
                        return;
                    }
                    if (entity is ReferenceFrameImageGizmo frameImage && frameImage.IsHit(e.HoveredView, e.WorldRay))
                    {
                        DragGizmo(frameImage);
                        DragPosition = planeNormal.XY;
                        return;
                    }
                }

                // A left press that hits no gizmo ends any drag still held.
                DragGizmo(null);
            }
        }
        protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
            base.OnMouseButtonHeld(e);
        }
        /// <summary>
        /// Runs for every mouse button, so releasing any button ends a drag started with the left
        /// one.
        /// </summary>
        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);

            // The dragged gizmo is released through DragGizmo and the reference is cleared.
            DragGizmo(null);
        }

        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            // Same view and mode filter as presses, so moves outside the plot view neither drag
            // nor change hover.
            if (e.HoveredView != View || e.HoveredView.Mode != ViewMode.Plot)
                return;

            if (e.HoveredView.FindPlaneProjection(Real3.Zero, e.HoveredView.Camera.Transform.Forward, e.ScreenPosition, out var planeNormal))
            {
                if (DraggedGizmo != null)
                {
                    // Offset is previous minus current, not current minus previous. For example,
                    // DragPosition (2,3) and cursor (2.5,3) give (-0.5,0).
                    var dragOffset = DragPosition - planeNormal.XY;

                    // Each gizmo type has its own DragTo, so the dragged gizmo is matched by type.
                    if (DraggedGizmo is ReferenceFrameCornerGizmo frameCorner)
                        frameCorner.DragTo(dragOffset);
                    else if (DraggedGizmo is ReferenceFrameEdgeGizmo frameEdge)
                        frameEdge.DragTo(dragOffset);
                    else if (DraggedGizmo is ReferenceFrameImageGizmo frameImage)
                        frameImage.DragTo(dragOffset);

                    // Advancing the stored position makes each move pass only the incremental
                    // delta, not the total since the press.
                    DragPosition = planeNormal.XY;
                    return;
                }
                else
                {
                    // Hover is resolved only when nothing is dragged, using the same
                    // target-then-source priority as presses.
                    foreach (var entity in TargetFrameEntity.Children)
                    {
                        if (!entity.Active)
                            continue;

                        if (entity is ReferenceFrameCornerGizmo frameCorner)
                        {
                            if (!frameCorner.IsHit(e.HoveredView, e.WorldRay))
                                continue;

                            HoverGizmo(frameCorner);
                            return;
                        }
                        if (entity is ReferenceFrameEdgeGizmo frameEdge)
                        {
                            if (!frameEdge.IsHit(e.HoveredView, e.WorldRay))
                                continue;

                            HoverGizmo(frameEdge);
                            return;
                        }
                        if (entity is ReferenceFrameImageGizmo frameImage && frameImage.IsHit(e.HoveredView, e.WorldRay))
                        {
                            HoverGizmo(frameImage);
                            return;
                        }
                    }
                    foreach (var entity in SourceFrameEntity.Children)
                    {
                        if (!entity.Active)
                            continue;

                        if (entity is ReferenceFrameCornerGizmo frameCorner)
                        {
                            if (!frameCorner.IsHit(e.HoveredView, e.WorldRay))
                                continue;

                            HoverGizmo(frameCorner);
                            return;
                        }
                        if (entity is ReferenceFrameEdgeGizmo frameEdge)
                        {
                            if (!frameEdge.IsHit(e.HoveredView, e.WorldRay))
                                continue;

                            HoverGizmo(frameEdge);
                            return;
                        }
                        if (entity is ReferenceFrameImageGizmo frameImage && frameImage.IsHit(e.HoveredView, e.WorldRay))
                        {
                            HoverGizmo(frameImage);
                            return;
                        }
                    }

                    // Clears the hover when the cursor is over the plane but over no active gizmo.
                    HoverGizmo(null);
                }
            }
        }

        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            base.OnMouseWheelMoved(e);
        }
    }
}
