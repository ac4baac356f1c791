using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Main;
using Ixbera.Main.Design;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;


namespace Ixbera.View.Controls
{
	/// <summary>
	/// Interaction logic for MenuDesignMessages.xaml
	/// </summary>
	public partial class MenuDesignMessages : UserControl
	{
		

		#region Event handling


		/// <summary>
		/// Is triggered when one of the items in the list is double-clicked.
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void HandleItemClicked(object sender, MouseButtonEventArgs e)
		{
			// Attached per item template in the XAML, so the source is the item's ContentControl.
			if (e.Source is ContentControl item)
			{
				// Message items carry their target in Source; only an IEntity source opens a
				// dialog, and a message without one does nothing.
				if (item.DataContext is MessageListItem messageItem)
				{
					if (messageItem.Source is IEntity entity)
					{
						Main.Application.Instance.UserInterface.ShowEntityDialog(entity);
						return;
					}
				}
				else if (item.DataContext is Entity entity)
				{
					Main.Application.Instance.UserInterface.ShowEntityDialog(entity);
					return;
				}
			}
		}


		#endregion


		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="MenuDesignMessages"/> class.
		/// </summary>
		public MenuDesignMessages()
		{
			this.InitializeComponent();
		}


		#endregion

	}
}
