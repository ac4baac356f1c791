/*
 * A templated control that moves between the Base, Hover and Push visual states as the mouse
 * enters, leaves, presses and releases. When the left button is released over it, it opens a color
 * picker dialog for the bound color property.
 */
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixbera.View.Forms
{
    public class ButtonColor : Control
    {
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            VisualStateManager.GoToState(this, "Hover", true);
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            VisualStateManager.GoToState(this, "Base", true);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            VisualStateManager.GoToState(this, "Push", true);
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the release is checked. Letting go while the pointer is still over the control
            // counts as a click, and letting go elsewhere just returns to Base.
            if (IsMouseOver)
            {
                VisualStateManager.GoToState(this, "Hover", true);

                // The dialog opens only when the DataContext implements IPropertyColor, but the
                // state still changes to Hover either way.
                if(DataContext is IPropertyColor propery)
                new DialogColorPicker(propery).Open();
            }
            else
            {
                VisualStateManager.GoToState(this, "Base", true);
            }
        }

        static ButtonColor() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonColor), new FrameworkPropertyMetadata(typeof(ButtonColor)));
    }
}
