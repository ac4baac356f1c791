/*
 * Event data with a view fixed at construction and a Texture that starts null and can be assigned
 * at any time afterwards.
 */
using System;
using Ixbera.Main.Data;

namespace Ixbera.Main.Graphics
{
    public sealed class ScreenshotEventArgs : EventArgs
    {
        public WorkspaceView View
        {
            get;
        }

        public ITexture2d Texture
        {
            get;
            set;
        }

        public ScreenshotEventArgs(WorkspaceView view)
        {
            View = view;
        }
    }
}
