/*
 * A ButtonBase subclass that exists only to pick up its own default style by type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonMenuCommand : ButtonBase
    {
        static ButtonMenuCommand() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonMenuCommand), new FrameworkPropertyMetadata(typeof(ButtonMenuCommand)));
    }
}
