/*
 * Declares an observer with Initialize taking a WorkspaceView and a parameterless Destroy.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Engine
{
	public interface IViewportObserver
	{
		void Initialize(WorkspaceView view);
		void Destroy();
	}
}
