using System.Windows.Controls;

namespace Ixbera.View.Pages {

	/// <summary>
	/// Interaction logic for LoginPage.xaml
	/// </summary>
	public partial class LoginPage : UserControl {

		/// <summary>
		/// Builds the page from its XAML; the markup declares no named elements.
		/// </summary>
		public LoginPage() {

			InitializeComponent();
		}
	}
}
