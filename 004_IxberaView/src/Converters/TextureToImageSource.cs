using System;
using System.Globalization;
using System.Windows.Data;

using Ixbera.Main.Data;

namespace Ixbera.View.Converters
{

	/// <summary>
	/// Shows a texture, such as a project tile's thumbnail, as a WPF bitmap; no texture shows
	/// nothing.
	/// </summary>
	public class TextureToImageSource : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is ITexture2d texture)
			{
				return ImageHelper.ToBitmap(texture);
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The image is only shown; nothing goes back to the texture.
			return System.Windows.Data.Binding.DoNothing;
		}
	}

}
