/*
 * Code-behind for a sculpting panel that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View
{
    public partial class PanelSculpting : UserControl
    {
        public PanelSculpting()
        {
            InitializeComponent();
        }
    }
}
