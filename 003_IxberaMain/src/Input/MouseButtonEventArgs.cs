using System;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Input
{
    /// <summary>
    /// Provides mouse event data.
    /// </summary>
    public sealed class MouseButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Retrieves the view that is currently hovered at the time of the mouse event.
        /// </summary>
        public WorkspaceView HoveredView { get; }

        /// <summary>
        /// Retrieves the new state of the mouse button that has caused the mouse event.
        /// </summary>
        public MouseButtonState State { get; }

        /// <summary>
        /// Retrieves the mouse button that has caused the mouse event.
        /// </summary>
        public MouseButton Button { get; }

        /// <summary>
        /// Retrieves the screen position of the mouse at the time of the mouse event expressed in pixels.
        /// </summary>
        public Real2 ScreenPosition { get; }

        /// <summary>
        /// Retrieves the screen fragment of the mouse at the time of the mouse event.
        /// </summary>
        public FragmentData ScreenFragment { get; }

        /// <summary>
        /// Retrieves the world ray of the mouse at the time of the mouse event.
        /// </summary>
        public WorldRay WorldRay { get; }

        /// <summary>
        /// Initializes a new instance of mouse button event arguments with the specified state and buttons.
        /// </summary>
        /// <param name="hoveredView">The view that is currently hovered at the time of the mouse event.</param>
        /// <param name="state">The new state of the mouse button that has caused the mouse event.</param>
        /// <param name="button">The mouse button that has caused the mouse event.</param>
        /// <param name="screenPosition">The screen position of the mouse at the time of the mouse event expressed in
        /// pixels.</param>
        /// <param name="screenFragment">The screen fragment of the mouse at the time of the mouse event.</param>
        /// <param name="worldRay">The world ray of the mouse at the time of the mouse event.</param>
        public MouseButtonEventArgs(WorkspaceView hoveredView, MouseButtonState state, MouseButton button,
            Real2 screenPosition, FragmentData screenFragment, WorldRay worldRay)
        {
            // All values are taken at the moment of the click and never change afterward, so
            // handlers see one consistent snapshot.
            HoveredView = hoveredView;
            State = state;
            Button = button;
            // The screen position is expressed in pixels.
            ScreenPosition = screenPosition;
            ScreenFragment = screenFragment;
            WorldRay = worldRay;
        }
    }
}
