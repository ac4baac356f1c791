/*
 * A ButtonBase subclass that differs only by its own default style key.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonToolbar : ButtonBase
    {
        static ButtonToolbar() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToolbar), new FrameworkPropertyMetadata(typeof(ButtonToolbar)));
    }
}
