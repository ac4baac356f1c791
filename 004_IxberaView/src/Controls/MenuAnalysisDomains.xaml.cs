/*
 * Code-behind that only loads the domains menu markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuAnalysisDomains : UserControl
    {
        public MenuAnalysisDomains ()
        {
            this.InitializeComponent ();
        }
    }
}
