/*
 * A ButtonBase subclass whose look comes from the default style keyed to this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonText : ButtonBase
    {
        static ButtonText() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonText), new FrameworkPropertyMetadata(typeof(ButtonText)));
    }
}
