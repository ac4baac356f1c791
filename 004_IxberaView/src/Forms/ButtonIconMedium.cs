/*
 * A ButtonBase variant whose appearance is supplied by the default style keyed to this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonIconMedium : ButtonBase
    {
        static ButtonIconMedium() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonIconMedium), new FrameworkPropertyMetadata(typeof(ButtonIconMedium)));
    }

}
