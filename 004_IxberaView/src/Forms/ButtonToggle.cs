/*
 * Gives the ButtonBaseUnified behavior its own default style, looked up by this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonToggle : ButtonBaseUnified
    {
        static ButtonToggle() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToggle), new FrameworkPropertyMetadata(typeof(ButtonToggle)));
    }
}
