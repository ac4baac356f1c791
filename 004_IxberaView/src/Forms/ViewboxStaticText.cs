/*
 * Declares a templated control with no members; its static constructor makes WPF look up the
 * default style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class ViewboxStaticText : Control
    {
        static ViewboxStaticText()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewboxStaticText), new FrameworkPropertyMetadata(typeof(ViewboxStaticText)));
        }
    }
}
