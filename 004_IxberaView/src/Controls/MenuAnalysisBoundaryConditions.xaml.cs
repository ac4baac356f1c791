/*
 * Code-behind that only loads the boundary conditions menu markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuAnalysisBoundaryConditions : UserControl
    {
        public MenuAnalysisBoundaryConditions ()
        {
            this.InitializeComponent ();
        }
    }
}
