/*
 * Code-behind that only loads the design basics menu markup.
 */
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    public partial class MenuDesignBasics : UserControl
    {
        public MenuDesignBasics ()
        {
            this.InitializeComponent ();
        }
    }
}
