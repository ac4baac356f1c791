using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Main;
using Ixbera.Base.Binding;


namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaktionslogik für MenuDesignLayout.xaml
	/// </summary>
	public partial class MenuDesignLayout : UserControl
	{
		
		#region Eventhandling


		/// <summary>
		/// Is triggered when one of the items in the list is double-clicked.
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void HandleItemDoubleClicked(object sender, MouseButtonEventArgs e)
		{
			// The handler is meant to be attached to each item container, so e.Source is the
			// ContentControl wrapping the item; other sources are ignored.
			if (e.Source is ContentControl item)
			{
				// Only Entity items open a dialog; any other data context is silently skipped.
				if (item.DataContext is Entity drawing)
				{
					Main.Application.Instance.UserInterface.ShowEntityDialog(drawing);
				}
			}
		}


		#endregion


		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="MenuDesignLayout"/> class.
		/// </summary>
		public MenuDesignLayout()
		{
			this.InitializeComponent();
		}


		#endregion


	}
}
