/*
 * A ButtonBase subclass that differs only by using its own type as the default style key.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonLarge : ButtonBase
    {
        static ButtonLarge() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonLarge), new FrameworkPropertyMetadata(typeof(ButtonLarge)));
    }
}
