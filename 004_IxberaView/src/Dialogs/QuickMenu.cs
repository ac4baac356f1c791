/*
 * A control with no behaviour of its own; its static constructor points it at a theme style keyed
 * on QuickMenu.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Dialogs
{
    public class QuickMenu : Control
    {
        static QuickMenu( )
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( QuickMenu ), new FrameworkPropertyMetadata( typeof( QuickMenu ) ) );
        }
    }
}
