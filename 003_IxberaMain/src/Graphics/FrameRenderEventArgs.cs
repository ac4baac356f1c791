/*
 * Event data for a frame: the view plus two time values, all fixed at construction and passed
 * through without any unit or range check.
 */
using System;

namespace Ixbera.Main.Graphics
{
    public sealed class FrameRenderEventArgs : EventArgs
    {
        public WorkspaceView View
        {
            get;
        }

        public Double DeltaTime
        {
            get;
        }

        public Double RenderTime
        {
            get;
        }

        public FrameRenderEventArgs(WorkspaceView view, Double deltaTime, Double renderTime)
        {
            View = view;
            DeltaTime = deltaTime;
            RenderTime = renderTime;
        }
    }
}
