using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Main;


namespace Ixbera.View.Controls
{
	/// <summary>
	/// Represents a visiual control of an <see cref="OverlayEntity"/> object.
	/// </summary>
	public partial class OverlayTextControl : UserControl
	{


		#region Interaction


		/// <summary>
		/// Reports that the mouse pointer has entered a visual control.
		/// </summary>
		/// <remarks>The event will be passed to the backing <see cref="OverlayEntity"/> object.</remarks>
		/// <param name="e">event parameters</param>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			// The control is only a view; hover state lives in the bound OverlayEntity, and
			// nothing is forwarded when the DataContext is of another type.
			if (this.DataContext is OverlayEntity model)
			{
				model.OnMouseEnter();
			}
		}


		/// <summary>
		/// Reports that the mouse pointer has left a visual control.
		/// </summary>
		/// <remarks>The event will be passed to the backing <see cref="OverlayEntity"/> object.</remarks>
		/// <param name="e">event parameters</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			// Pairs with OnMouseEnter so the entity always sees a matching leave for each enter
			// while bound.
			if (this.DataContext is OverlayEntity model)
			{
				model.OnMouseLeave();
			}
		}


		/// <summary>
		/// Reports that the user pressed twice the left mouse button on a visual control.
		/// </summary>
		/// <remarks>The event will be passed to the backing <see cref="OverlayEntity"/> object.</remarks>
		/// <param name="e">event parameters</param>
		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			// The base handler is not called, so the double-click is raised only on the entity,
			// not as the routed MouseDoubleClick event.
			if (this.DataContext is OverlayEntity model)
			{
				model.OnMouseDoubleClick();
			}
		}


		#endregion


		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="OverlayTextControl"/> class.
		/// </summary>
		public OverlayTextControl()
		{
			this.InitializeComponent();
		}


		#endregion

	}
}
