using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Ixbera.Main;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Represents a visual control of a reference frame between two points.
	/// </summary>
	/// <remarks>
	/// The visual control is supposed to be placed in a <see cref="RenderCanvas"/>.<br />
	/// This visual control expects the data context to contain an instance of <see cref="Main.ReferenceFrame"/>.
	/// </remarks>
	public partial class ReferenceFrame : UserControl
	{

		#region Fields


		/// <summary>
		/// Holds the frame last assigned through the DataContext, and stays null until a
		/// Main.ReferenceFrame is assigned.
		/// </summary>
		private Ixbera.Main.ReferenceFrame Frame { get; set; }


		#endregion


		#region Rendering


		private void UpdateCanvasSize()
		{
			// Requires Frame to be set; for corners (0,0) and (4,3) the size is (4,3).
			Real2 size = Frame.TopRightCorner - Frame.BottomLeftCorner;
		}


		/// <summary>
		/// Pins each corner marker to its own edge pair, so the markers follow the canvas as it
		/// resizes.
		/// </summary>
		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			Canvas.SetTop(TopLeftCorner, 0);
			Canvas.SetLeft(TopLeftCorner, 0);
			
			Canvas.SetTop(TopRightCorner, 0);
			Canvas.SetRight(TopRightCorner, 0);
			
			Canvas.SetBottom(BottomLeftCorner, 0);
			Canvas.SetLeft(BottomLeftCorner, 0);
			
			Canvas.SetBottom(BottomRightCorner, 0);
			Canvas.SetRight(BottomRightCorner, 0);
		}


		/// <summary>
		/// Unhooks the old frame first so a replaced frame no longer drives updates here.
		/// </summary>
		private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is Main.ReferenceFrame oldFrame)
			{
				oldFrame.TopLeftCornerProperty.ValueChanged -= this.HandleFrameCornerChanged;
			}

			// A non-frame context keeps the previous Frame reference, although its handler is
			// already removed.
			if (e.NewValue is Main.ReferenceFrame newFrame)
			{
				this.Frame = newFrame;
				// Only the top-left corner is observed, so changes to other corners do not trigger
				// a resize.
				this.Frame.TopLeftCornerProperty.ValueChanged += this.HandleFrameCornerChanged;
				this.UpdateCanvasSize();
			}
		}


		private void HandleFrameCornerChanged(object sender, ValueChangedArgs<Real2> e)
		{
			UpdateCanvasSize();
		}


		#endregion


		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceFrame"/> class.
		/// </summary>
		public ReferenceFrame()
		{
			this.InitializeComponent();
			// Subscribed after InitializeComponent so the handler runs only once the named corners
			// exist.
			this.DataContextChanged += HandleDataContextChanged;
		}


		#endregion

	}
}
