using System.Windows;
using System.Windows.Controls;

using Ixbera.Main;
using Ixbera.Base.Binding;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interakionslogik für MenuDesignOverview.xaml
	/// </summary>
	public partial class MenuDesignOverview : UserControl
	{
		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="MenuDesignOverview"/> class.
		/// </summary>
		public MenuDesignOverview()
		{
			// No code-behind logic; the content comes entirely from the XAML and its bindings.
			this.InitializeComponent();
		}


		#endregion

	}
}
