/*
 * Shows a keyboard key as a glyph control placed in the KeyGlyph content host, built from the
 * Hotkey held in DataContext. CreateGlyph maps each supported KeyCode to a new instance of its
 * glyph class and returns null for Unknown and for every code not listed. CreateContent runs once
 * from OnInitialized and again on each DataContext change. It binds each new glyph's Tint to this
 * control's Foreground, so the glyph follows the control's text colour. When DataContext is not a
 * Hotkey, the existing content is kept.
 */
using System.Windows;
using System.Windows.Controls;
using Ixbera.Base.Input;
using Ixbera.View.Abstractions;
using Ixbera.View.Glyphs;

namespace Ixbera.View.Controls
{
    public partial class ViewboxHotkey
    {
        /// <summary>
        /// A new glyph is built on every call, so two controls never share one element. A WPF
        /// element can have only one logical parent.
        /// </summary>
        private static GlyphHotkey CreateGlyph(KeyCode key)
        {
            switch (key)
            {
                // Unknown is listed explicitly but gives the same null as the default branch,
                // which leaves the host empty.
                case KeyCode.Unknown:
                    return null;

                // These are the main-row digit keys. The numpad digits further down have their own
                // glyph classes and do not reuse these.
                case KeyCode.D0:
                    return new KeyD0();
                case KeyCode.D1:
                    return new KeyD1();
                case KeyCode.D2:
                    return new KeyD2();
                case KeyCode.D3:
                    return new KeyD3();
                case KeyCode.D4:
                    return new KeyD4();
                case KeyCode.D5:
                    return new KeyD5();
                case KeyCode.D6:
                    return new KeyD6();
                case KeyCode.D7:
                    return new KeyD7();
                case KeyCode.D8:
                    return new KeyD8();
                case KeyCode.D9:
                    return new KeyD9();
                // Each letter maps one to one onto the glyph class of the same letter.
                case KeyCode.A:
                    return new KeyA();
                case KeyCode.B:
                    return new KeyB();
                case KeyCode.C:
                    return new KeyC();
                case KeyCode.D:
                    return new KeyD();
                case KeyCode.E:
                    return new KeyE();
                case KeyCode.F:
                    return new KeyF();
                case KeyCode.G:
                    return new KeyG();
                case KeyCode.H:
                    return new KeyH();
                case KeyCode.I:
                    return new KeyI();
                case KeyCode.J:
                    return new KeyJ();
                case KeyCode.K:
                    return new KeyK();
                case KeyCode.L:
                    return new KeyL();
                case KeyCode.M:
                    return new KeyM();
                case KeyCode.N:
                    return new KeyN();
                case KeyCode.O:
                    return new KeyO();
                case KeyCode.P:
                    return new KeyP();
                case KeyCode.Q:
                    return new KeyQ();
                case KeyCode.R:
                    return new KeyR();
                case KeyCode.S:
                    return new KeyS();
                case KeyCode.T:
                    return new KeyT();
                case KeyCode.U:
                    return new KeyU();
                case KeyCode.V:
                    return new KeyV();
                case KeyCode.W:
                    return new KeyW();
                case KeyCode.X:
                    return new KeyX();
                case KeyCode.Y:
                    return new KeyY();
                case KeyCode.Z:
                    return new KeyZ();
                case KeyCode.Numpad0:
                    return new KeyNumpad0();
                case KeyCode.Numpad1:
                    return new KeyNumpad1();
                case KeyCode.Numpad2:
                    return new KeyNumpad2();
                case KeyCode.Numpad3:
                    return new KeyNumpad3();
                case KeyCode.Numpad4:
                    return new KeyNumpad4();
                case KeyCode.Numpad5:
                    return new KeyNumpad5();
                case KeyCode.Numpad6:
                    return new KeyNumpad6();
                case KeyCode.Numpad7:
                    return new KeyNumpad7();
                case KeyCode.Numpad8:
                    return new KeyNumpad8();
                case KeyCode.Numpad9:
                    return new KeyNumpad9();
                // The numpad operators map to glyph classes named without the Numpad prefix. No
                // other key codes in this switch use those classes.
                case KeyCode.NumpadMultiply:
                    return new KeyMultiply();
                case KeyCode.NumpadAdd:
                    return new KeyAdd();
                case KeyCode.NumpadSubtract:
                    return new KeySubtract();
                case KeyCode.NumpadDivide:
                    return new KeyDivide();
                // Only F1 to F12 are listed. Any other function-key code reaches default and shows
                // nothing.
                case KeyCode.F1:
                    return new KeyF1();
                case KeyCode.F2:
                    return new KeyF2();
                case KeyCode.F3:
                    return new KeyF3();
                case KeyCode.F4:
                    return new KeyF4();
                case KeyCode.F5:
                    return new KeyF5();
                case KeyCode.F6:
                    return new KeyF6();
                case KeyCode.F7:
                    return new KeyF7();
                case KeyCode.F8:
                    return new KeyF8();
                case KeyCode.F9:
                    return new KeyF9();
                case KeyCode.F10:
                    return new KeyF10();
                case KeyCode.F11:
                    return new KeyF11();
                case KeyCode.F12:
                    return new KeyF12();
                case KeyCode.Backspace:
                    return new KeyBackspace();
                case KeyCode.Tab:
                    return new KeyTab();
                // Glyph class names do not always match KeyCode names: Return uses KeyEnter, the
                // arrows use KeyArrow classes, PrintScreen uses KeyPrint and Capital uses
                // KeyCapsLock.
                case KeyCode.Return:
                    return new KeyEnter();
                case KeyCode.Escape:
                    return new KeyEscape();
                case KeyCode.Space:
                    return new KeySpace();
                case KeyCode.PageUp:
                    return new KeyPageUp();
                case KeyCode.PageDown:
                    return new KeyPageDown();
                case KeyCode.End:
                    return new KeyEnd();
                case KeyCode.Home:
                    return new KeyHome();
                case KeyCode.Insert:
                    return new KeyInsert();
                case KeyCode.Delete:
                    return new KeyDelete();
                case KeyCode.Left:
                    return new KeyArrowLeft();
                case KeyCode.Up:
                    return new KeyArrowUp();
                case KeyCode.Right:
                    return new KeyArrowRight();
                case KeyCode.Down:
                    return new KeyArrowDown();
                case KeyCode.PrintScreen:
                    return new KeyPrint();
                case KeyCode.Pause:
                    return new KeyPause();
                case KeyCode.Capital:
                    return new KeyCapsLock();
                case KeyCode.Numlock:
                    return new KeyNumLock();
                case KeyCode.ScrollLock:
                    return new KeyScrollLock();

                // Any KeyCode not listed above returns null instead of throwing, so the host is
                // cleared rather than showing a wrong glyph.
                default:
                    return null;
            }
        }

        /// <summary>
        /// This method is static and takes the control as a parameter. It does nothing when
        /// DataContext is not a Hotkey, so the previous glyph remains.
        /// </summary>
        private static void CreateContent(ViewboxHotkey viewbox)
        {
            if (viewbox.DataContext is Hotkey hotkey)
            {
                var glyph = CreateGlyph(hotkey.Key);

                // A null glyph skips the binding and margin but is still assigned below, which
                // clears any earlier glyph.
                if (glyph != null)
                {
                    // The binding source is the control itself, not its DataContext, so Tint
                    // tracks this control's effective Foreground, including a value inherited from
                    // a parent.
                    var binding = new System.Windows.Data.Binding
                    {
                        Path = new PropertyPath(Control.ForegroundProperty),
                        Source = viewbox
                    };

                    glyph.SetBinding(GlyphHotkey.TintProperty, binding);

                    // Adds a fixed spacing of 2 units on the left and right and 6 units on the top
                    // and bottom around the glyph inside the host.
                    glyph.Margin = new Thickness(2, 6, 2, 6);
                }

                // The host's content is replaced on each call, so the previous glyph is dropped.
                viewbox.KeyGlyph.Content = glyph;
            }
        }



        /// <summary>
        /// When initialization completes, KeyGlyph exists. A DataContext already present then is
        /// rendered here, because the constructor attaches the DataContextChanged handler only
        /// after InitializeComponent.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            CreateContent(this);
        }

        /// <summary>
        /// The glyph is rebuilt for every DataContext change, even to another Hotkey with the same
        /// key, creating a new instance each time.
        /// </summary>
        private void HandleDataContextChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            CreateContent(this);
        }



        public ViewboxHotkey()
        {
            InitializeComponent();
            // Because the handler is attached after InitializeComponent, DataContext set during
            // XAML loading reaches CreateContent only through OnInitialized.
            DataContextChanged += HandleDataContextChanged;
        }
    }
}
