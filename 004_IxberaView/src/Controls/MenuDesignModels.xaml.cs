using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Main;
using Ixbera.Base.Binding;


namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaktionslogik für MenuDesignModels.xaml
	/// </summary>
	public partial class MenuDesignModels : UserControl
	{
		
		
		#region Eventhandling


		/// <summary>
		/// Is triggered when one of the items in the list is double-clicked.
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void HandleItemDoubleClicked(object sender, MouseButtonEventArgs e)
		{
			// The source must be the item container; other sources are ignored.
			if (e.Source is ContentControl item)
			{
				// Non-Entity items are skipped without feedback.
				if (item.DataContext is Entity drawing)
				{
					Main.Application.Instance.UserInterface.ShowEntityDialog(drawing);
				}
			}
		}


		#endregion


		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="MenuDesignModels"/> class.
		/// </summary>
		public MenuDesignModels()
		{
			this.InitializeComponent();
		}


		#endregion
	}
}
