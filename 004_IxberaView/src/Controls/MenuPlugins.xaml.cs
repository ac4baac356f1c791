/*
 * Code-behind for a user control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuPlugins : UserControl
    {
        public MenuPlugins ()
        {
            this.InitializeComponent ();
        }
    }
}
