/*
 * Declares a templated control with no members; WPF looks up its default style by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class ViewBoxTimestamp : Control
    {
        static ViewBoxTimestamp()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewBoxTimestamp), new FrameworkPropertyMetadata(typeof(ViewBoxTimestamp)));
        }
    }
}
