/*
 * Code-behind that only loads the discretization menu markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuAnalysisDiscretization : UserControl
    {
        public MenuAnalysisDiscretization ()
        {
            this.InitializeComponent ();
        }
    }
}
