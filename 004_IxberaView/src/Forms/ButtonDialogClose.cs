/*
 * A ButtonBase variant whose look comes entirely from the default style keyed to this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonDialogClose : ButtonBase
    {
        static ButtonDialogClose() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonDialogClose), new FrameworkPropertyMetadata(typeof(ButtonDialogClose)));
    }
}
