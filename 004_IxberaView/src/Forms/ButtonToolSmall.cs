/*
 * A ButtonBase variant that exists only to pick up its own default style by type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonToolSmall : ButtonBase
    {
        static ButtonToolSmall() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToolSmall), new FrameworkPropertyMetadata(typeof(ButtonToolSmall)));
    }
}
