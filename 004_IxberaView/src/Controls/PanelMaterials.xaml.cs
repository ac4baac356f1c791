using System.Windows;
using System.Windows.Controls;

using Ixbera.Main;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaktionslogik für PanelMaterials.xaml
	/// </summary>
	public partial class PanelMaterials : UserControl
	{

		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="PanelMaterials"/> class.
		/// </summary>
		public PanelMaterials()
		{
			// The outer and inner grids come from the XAML; nothing is set up in code.
			this.InitializeComponent();
		}


		#endregion

	}
}
