using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Elements
{
    /// <summary>
    /// Horizontal line between the content and the buttons of a dialog; its look comes from the
    /// default style keyed to this type.
    /// </summary>
    public class DividerHorizontal : Control
    {
        static DividerHorizontal() => DefaultStyleKeyProperty.OverrideMetadata(typeof(DividerHorizontal), new FrameworkPropertyMetadata(typeof(DividerHorizontal)));
    }
}
