/*
 * Makes WPF look up a theme style keyed by LayoutTreeGroupItem for this control's template,
 * instead of Control's style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class LayoutTreeGroupItem : Control
    {
        static LayoutTreeGroupItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutTreeGroupItem), new FrameworkPropertyMetadata(typeof(LayoutTreeGroupItem)));
        }
    }
}
