/*
 * Makes WPF look up a theme style keyed by ItemsPanelEntityList for this control's template,
 * instead of Control's style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class ItemsPanelEntityList : Control
    {
        static ItemsPanelEntityList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemsPanelEntityList), new FrameworkPropertyMetadata(typeof(ItemsPanelEntityList)));
        }
    }
}
