/*
 * Declares a mouse source raising button, cursor and wheel events, and reporting the hovered view,
 * button states and a screen fragment.
 */
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Input
{
	public interface IMouseAdapter
	{
		event MouseButtonEventHandler ButtonPressed;
		event MouseButtonEventHandler ButtonHeld;
		event MouseButtonEventHandler ButtonReleased;
		event MouseCursorEventHandler CursorMoved;
		event MouseWheelEventHandler WheelMoved;

		WorkspaceView HoveredView { get; }
		/// <summary>
		/// Position and delta each come in a display and a screen form, all as Real2.
		/// </summary>
		Real2 DisplayDelta { get; }
		Real2 DisplayPosition { get; }
		Real2 ScreenDelta { get; }
		Real2 ScreenPosition { get; }
		FragmentData ScreenFragment { get; }
		MouseButtonState GetState(MouseButton button);
	}
}
