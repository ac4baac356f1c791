/*
 * Loads the design instances menu markup and opens the entity dialog for an instance item that is
 * double-clicked.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Base.Binding;

namespace Ixbera.View.Controls
{
    public partial class MenuDesignInstances : UserControl
    {
        public MenuDesignInstances ()
        {
            this.InitializeComponent ();
        }

        /// <summary>
        /// Acts only when the event source is a ContentControl bound to an Entity, passing that
        /// Entity to the application's user interface.
        /// </summary>
        private void HandleItemDoubleClicked ( object sender, MouseButtonEventArgs e )
        {
            if ( e.Source is ContentControl source && source.DataContext is Entity item )
            {
                Ixbera.Main.Application.Instance.UserInterface.ShowEntityDialog ( item );
            }
        }
    }
}
