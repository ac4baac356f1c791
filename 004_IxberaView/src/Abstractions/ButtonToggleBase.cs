/*
 * Shows Hover, Push and Base visual states for an IPropertyLogical DataContext, ending in True or
 * False from its Boolean, and calls Toggle on a left release over the control. No state is set on
 * load or when Boolean changes elsewhere, so the look catches up only on the next mouse event. A
 * context of any other type leaves every mouse override with no effect beyond the base call.
 */
namespace Ixbera.View.Abstractions {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Ixbera.Base.Binding;

    public class ButtonToggleBase : Control {
        private bool Clicking { get; set; }

        protected override void OnMouseEnter (MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.DataContext is IPropertyLogical context) {
                if (context.Boolean) {
                    System.Windows.VisualStateManager.GoToState(this, "HoverTrue", true);
                }
                else {
                    System.Windows.VisualStateManager.GoToState(this, "HoverFalse", true);
                }
            }
        }

        protected override void OnMouseLeave (MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.DataContext is IPropertyLogical context) {
                if (context.Boolean) {
                    System.Windows.VisualStateManager.GoToState(this, "BaseTrue", true);
                }
                else {
                    System.Windows.VisualStateManager.GoToState(this, "BaseFalse", true);
                }
            }
        }

        protected override void OnMouseLeftButtonDown (MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (this.DataContext is IPropertyLogical context) {
                if (context.Boolean) {
                    System.Windows.VisualStateManager.GoToState(this, "PushTrue", true);
                }
                else {
                    System.Windows.VisualStateManager.GoToState(this, "PushFalse", true);
                }
            }
        }

        protected override void OnMouseLeftButtonUp (MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (this.DataContext is IPropertyLogical context) {
                // The release alone decides, so a release over the control toggles even when the
                // press began elsewhere. Boolean is read after Toggle, so if Toggle flips false to
                // true the control ends in HoverTrue.
                if (this.IsMouseOver) {
                    context.Toggle();

                    if (context.Boolean) {
                        System.Windows.VisualStateManager.GoToState(this, "HoverTrue", true);
                    }
                    else {
                        System.Windows.VisualStateManager.GoToState(this, "HoverFalse", true);
                    }
                }
                else {
                    // A release off the control keeps the value and returns to the resting state.
                    if (context.Boolean) {
                        System.Windows.VisualStateManager.GoToState(this, "BaseTrue", true);
                    }
                    else {
                        System.Windows.VisualStateManager.GoToState(this, "BaseFalse", true);
                    }
                }
            }
        }

        static ButtonToggleBase ()
        {
            // Lets a style keyed on this type supply the template that holds the named states.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToggleBase), new FrameworkPropertyMetadata(typeof(ButtonToggleBase)));
        }
    }
}
