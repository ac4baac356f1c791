/*
 * Event data carrying only the view passed at construction, which cannot change afterwards.
 */
using System;

namespace Ixbera.Main.Graphics
{
    public sealed class FrameArrangeEventArgs : EventArgs
    {
        public WorkspaceView View
        {
            get;
        }

        public FrameArrangeEventArgs(WorkspaceView view)
        {
            View = view;
        }
    }
}
