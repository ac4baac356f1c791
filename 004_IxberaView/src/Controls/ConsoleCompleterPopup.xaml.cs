/*
 * A popup whose list box holds completion strings. Changing the selection scrolls that item into
 * view, and SelectedCompletion reads the chosen string back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ixbera.View.Controls
{
    public partial class ConsoleCompleterPopup : Popup
    {
        public string SelectedCompletion
        {
            get
            {
                if ( ListBoxCompletions.SelectedIndex >= 0 && ListBoxCompletions.SelectedIndex < ListBoxCompletions.Items.Count )
                {
                    // Returns null when nothing is selected (index -1) and also when the selected
                    // item is not a string.
                    return ListBoxCompletions.Items[ ListBoxCompletions.SelectedIndex ] as string;
                }
                return null;
            }
        }

        public ConsoleCompleterPopup( )
        {
            InitializeComponent( );
            ListBoxCompletions.SelectionChanged += HandleSelectionChanged;
        }

        private void HandleSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( ListBoxCompletions.SelectedIndex >= 0 && ListBoxCompletions.SelectedIndex < ListBoxCompletions.Items.Count )
            {
                // Keeps the selection visible when it moves outside the rows the list box
                // currently shows.
                ListBoxCompletions.ScrollIntoView( ListBoxCompletions.Items[ ListBoxCompletions.SelectedIndex ] );
            }
        }
    }
}
