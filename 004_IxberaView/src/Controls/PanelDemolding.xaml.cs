using System.Windows;
using System.Windows.Controls;

using Ixbera.Main;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaktionslogik für PanelDemolding.xaml
	/// </summary>
	public partial class PanelDemolding : UserControl
	{
		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="PanelDemolding"/> class.
		/// </summary>
		public PanelDemolding()
		{
			// Only loads the XAML; all content is bound.
			this.InitializeComponent();
		}


		#endregion
	}
}
