using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Data;


namespace Ixbera.View.Controls
{
	/// <summary>
	/// Represents a visual control of an <see cref="OverlayImage"/> object.
	/// </summary>
	public partial class OverlayImageControl : UserControl
	{
		/// <summary>
		/// Shows the texture of the bound image; a null texture shows nothing.
		/// </summary>
		private void UpdateImage()
		{
			this.ImageHost.Source = (this.DataContext as OverlayImage)?.Texture is ITexture2d texture ? ImageHelper.ToBitmap(texture) : null;
		}

		private void HandleTextureChanged(object sender, ValueChangedArgs<ITexture2d> e)
		{
			this.UpdateImage();
		}

		private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is OverlayImage oldModel)
			{
				oldModel.TextureProperty.ValueChanged -= this.HandleTextureChanged;
			}

			if (e.NewValue is OverlayImage newModel)
			{
				newModel.TextureProperty.ValueChanged += this.HandleTextureChanged;
			}

			this.UpdateImage();
		}

		/// <summary>
		/// Mouse events are passed to the backing <see cref="OverlayEntity"/> object, as in
		/// <see cref="OverlayTextControl"/>.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			if (this.DataContext is OverlayEntity model)
			{
				model.OnMouseEnter();
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			if (this.DataContext is OverlayEntity model)
			{
				model.OnMouseLeave();
			}
		}

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			if (this.DataContext is OverlayEntity model)
			{
				model.OnMouseDoubleClick();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OverlayImageControl"/> class.
		/// </summary>
		public OverlayImageControl()
		{
			this.InitializeComponent();
			this.DataContextChanged += this.HandleDataContextChanged;
		}
	}
}
