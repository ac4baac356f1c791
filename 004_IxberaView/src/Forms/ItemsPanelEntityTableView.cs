/*
 * Makes WPF look up a theme style keyed by ItemsPanelEntityTableView for this control's template,
 * instead of Control's style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class ItemsPanelEntityTableView : Control
    {
        static ItemsPanelEntityTableView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemsPanelEntityTableView), new FrameworkPropertyMetadata(typeof(ItemsPanelEntityTableView)));
        }
    }
}
