using System.Windows.Controls;

namespace Ixbera.View.Pages {

	/// <summary>
	/// Interaction logic for StartPage.xaml
	/// </summary>
	public partial class StartPage : UserControl {

		/// <summary>
		/// Builds the page; the XAML supplies PageGrid and an empty MenuGrid.
		/// </summary>
		public StartPage() {

			InitializeComponent();
		}
	}
}
