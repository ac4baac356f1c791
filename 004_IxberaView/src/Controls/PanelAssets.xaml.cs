using System.Windows;
using System.Windows.Controls;

using Ixbera.Main;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaktionslogik für PanelAssets.xaml
	/// </summary>
	public partial class PanelAssets : UserControl
	{
		
		
		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="PanelAssets"/> class.
		/// </summary>
		public PanelAssets()
		{
			// The outer and inner grids come from the XAML; nothing is set up in code.
			this.InitializeComponent();
		}


		#endregion
	}
}
