/*
 * Adds nothing to ButtonBase beyond a default style looked up by this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonLargeIcon : ButtonBase
    {
        static ButtonLargeIcon() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonLargeIcon), new FrameworkPropertyMetadata(typeof(ButtonLargeIcon)));
    }
}
