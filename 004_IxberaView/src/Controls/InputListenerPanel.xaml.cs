using System.Windows.Controls;

namespace Ixbera.View.Controls
{
/// <summary>
/// Use this panel to listen key inputs.
/// </summary>
public partial class InputListenerPanel : UserControl
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public InputListenerPanel()
    {
        // Holds no handlers of its own; it only loads the empty XAML layout.
        InitializeComponent();
    }
}

}
