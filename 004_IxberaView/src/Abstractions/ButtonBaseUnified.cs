/*
 * Drives a templated control's visual states from a command bound as its DataContext and runs that
 * command on a left-button click. The constructor hooks DataContextChanged and Loaded. The
 * data-context handler moves the PropertyChanged subscription from the old command to the new one,
 * so each change of the command re-runs UpdateToggleState and the resting state follows it. The
 * mouse overrides choose Hover, Push or Base states, ending in True or False from a toggle's
 * State, while a plain command always uses the False variants. A press sets Clicking, and the
 * release reads it before clearing it.
 */
namespace Ixbera.View.Abstractions {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Ixbera.Base.Binding;

    using ICommand = Ixbera.Base.Binding.ICommand;

    public class ButtonBaseUnified : Control {
        /// <summary>
        /// Set by a left press on a command context and cleared at the end of every left release,
        /// so a toggle runs only when its press began on this control.
        /// </summary>
        private bool Clicking { get; set; }

        /// <summary>
        /// Returns to the resting state, BaseTrue or BaseFalse by the toggle's State, and leaves
        /// the visual state untouched when the context is no command.
        /// </summary>
        private void UpdateToggleState ()
        {
            // ICommandToggle is tested before ICommand, so a toggle context takes the two-state
            // path.
            if (this.DataContext is ICommandToggle toggle) {
                if (toggle.State) {
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                }
                else {
                    VisualStateManager.GoToState(this, "BaseFalse", true);
                }
            }
            else if (this.DataContext is ICommand context) {
                VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        protected override void OnMouseEnter (MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.DataContext is ICommandToggle toggle) {
                if (toggle.State) {
                    VisualStateManager.GoToState(this, "HoverTrue", true);
                }
                else {
                    VisualStateManager.GoToState(this, "HoverFalse", true);
                }
            }
            else if (this.DataContext is ICommand context) {
                VisualStateManager.GoToState(this, "HoverFalse", true);
            }
        }

        protected override void OnMouseLeave (MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.DataContext is ICommandToggle toggle) {
                if (toggle.State) {
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                }
                else {
                    VisualStateManager.GoToState(this, "BaseFalse", true);
                }
            }
            else if (this.DataContext is ICommand context) {
                VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        protected override void OnMouseLeftButtonDown (MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (this.DataContext is ICommandToggle toggle) {
                this.Clicking = true;

                if (toggle.State) {
                    VisualStateManager.GoToState(this, "PushTrue", true);
                }
                else {
                    VisualStateManager.GoToState(this, "PushFalse", true);
                }
            }
            else if (this.DataContext is ICommand context) {
                this.Clicking = true;
                VisualStateManager.GoToState(this, "PushFalse", true);
            }
        }

        protected override void OnMouseLeftButtonUp (MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (this.DataContext is ICommandToggle toggle) {
                // All three checks must hold: the pointer is still over the control, the press
                // started here, and the toggle is enabled. State is read after Execute, so if
                // Execute turns a false State true, the control ends in HoverTrue.
                if (this.IsMouseOver && this.Clicking && toggle.Enabled) {
                    toggle.Execute();

                    if (toggle.State) {
                        VisualStateManager.GoToState(this, "HoverTrue", true);
                    }
                    else {
                        VisualStateManager.GoToState(this, "HoverFalse", true);
                    }
                }
                else {
                    // A release off the control, a press that began elsewhere, or a disabled
                    // toggle skips Execute and drops back to the resting state.
                    if (toggle.State) {
                        VisualStateManager.GoToState(this, "BaseTrue", true);
                    }
                    else {
                        VisualStateManager.GoToState(this, "BaseFalse", true);
                    }
                }
            }
            else if (this.DataContext is ICommand context) {
                // A plain command does not check Clicking, so a release over the control runs it
                // even if the press began elsewhere; a disabled command never runs.
                if (this.IsMouseOver && context.Enabled) {
                    context.Execute();

                    VisualStateManager.GoToState(this, "HoverFalse", true);
                }
                else {
                    VisualStateManager.GoToState(this, "BaseFalse", true);
                }
            }

            // Cleared for every context, including one that is no command, so a later release
            // cannot act on a stale press.
            this.Clicking = false;
        }

        static ButtonBaseUnified ()
        {
            // Lets a style keyed on this type supply the template; GoToState changes nothing when
            // a named state is missing from that template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonBaseUnified), new FrameworkPropertyMetadata(typeof(ButtonBaseUnified)));
        }

        // Life Span

        public ButtonBaseUnified ()
        {
            this.DataContextChanged += this.HandleDataContextChanged;
            // Loaded applies the resting state again once the control is in the tree, since a
            // state requested before its template exists has no effect.
            this.Loaded += this.HandleLoaded;
        }

        // Event Handling

        private void HandleContextPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the command, whatever its name, resets the resting state and
            // replaces a Hover or Push state shown at that moment.
            this.UpdateToggleState();
        }

        private void HandleDataContextChanged (object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing stops a replaced command from driving this control's states.
            if (e.OldValue is ICommand oldContext) {
                oldContext.PropertyChanged -= this.HandleContextPropertyChanged;
            }

            if (e.NewValue is ICommand newContext) {
                newContext.PropertyChanged += this.HandleContextPropertyChanged;
            }

            this.UpdateToggleState();
        }

        private void HandleLoaded (object sender, RoutedEventArgs e)
        {
            this.UpdateToggleState();
        }
    }
}
