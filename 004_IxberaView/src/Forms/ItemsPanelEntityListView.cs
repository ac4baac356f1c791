/*
 * Makes WPF look up a theme style keyed by ItemsPanelEntityListView for this control's template,
 * instead of Control's style.
 */
using System.Windows;
using System.Windows.Controls;
using Ixbera.Main;

namespace Ixbera.View.Forms
{
    public class ItemsPanelEntityListView : Control
    {
        static ItemsPanelEntityListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemsPanelEntityListView), new FrameworkPropertyMetadata(typeof(ItemsPanelEntityListView)));
        }
    }
}
