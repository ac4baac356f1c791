/*
 * A ButtonBase subclass that differs from its base only by its own default style key.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonDialogHeader : ButtonBase
    {
        static ButtonDialogHeader() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonDialogHeader), new FrameworkPropertyMetadata(typeof(ButtonDialogHeader)));
    }
}
