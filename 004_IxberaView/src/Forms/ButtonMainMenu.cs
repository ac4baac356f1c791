/*
 * A ButtonBase variant whose look comes entirely from the default style registered for this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonMainMenu : ButtonBase
    {
        static ButtonMainMenu() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonMainMenu), new FrameworkPropertyMetadata(typeof(ButtonMainMenu)));
    }

}
