/*
 * A templated control that shows the Hover, Base and Push visual states only while its DataContext
 * is an IEntity. It opens the application's entity dialog for that entity when a left press that
 * began on the control is released over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Base.Binding;
using Ixbera.Main;

namespace Ixbera.View.Forms
{
    public class ButtonEntityInspector : Control
    {
        /// <summary>
        /// Set on a left press while an entity is bound, so a release counts as a click only if the
        /// press started on this control.
        /// </summary>
        bool Clicking { get; set; }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (DataContext is IEntity)
                VisualStateManager.GoToState(this, "Hover", true);
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (DataContext is IEntity)
                VisualStateManager.GoToState(this, "Base", true);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (DataContext is IEntity)
            {
                Clicking = true;
                VisualStateManager.GoToState(this, "Push", true);
            }
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (DataContext is IEntity entity)
            {
                if(IsMouseOver && Clicking)
                {
                    Clicking = false;

                    VisualStateManager.GoToState(this, "Hover", true);

                    Ixbera.Main.Application.Instance.UserInterface.ShowEntityDialog(entity);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Base", true);
                }
            }
            // Reset on every release, even when the DataContext is not an IEntity, so a later
            // release never reuses an old press.
            Clicking = false;
        }

        static ButtonEntityInspector() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonEntityInspector), new FrameworkPropertyMetadata(typeof(ButtonEntityInspector)));
    }
}
