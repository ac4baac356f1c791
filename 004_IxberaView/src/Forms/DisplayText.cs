/*
 * A TextBlock subclass whose only addition is a default style keyed to its own type.
 */
using System.Windows.Controls;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class DisplayText : TextBlock
    {
        public DisplayText() : base() { }
        static DisplayText() => DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayText), new FrameworkPropertyMetadata(typeof(DisplayText)));
    }
}
