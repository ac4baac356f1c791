/*
 * Viewport observer that ignores the view it is given and does nothing on destroy; only code in
 * this assembly can construct it.
 */
namespace Ixbera.Interop.Engine
{
    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data;
    using Ixbera.Base.Math;
    using Ixbera.Main;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;

    public sealed class NullViewObserver : IViewportObserver
    {
        public void Initialize(WorkspaceView view)
        {
        }

        public void Destroy()
        {
        }

        internal NullViewObserver()
        {
        }
    }
}
