using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Ixbera.Main;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Represents the visual control of a ribbon menu composed of several horizontal and tiled menu bars.
	/// </summary>
	public partial class StackedRibbonBar : UserControl
	{
		/// <summary>
		/// The caption items and current menu bar are declared in the XAML; no state is set in
		/// code.
		/// </summary>
		public StackedRibbonBar()
		{
			this.InitializeComponent();

		}
	}
}
