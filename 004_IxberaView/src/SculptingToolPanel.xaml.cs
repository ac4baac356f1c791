/*
 * Code-behind for a sculpting tool panel that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View
{
    public partial class SculptingToolPanel : UserControl
    {
        public SculptingToolPanel()
        {
            InitializeComponent();
        }
    }
}
