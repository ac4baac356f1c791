/*
 * Declares a keyboard source raising pressed, held and released events, and reporting the focused
 * view and per-key or per-modifier state.
 */
using Ixbera.Base.Input;
using Ixbera.Base.Math;

namespace Ixbera.Main.Input
{
	public interface IKeyboardAdapter
	{
		event KeyboardEventHandler KeyPressed;
		event KeyboardEventHandler KeyHeld;
		event KeyboardEventHandler KeyReleased;

		WorkspaceView FocusedView { get; }

		KeyState GetState(KeyCode code);
		KeyState GetState(KeyModifier modifier);
	}
}
