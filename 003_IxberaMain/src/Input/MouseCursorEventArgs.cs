using System;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Input
{
    /// <summary>
    /// Provides mouse cursor event data.
    /// </summary>
    public sealed class MouseCursorEventArgs : EventArgs
    {
        /// <summary>
        /// Retrieves the view that is currently hovered at the time of the mouse cursor event.
        /// </summary>
        public WorkspaceView HoveredView { get; }

        /// <summary>
        /// Retrieves the screen position of the mouse at the time of the mouse cursor event expressed in pixels.
        /// </summary>
        public Real2 ScreenPosition { get; }

        /// <summary>
        /// Retrieves the movement delta of the mouse since the last mouse cursor event expressed in Viewport Units.
        /// </summary>
        public Real2 ScreenDelta { get; }

        /// <summary>
        /// Retrieves the screen fragment of the mouse at the time of the mouse cursor event.
        /// </summary>
        public FragmentData ScreenFragment { get; }

        /// <summary>
        /// Retrieves the world ray of the mouse at the time of the mouse cursor event.
        /// </summary>
        public WorldRay WorldRay { get; }

        /// <summary>
        /// Initializes a new instance of mouse cursor event arguments with the specified position and delta in screen
        /// and world space.
        /// </summary>
        /// <param name="hoveredView">The view that is currently hovered at the time of the mouse cursor event.</param>
        /// <param name="screenPosition">The screen position of the mouse at the time of the mouse cursor event
        /// expressed in pixels.</param>
        /// <param name="screenDelta">The movement delta of the mouse since the last mouse cursor event expressed in
        /// Viewport Units.</param>
        /// <param name="screenFragment">The screen fragment of the mouse at the time of the mouse cursor event.
        /// </param>
        /// <param name="worldRay">The world ray of the mouse at the time of the mouse cursor event.</param>
        public MouseCursorEventArgs(WorkspaceView hoveredView, Real2 screenPosition, Real2 screenDelta,
            FragmentData screenFragment, WorldRay worldRay)
        {
            // The delta is expressed in viewport units while the position is in pixels, so the two
            // cannot be combined without a conversion.
            HoveredView = hoveredView;
            ScreenPosition = screenPosition;
            // The delta is measured from the previous cursor event, not from the press of a
            // button.
            ScreenDelta = screenDelta;
            ScreenFragment = screenFragment;
            WorldRay = worldRay;
        }
    }
}
