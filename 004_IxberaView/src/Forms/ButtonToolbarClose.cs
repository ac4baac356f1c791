/*
 * A ButtonBase variant whose look comes entirely from the default style registered for this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonToolbarClose : ButtonBase
    {
        static ButtonToolbarClose() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToolbarClose), new FrameworkPropertyMetadata(typeof(ButtonToolbarClose)));
    }
}
