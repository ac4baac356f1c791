using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

using Ixbera.Main;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;


namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaction logic for MenuProjectInfo.xaml
	/// </summary>
	public partial class MenuProjectInfo : UserControl
	{
		#region Initalization

		
		/// <summary>
		/// Initializes a new instance of the <see cref="MenuProjectInfo"/> class.
		/// </summary>
		public MenuProjectInfo()
		{
			// Only loads the XAML; the view gets its data through the inherited DataContext.
			this.InitializeComponent();
		}
		
		
		#endregion

		
	}
}
