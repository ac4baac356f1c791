using System;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Input
{
    /// <summary>
    /// Provides mouse wheel event data.
    /// </summary>
    public sealed class MouseWheelEventArgs : EventArgs
    {
        /// <summary>
        /// Retrieves the view that is currently hovered at the time of the mouse wheel event.
        /// </summary>
        public WorkspaceView HoveredView { get; }

        /// <summary>
        /// Retrieves the wheel delta since the last mouse wheel event.
        /// </summary>
        public double ScrollDelta { get; }

        /// <summary>
        /// Retrieves the screen position of the mouse at the time of the mouse wheel event expressed in pixels.
        /// </summary>
        public Real2 ScreenPosition { get; }

        /// <summary>
        /// Retrieves the screen fragment of the mouse at the time of the mouse wheel event.
        /// </summary>
        public FragmentData ScreenFragment { get; }

        /// <summary>
        /// Retrieves the world ray of the mouse at the time of the mouse wheel event.
        /// </summary>
        public WorldRay WorldRay { get; }

        /// <summary>
        /// Initializes a new instance of mouse wheel event arguments with the specified delta and screen position.
        /// </summary>
        /// <param name="hoveredView">The view that is currently hovered at the time of the mouse wheel event.
        /// </param>
        /// <param name="scrollDelta">The wheel delta since the last mouse wheel event.</param>
        /// <param name="screenPosition">The screen position of the mouse at the time of the mouse wheel event
        /// expressed in pixels.</param>
        /// <param name="screenFragment">The screen fragment of the mouse at the time of the mouse wheel event.
        /// </param>
        /// <param name="worldRay">The world ray of the mouse at the time of the mouse wheel event.</param>
        public MouseWheelEventArgs(WorkspaceView hoveredView, double scrollDelta, Real2 screenPosition,
            FragmentData screenFragment, WorldRay worldRay)
        {
            // The scroll delta counts from the previous wheel event, and every value stays fixed
            // once constructed.
            HoveredView = hoveredView;
            ScrollDelta = scrollDelta;
            // Position is in pixels; the fragment and world ray describe the same cursor point.
            ScreenPosition = screenPosition;
            ScreenFragment = screenFragment;
            WorldRay = worldRay;
        }
    }
}
