/*
 * A ButtonBaseUnified subclass whose appearance is supplied by the default style for this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonToolText : ButtonBaseUnified
    {
        static ButtonToolText() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToolText), new FrameworkPropertyMetadata(typeof(ButtonToolText)));
    }
}
