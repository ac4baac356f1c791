/*
 * Turns WPF key events on one window into per-tick KeyPressed, KeyHeld and KeyReleased events that
 * use Ixbera key codes. The window's preview key handler only records codes into three sets.
 * Update, which the base class runs on every clock tick, raises events from those sets, tags each
 * with the workspace view whose viewport has keyboard focus, then trims the sets for the next
 * tick. GetState answers direct queries from the live WPF keyboard instead of the sets. Two switch
 * tables translate between WPF keys and KeyCode values; keys outside them become KeyCode.Unknown
 * going in and Key.None going out.
 */
using Ixbera.Base.Input;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Main;
using Ixbera.Main.Input;
using System.Collections.Generic;
using System.Windows;
using WinKeyboard = System.Windows.Input.Keyboard;

namespace Ixbera.View.Binding
{
    /// <summary>
    /// Handlers run only from Update, on the clock's tick, and never inside WPF's key routing. The
    /// constructor subscribes at once, so an instance starts collecting keys as soon as it is
    /// built.
    /// </summary>
    public sealed class KeyboardAdapter : InputAdapter, IKeyboardAdapter
    {
        private KeyboardEventHandler _KeyPressed;
        private KeyboardEventHandler _KeyHeld;
        private KeyboardEventHandler _KeyReleased;

        public event KeyboardEventHandler KeyPressed
        {
            add { _KeyPressed += value; }
            remove { _KeyPressed -= value; }
        }

        public event KeyboardEventHandler KeyHeld
        {
            add { _KeyHeld += value; }
            remove { _KeyHeld -= value; }
        }

        public event KeyboardEventHandler KeyReleased
        {
            add { _KeyReleased += value; }
            remove { _KeyReleased -= value; }
        }

        /// <summary>
        /// Recomputed at the start of every Update and null when keyboard focus is not inside any
        /// EditorViewport. Every event args built in one tick carries this same view.
        /// </summary>
        public WorkspaceView FocusedView { get; private set; }

        /// <summary>
        /// Keys that went down since the last tick. The set is emptied at the end of every Update,
        /// so a press raises KeyPressed exactly once.
        /// </summary>
        private HashSet<KeyCode> PressedKeys { get; }
        /// <summary>
        /// Keys the adapter treats as down. A key joins on its first key-down and leaves only at
        /// the end of the tick that reports its key-up. This also stops WPF's repeated key-down
        /// events from counting as new presses.
        /// </summary>
        private HashSet<KeyCode> HeldKeys { get; }

        /// <summary>
        /// Keys whose key-up arrived since the last tick. They are removed from HeldKeys in Update,
        /// and then this set is emptied.
        /// </summary>
        private HashSet<KeyCode> ReleasedKeys { get; }

        /// <summary>
        /// Queries WPF directly, so the answer reflects the moment of the call, not the sets above
        /// or the last tick. Codes without a WPF counterpart, including KeyCode.Unknown, report Up
        /// without any query.
        /// </summary>
        public KeyState GetState(KeyCode keyCode)
        {
            var windowKeyCode = ConvertIxberaToWindows(keyCode);
            if (windowKeyCode == System.Windows.Input.Key.None)
            {
                return KeyState.Up;
            }

            if (WinKeyboard.IsKeyDown(windowKeyCode))
            {
                return KeyState.Down;
            }
            else if (WinKeyboard.IsKeyUp(windowKeyCode))
            {
                return KeyState.Up;
            }
            else
            {
                return KeyState.Up;
            }
        }

        /// <summary>
        /// A modifier is Down when either its left or its right key is down; for example, only
        /// RightCtrl pressed gives Control Down. Any modifier value not handled here reports Up.
        /// </summary>
        public KeyState GetState(KeyModifier keyModifier)
        {
            switch (keyModifier)
            {
                case KeyModifier.Shift:
                    {
                        if (WinKeyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || WinKeyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                        {
                            return KeyState.Down;
                        }
                        else
                        {
                            return KeyState.Up;
                        }
                    }

                case KeyModifier.Control:
                    {
                        if (WinKeyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || WinKeyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                        {
                            return KeyState.Down;
                        }
                        else
                        {
                            return KeyState.Up;
                        }
                    }

                case KeyModifier.Alt:
                    {
                        if (WinKeyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || WinKeyboard.IsKeyDown(System.Windows.Input.Key.RightAlt))
                        {
                            return KeyState.Down;
                        }
                        else
                        {
                            return KeyState.Up;
                        }
                    }

                default:
                    {
                        return KeyState.Up;
                    }
            }
        }

        /// <summary>
        /// Runs on each clock tick. Events go out in a fixed order: all pressed, then all held,
        /// then all released. The sets are trimmed only afterwards, so the tick that reports a
        /// release still raises one last KeyHeld. Example: A goes down before tick 1 and up before
        /// tick 3. Tick 1 raises KeyPressed and KeyHeld for A, tick 2 raises KeyHeld only, and tick
        /// 3 raises KeyHeld and KeyReleased, after which A leaves HeldKeys. A tap shorter than one
        /// tick raises all three in the same tick.
        /// </summary>
        protected override void Update()
        {
            // Reset first, so a view from an earlier tick is not kept once focus has left every
            // viewport.
            FocusedView = null;
            // The cast gives null when nothing has focus or the focused element is not a
            // DependencyObject. FindParentViewport returns null for that case and for elements
            // outside every viewport, which leaves FocusedView null.
            var keyboardElement = WinKeyboard.FocusedElement as DependencyObject;
            var keyboardFocusedViewport = FindParentViewport(keyboardElement);
            if (keyboardFocusedViewport != null)
            {
                FocusedView = keyboardFocusedViewport.Model;
            }

            // The KeyState in each args comes from GetState at tick time, not from the key event.
            // A key that was pressed and already let go before the tick is therefore reported as
            // pressed with state Up.
            foreach (var pressedKey in PressedKeys)
            {
                var args = new KeyboardEventArgs(FocusedView, GetState(pressedKey), pressedKey);
                RaiseKeyPressedEvent(args);
            }

            foreach (var heldKey in HeldKeys)
            {
                var args = new KeyboardEventArgs(FocusedView, GetState(heldKey), heldKey);
                RaiseKeyHeldEvent(args);
            }

            foreach (var releasedKey in ReleasedKeys)
            {
                var args = new KeyboardEventArgs(FocusedView, GetState(releasedKey), releasedKey);
                RaiseKeyReleasedEvent(args);
            }

            // Released keys leave HeldKeys only here, after all three loops. Without this step, a
            // released key would keep raising KeyHeld on every later tick.
            HeldKeys.ExceptWith(ReleasedKeys);
            // Clearing here makes pressed and released reports last exactly one tick; HeldKeys is
            // the only set that carries over.
            PressedKeys.Clear();
            ReleasedKeys.Clear();
        }

        /// <summary>
        /// Adds the base clock handler and both preview key events on the window. Preview events
        /// tunnel from the window downward, so this handler sees each key before any descendant
        /// element does.
        /// </summary>
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            // One handler serves both events. It tells key-down from key-up by the Down flag in
            // KeyStates, not by which event fired.
            Window.PreviewKeyDown += HandleKeyEvent;
            Window.PreviewKeyUp += HandleKeyEvent;
        }

        /// <summary>
        /// Removes exactly the handlers SubscribeEvents added, including the base clock handler, so
        /// neither ticks nor keys reach the adapter afterwards.
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();

            Window.PreviewKeyDown -= HandleKeyEvent;
            Window.PreviewKeyUp -= HandleKeyEvent;
        }

        private void RaiseKeyPressedEvent(KeyboardEventArgs e)
        {
            _KeyPressed?.Invoke(this, e);
        }

        private void RaiseKeyHeldEvent(KeyboardEventArgs e)
        {
            _KeyHeld?.Invoke(this, e);
        }

        private void RaiseKeyReleasedEvent(KeyboardEventArgs e)
        {
            _KeyReleased?.Invoke(this, e);
        }

        /// <summary>
        /// Maps a WPF key to its Ixbera code. Letters, top-row digits, function keys, the numpad
        /// and navigation keys map by name. A few WPF names differ: Prior and Next map to PageUp
        /// and PageDown, Return maps to Enter, Back maps to Backspace, and Capital maps to
        /// CapsLock. Every other key, including modifier keys such as LeftShift, becomes
        /// KeyCode.Unknown.
        /// </summary>
        private KeyCode ConvertWindowsToIxbera(System.Windows.Input.Key key)
        {
            switch (key)
            {
                case System.Windows.Input.Key.A: return KeyCode.A;
                case System.Windows.Input.Key.B: return KeyCode.B;
                case System.Windows.Input.Key.C: return KeyCode.C;
                case System.Windows.Input.Key.D: return KeyCode.D;
                case System.Windows.Input.Key.E: return KeyCode.E;
                case System.Windows.Input.Key.F: return KeyCode.F;
                case System.Windows.Input.Key.G: return KeyCode.G;
                case System.Windows.Input.Key.H: return KeyCode.H;
                case System.Windows.Input.Key.I: return KeyCode.I;
                case System.Windows.Input.Key.J: return KeyCode.J;
                case System.Windows.Input.Key.K: return KeyCode.K;
                case System.Windows.Input.Key.L: return KeyCode.L;
                case System.Windows.Input.Key.M: return KeyCode.M;
                case System.Windows.Input.Key.N: return KeyCode.N;
                case System.Windows.Input.Key.O: return KeyCode.O;
                case System.Windows.Input.Key.P: return KeyCode.P;
                case System.Windows.Input.Key.Q: return KeyCode.Q;
                case System.Windows.Input.Key.R: return KeyCode.R;
                case System.Windows.Input.Key.S: return KeyCode.S;
                case System.Windows.Input.Key.T: return KeyCode.T;
                case System.Windows.Input.Key.U: return KeyCode.U;
                case System.Windows.Input.Key.V: return KeyCode.V;
                case System.Windows.Input.Key.W: return KeyCode.W;
                case System.Windows.Input.Key.X: return KeyCode.X;
                case System.Windows.Input.Key.Y: return KeyCode.Y;
                case System.Windows.Input.Key.Z: return KeyCode.Z;
                case System.Windows.Input.Key.D0: return KeyCode.D0;
                case System.Windows.Input.Key.D1: return KeyCode.D1;
                case System.Windows.Input.Key.D2: return KeyCode.D2;
                case System.Windows.Input.Key.D3: return KeyCode.D3;
                case System.Windows.Input.Key.D4: return KeyCode.D4;
                case System.Windows.Input.Key.D5: return KeyCode.D5;
                case System.Windows.Input.Key.D6: return KeyCode.D6;
                case System.Windows.Input.Key.D7: return KeyCode.D7;
                case System.Windows.Input.Key.D8: return KeyCode.D8;
                case System.Windows.Input.Key.D9: return KeyCode.D9;
                case System.Windows.Input.Key.F1: return KeyCode.F1;
                case System.Windows.Input.Key.F2: return KeyCode.F2;
                case System.Windows.Input.Key.F3: return KeyCode.F3;
                case System.Windows.Input.Key.F4: return KeyCode.F4;
                case System.Windows.Input.Key.F5: return KeyCode.F5;
                case System.Windows.Input.Key.F6: return KeyCode.F6;
                case System.Windows.Input.Key.F7: return KeyCode.F7;
                case System.Windows.Input.Key.F8: return KeyCode.F8;
                case System.Windows.Input.Key.F9: return KeyCode.F9;
                case System.Windows.Input.Key.F10: return KeyCode.F10;
                case System.Windows.Input.Key.F11: return KeyCode.F11;
                case System.Windows.Input.Key.F12: return KeyCode.F12;
                case System.Windows.Input.Key.NumPad0: return KeyCode.NumPad0;
                case System.Windows.Input.Key.NumPad1: return KeyCode.NumPad1;
                case System.Windows.Input.Key.NumPad2: return KeyCode.NumPad2;
                case System.Windows.Input.Key.NumPad3: return KeyCode.NumPad3;
                case System.Windows.Input.Key.NumPad4: return KeyCode.NumPad4;
                case System.Windows.Input.Key.NumPad5: return KeyCode.NumPad5;
                case System.Windows.Input.Key.NumPad6: return KeyCode.NumPad6;
                case System.Windows.Input.Key.NumPad7: return KeyCode.NumPad7;
                case System.Windows.Input.Key.NumPad8: return KeyCode.NumPad8;
                case System.Windows.Input.Key.NumPad9: return KeyCode.NumPad9;
                case System.Windows.Input.Key.Add: return KeyCode.Add;
                case System.Windows.Input.Key.Subtract: return KeyCode.Subtract;
                case System.Windows.Input.Key.Multiply: return KeyCode.Multiply;
                case System.Windows.Input.Key.Divide: return KeyCode.Divide;
                case System.Windows.Input.Key.Insert: return KeyCode.Insert;
                case System.Windows.Input.Key.Delete: return KeyCode.Delete;
                case System.Windows.Input.Key.Home: return KeyCode.Home;
                case System.Windows.Input.Key.End: return KeyCode.End;
                case System.Windows.Input.Key.Prior: return KeyCode.PageUp;
                case System.Windows.Input.Key.Next: return KeyCode.PageDown;
                case System.Windows.Input.Key.Left: return KeyCode.ArrowLeft;
                case System.Windows.Input.Key.Up: return KeyCode.ArrowUp;
                case System.Windows.Input.Key.Right: return KeyCode.ArrowRight;
                case System.Windows.Input.Key.Down: return KeyCode.ArrowDown;
                case System.Windows.Input.Key.Tab: return KeyCode.Tab;
                case System.Windows.Input.Key.Space: return KeyCode.Space;
                case System.Windows.Input.Key.Return: return KeyCode.Enter;
                case System.Windows.Input.Key.Escape: return KeyCode.Escape;
                case System.Windows.Input.Key.Back: return KeyCode.Backspace;
                case System.Windows.Input.Key.Print: return KeyCode.PrintScreen;
                case System.Windows.Input.Key.Scroll: return KeyCode.ScrollLock;
                case System.Windows.Input.Key.Pause: return KeyCode.PauseBreak;
                case System.Windows.Input.Key.NumLock: return KeyCode.NumLock;
                case System.Windows.Input.Key.Capital: return KeyCode.CapsLock;
                // All unmapped keys share this one code, so together they occupy one entry in each
                // set. For example, pressing LeftShift and then LeftCtrl raises a single
                // KeyPressed for Unknown, because the second press finds Unknown already held.
                default: return KeyCode.Unknown;
            }
        }

        /// <summary>
        /// The inverse of ConvertWindowsToIxbera for every code that method produces except
        /// Unknown, so a key converted in and back gives the same WPF key.
        /// </summary>
        private System.Windows.Input.Key ConvertIxberaToWindows(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.A: return System.Windows.Input.Key.A;
                case KeyCode.B: return System.Windows.Input.Key.B;
                case KeyCode.C: return System.Windows.Input.Key.C;
                case KeyCode.D: return System.Windows.Input.Key.D;
                case KeyCode.E: return System.Windows.Input.Key.E;
                case KeyCode.F: return System.Windows.Input.Key.F;
                case KeyCode.G: return System.Windows.Input.Key.G;
                case KeyCode.H: return System.Windows.Input.Key.H;
                case KeyCode.I: return System.Windows.Input.Key.I;
                case KeyCode.J: return System.Windows.Input.Key.J;
                case KeyCode.K: return System.Windows.Input.Key.K;
                case KeyCode.L: return System.Windows.Input.Key.L;
                case KeyCode.M: return System.Windows.Input.Key.M;
                case KeyCode.N: return System.Windows.Input.Key.N;
                case KeyCode.O: return System.Windows.Input.Key.O;
                case KeyCode.P: return System.Windows.Input.Key.P;
                case KeyCode.Q: return System.Windows.Input.Key.Q;
                case KeyCode.R: return System.Windows.Input.Key.R;
                case KeyCode.S: return System.Windows.Input.Key.S;
                case KeyCode.T: return System.Windows.Input.Key.T;
                case KeyCode.U: return System.Windows.Input.Key.U;
                case KeyCode.V: return System.Windows.Input.Key.V;
                case KeyCode.W: return System.Windows.Input.Key.W;
                case KeyCode.X: return System.Windows.Input.Key.X;
                case KeyCode.Y: return System.Windows.Input.Key.Y;
                case KeyCode.Z: return System.Windows.Input.Key.Z;
                case KeyCode.D0: return System.Windows.Input.Key.D0;
                case KeyCode.D1: return System.Windows.Input.Key.D1;
                case KeyCode.D2: return System.Windows.Input.Key.D2;
                case KeyCode.D3: return System.Windows.Input.Key.D3;
                case KeyCode.D4: return System.Windows.Input.Key.D4;
                case KeyCode.D5: return System.Windows.Input.Key.D5;
                case KeyCode.D6: return System.Windows.Input.Key.D6;
                case KeyCode.D7: return System.Windows.Input.Key.D7;
                case KeyCode.D8: return System.Windows.Input.Key.D8;
                case KeyCode.D9: return System.Windows.Input.Key.D9;
                case KeyCode.F1: return System.Windows.Input.Key.F1;
                case KeyCode.F2: return System.Windows.Input.Key.F2;
                case KeyCode.F3: return System.Windows.Input.Key.F3;
                case KeyCode.F4: return System.Windows.Input.Key.F4;
                case KeyCode.F5: return System.Windows.Input.Key.F5;
                case KeyCode.F6: return System.Windows.Input.Key.F6;
                case KeyCode.F7: return System.Windows.Input.Key.F7;
                case KeyCode.F8: return System.Windows.Input.Key.F8;
                case KeyCode.F9: return System.Windows.Input.Key.F9;
                case KeyCode.F10: return System.Windows.Input.Key.F10;
                case KeyCode.F11: return System.Windows.Input.Key.F11;
                case KeyCode.F12: return System.Windows.Input.Key.F12;
                case KeyCode.NumPad0: return System.Windows.Input.Key.NumPad0;
                case KeyCode.NumPad1: return System.Windows.Input.Key.NumPad1;
                case KeyCode.NumPad2: return System.Windows.Input.Key.NumPad2;
                case KeyCode.NumPad3: return System.Windows.Input.Key.NumPad3;
                case KeyCode.NumPad4: return System.Windows.Input.Key.NumPad4;
                case KeyCode.NumPad5: return System.Windows.Input.Key.NumPad5;
                case KeyCode.NumPad6: return System.Windows.Input.Key.NumPad6;
                case KeyCode.NumPad7: return System.Windows.Input.Key.NumPad7;
                case KeyCode.NumPad8: return System.Windows.Input.Key.NumPad8;
                case KeyCode.NumPad9: return System.Windows.Input.Key.NumPad9;
                case KeyCode.Add: return System.Windows.Input.Key.Add;
                case KeyCode.Subtract: return System.Windows.Input.Key.Subtract;
                case KeyCode.Multiply: return System.Windows.Input.Key.Multiply;
                case KeyCode.Divide: return System.Windows.Input.Key.Divide;
                case KeyCode.Insert: return System.Windows.Input.Key.Insert;
                case KeyCode.Delete: return System.Windows.Input.Key.Delete;
                case KeyCode.Home: return System.Windows.Input.Key.Home;
                case KeyCode.End: return System.Windows.Input.Key.End;
                case KeyCode.PageUp: return System.Windows.Input.Key.Prior;
                case KeyCode.PageDown: return System.Windows.Input.Key.Next;
                case KeyCode.ArrowLeft: return System.Windows.Input.Key.Left;
                case KeyCode.ArrowUp: return System.Windows.Input.Key.Up;
                case KeyCode.ArrowRight: return System.Windows.Input.Key.Right;
                case KeyCode.ArrowDown: return System.Windows.Input.Key.Down;
                case KeyCode.Tab: return System.Windows.Input.Key.Tab;
                case KeyCode.Space: return System.Windows.Input.Key.Space;
                case KeyCode.Enter: return System.Windows.Input.Key.Return;
                case KeyCode.Escape: return System.Windows.Input.Key.Escape;
                case KeyCode.Backspace: return System.Windows.Input.Key.Back;
                case KeyCode.PrintScreen: return System.Windows.Input.Key.Print;
                case KeyCode.ScrollLock: return System.Windows.Input.Key.Scroll;
                case KeyCode.PauseBreak: return System.Windows.Input.Key.Pause;
                case KeyCode.NumLock: return System.Windows.Input.Key.NumLock;
                case KeyCode.CapsLock: return System.Windows.Input.Key.Capital;
                // KeyCode.Unknown and any other unlisted code land here, and GetState treats
                // Key.None as Up.
                default: return System.Windows.Input.Key.None;
            }
        }

        /// <summary>
        /// Only records key codes into the sets and raises no events; it runs for both preview
        /// key-down and preview key-up.
        /// </summary>
        private void HandleKeyEvent(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // WPF reports Key.System when a key is processed as a system key, for example together
            // with Alt, and puts the actual key in SystemKey. Reading SystemKey then keeps Alt+F
            // from being recorded as Unknown.
            var key = ConvertWindowsToIxbera(e.Key != System.Windows.Input.Key.System ? e.Key : e.SystemKey);

            if (e.KeyStates.HasFlag(System.Windows.Input.KeyStates.Down))
            {
                // Key-down events, including WPF's repeats while a key stays down, carry the Down
                // flag. A key already in HeldKeys is skipped, so repeats do not raise KeyPressed
                // again. The same skip applies when a key is released and pressed again before the
                // next tick, because it stays in HeldKeys until that tick ends.
                if (!HeldKeys.Contains(key))
                {
                    PressedKeys.Add(key);
                    HeldKeys.Add(key);
                }
            }
            else
            {
                // A key-up is recorded even when no press was seen. KeyReleased can therefore fire
                // for a key that never raised KeyPressed, such as one already down before the
                // adapter subscribed.
                ReleasedKeys.Add(key);
            }
        }

        /// <summary>
        /// The base constructor has already set and null-checked Window and Clock, which
        /// SubscribeEvents uses. Subscribing comes last because the key handler and Update read the
        /// sets as soon as events arrive.
        /// </summary>
        public KeyboardAdapter(Window window, ICoroutineClock clock)
            : base(window, clock)
        {
            PressedKeys = new HashSet<KeyCode>();
            HeldKeys = new HashSet<KeyCode>();
            ReleasedKeys = new HashSet<KeyCode>();

            _KeyPressed = null;
            _KeyHeld = null;
            _KeyReleased = null;

            SubscribeEvents();
        }
    }
}
