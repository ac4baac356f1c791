/*
 * Shows the most recent keyboard key, mouse button or wheel turn as a caption that stays for
 * Duration seconds and then fades out. The three input handlers write Text and reset Cooldown. A
 * coroutine on the supplied clock, started and stopped through EnabledProperty, counts Cooldown
 * down each frame, derives Opacity from the time left, and clears Text when it runs out. Width,
 * Height and Margin are adjustable clamped settings with defaults, and nothing in this class reads
 * them.
 */
namespace Ixbera.Main.Binding
{
    using System;
    using System.Collections;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Input;
    using Ixbera.Base.Math;
    using Ixbera.Base.Text;
    using Ixbera.Main.Input;
    
    public class InputListener : PresentableEntity
    {
        public bool Enabled
        {
        	get
        	{
        		return EnabledProperty.Boolean;
        	}
        	set
        	{
        		EnabledProperty.Boolean = value;
        	}
        }
        
        public string Text
        {
            get
            {
                return TextProperty.Value;
            }
            set
            {
                TextProperty.Value = value;
            }
        }
        
        public double Opacity
        {
            get
            {
                return OpacityProperty.Value;
            }
            set
            {
                OpacityProperty.Value = value;
            }
        }
        
        public double Duration
        {
            get
            {
                return DurationProperty.Value;
            }
            set
            {
                DurationProperty.Value = value;
            }
        }
        
        public double Width
        {
            get
            {
                return WidthProperty.Value;
            }
            set
            {
                WidthProperty.Value = value;
            }
        }
        
        public double Height
        {
            get
            {
                return HeightProperty.Value;
            }
            set
            {
                HeightProperty.Value = value;
            }
        }
        
        public double Margin
        {
            get
            {
                return MarginProperty.Value;
            }
            set
            {
                MarginProperty.Value = value;
            }
        }
        
        public IPropertyLogical EnabledProperty
        {
        	get;
        }
        
        public IPropertyEnumeration PositionProperty
        {
        	get;
        }
        
        private IKeyboardAdapter Keyboard
        {
            get;
        }
        
        private IMouseAdapter Mouse
        {
            get;
        }
        
        private ICoroutineClock Clock
        {
            get;
        }
        
        private ITask UpdateTask
        {
            get;
            set;
        }
        
        /// <summary>
        /// This is the time the current caption has left. The input handlers write it, and
        /// UpdateCoroutine reduces and reads it, so a new input during a fade restarts the
        /// countdown.
        /// </summary>
        private TimeSpan Cooldown
        {
            get;
            set;
        }

        public IPropertyString TextProperty
        {
        	get;
        }
        
        public IPropertyReal OpacityProperty
        {
        	get;
        }
        
        public IPropertyReal DurationProperty
        {
        	get;
        }
        
        public IPropertyReal WidthProperty
        {
        	get;
        }
        
        public IPropertyReal HeightProperty
        {
        	get;
        }
        
        public IPropertyReal MarginProperty
        {
        	get;
        }
        
        public InputListener(IKeyboardAdapter keyboard, IMouseAdapter mouse, ICoroutineClock clock) : base(UniqueId.CreateFromPRNG())
        {
            this.Keyboard = keyboard ?? throw new ArgumentNullException(nameof(keyboard));
            this.Mouse = mouse ?? throw new ArgumentNullException(nameof(mouse));
            this.Clock = clock ?? throw new ArgumentNullException(nameof(clock));
            this.Cooldown = TimeSpan.Zero;
            PropertyLogical pln;
            AddFeature(pln = new PropertyLogical() { Caption = Format.Caption(nameof(Enabled)), Boolean = false });
            EnabledProperty = pln;
            PropertyString text;
            AddFeature(text = new PropertyString() { Caption = Format.Caption(nameof(Text)), Value = string.Empty, Editable = false, Visible = false });
            TextProperty = text;
            PropertyReal opacity;
            // Opacity is clamped to 0..1, which caps the fade's values above 1 and below 0.
            AddFeature(opacity = new PropertyReal() { Caption = Format.Caption(nameof(Opacity)), Coercion = (x) => Function.Clamp(x, 0.0, 1.0), Value = 0.0d, Editable = false, Visible = false });
            OpacityProperty = opacity;
            // Duration stays within 2 to 10 seconds, moves in half-second steps and defaults to 4;
            // with the lower bound of 2, each caption starts at full opacity.
            AddFeature(opacity = new PropertyReal() { Caption = Format.Caption(nameof(Duration)), Coercion = (x) => Function.Clamp(x, 2.00d, 10.0d), Precision = 1, Value = 4.0d, Decrement = (x) => x - 0.5d, Increment = (x) => x + 0.5d });
            DurationProperty = opacity;
            // Width runs from 320 to 960 with default 480, Height from 32 to 96 with default 48,
            // and Margin from 0 to 400 with default 160; all move in steps of 4 and show no
            // decimals.
            AddFeature(opacity = new PropertyReal() { Caption = Format.Caption(nameof(Width)), Coercion = (x) => Function.Clamp(x, 320.0d, 960.0d), Precision = 0, Value = 480.0d, Decrement = (x) => x - 4.0d, Increment = (x) => x + 4.0d });
            WidthProperty = opacity;
            AddFeature(opacity = new PropertyReal() { Caption = Format.Caption(nameof(Height)), Coercion = (x) => Function.Clamp(x, 32.0d, 96.0d), Precision = 0, Value = 48.0d, Decrement = (x) => x - 4.0d, Increment = (x) => x + 4.0d });
            HeightProperty = opacity;
            AddFeature(opacity = new PropertyReal() { Caption = Format.Caption(nameof(Margin)), Coercion = (x) => Function.Clamp(x, 0.0d, 400.0d), Precision = 0, Value = 160.0d, Decrement = (x) => x - 4.0d, Increment = (x) => x + 4.0d });
            MarginProperty = opacity;
            // Subscribed after all features exist. Enabled starts false, so no coroutine runs
            // until it is first switched on, and the input handlers ignore events until then.
            EnabledProperty.ValueChanged += HandleEnabledChanged;
            Keyboard.KeyPressed += HandleKeyPressed;
            Mouse.ButtonPressed += HandleMouseButtonPressed;
            Mouse.WheelMoved += HandleMouseWheelMoved;
        }
        
        private string GetModifier()
        {
            string result = string.Empty;
            // Modifiers are always listed as Shift, Control, Alt in that order, so holding Control
            // and Alt with a key gives "Control + Alt + " followed by the key's name.
            if (Keyboard.GetState(KeyModifier.Shift) == KeyState.Pressed) result += "Shift + ";
            if (Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed) result += "Control + ";
            if (Keyboard.GetState(KeyModifier.Alt) == KeyState.Pressed) result += "Alt + ";
            return result;
        }
        
        private IEnumerator UpdateCoroutine(ICoroutineExecution execution)
        {
            // Checked once per pass of the outer loop; disabling also cancels the task in
            // HandleEnabledChanged.
            while (Enabled)
            {
                while (Cooldown.Ticks > 0)
                {
                    Cooldown -= execution.DeltaTime;
                    // The caption fades over the last two seconds. With Duration 4, opacity is
                    // clamped to 1 until 2 s remain, is 0.5 at 1 s, and reaches 0 when the
                    // cooldown runs out or goes negative.
                    Opacity = Cooldown.TotalSeconds / 2.0;
                    yield return null;
                }
                // This runs on every idle frame, not just once, for as long as nothing sets a new
                // cooldown.
                Text = string.Empty;
                yield return null;
            }
        }
        
        private void HandleEnabledChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // Any running task is cancelled first, so toggling Enabled never leaves two coroutines
            // changing Text and Opacity.
            if (UpdateTask != null)
            {
                UpdateTask.Cancel();
                UpdateTask = null;
            }
            if (Enabled)
            {
                UpdateTask = new CoroutineTask(UpdateCoroutine, nameof(UpdateCoroutine), Clock);
                UpdateTask.Execute();
            }
        }
        
        private void HandleKeyPressed(object sender, KeyboardEventArgs e)
        {
            if (Enabled)
            {
                // Keys with no code are ignored and leave the current caption as it is.
                if (e.Code != KeyCode.None)
                {
                    Text = GetModifier() + e.Code.ToString();
                    // Every shown input resets the countdown to the full Duration.
                    Cooldown = TimeSpan.FromSeconds(Duration);
                }
            }
        }
        
        private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
            if (Enabled)
            {
                // After any modifiers, the button enum's name is followed by a fixed suffix.
                Text = GetModifier() + e.Button.ToString() + " Mouse Button";
                Cooldown = TimeSpan.FromSeconds(Duration);
            }
        }
        
        private void HandleMouseWheelMoved(object sender, MouseWheelEventArgs e)
        {
            if (Enabled)
            {
                // A zero delta counts as up.
                string text = (e.ScrollDelta >= 0.0) ? "Mouse Wheel Up" : "Mouse Wheel Down";
                Text = GetModifier() + text;
                Cooldown = TimeSpan.FromSeconds(Duration);
            }
        }
    }
}
