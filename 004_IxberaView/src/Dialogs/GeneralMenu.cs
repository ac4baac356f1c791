/*
 * A side dialog that differs from SideDialog only in its default style key, so a theme style keyed
 * on GeneralMenu applies.
 */
using System.Windows;

namespace Ixbera.View.Dialogs
{
    public class GeneralMenu : SideDialog
    {
        static GeneralMenu( )
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( GeneralMenu ), new FrameworkPropertyMetadata( typeof( GeneralMenu ) ) );
        }

        public GeneralMenu( )
        {
        }
    }
}
