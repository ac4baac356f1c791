/*
 * Code-behind that only loads the feeding zones menu markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuDesignFeedingZones : UserControl
    {
        public MenuDesignFeedingZones ()
        {
            this.InitializeComponent ();
        }
    }
}
