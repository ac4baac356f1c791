/*
 * Code-behind for a task panel that loads its markup and then subscribes to its own data context
 * changes.
 */
using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Binding;

using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View
{
    public partial class PanelTasks : UserControl
    {
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public PanelTasks()
        {
            InitializeComponent();

            DataContextChanged += HandleDataContextChanged;
        }
    }
}
