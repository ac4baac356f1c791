/*
 * Code-behind that only loads the computation menu markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuAnalysisComputation : UserControl
    {
        public MenuAnalysisComputation ()
        {
            this.InitializeComponent ();
        }
    }
}
