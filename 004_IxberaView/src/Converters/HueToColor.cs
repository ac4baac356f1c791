using System;
using System.Globalization;
using System.Windows.Data;

using WpfColor = System.Windows.Media.Color;

using Ixbera.Base;

namespace Ixbera.View.Converters
{

	/// <summary>
	/// Binding converter that maps a hue value to an opaque WPF color, and maps a color back to its
	/// hue.
	/// </summary>
	public class HueToColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == typeof(WpfColor))
			{
				if (value is double v)
				{
					// Saturation 1.0 and lightness 0.5 give the fully vivid color for the hue, and
					// alpha 1.0 makes it opaque.
					var color = Color.FromHSL(v, 1.0, 0.5, 1.0);

					return new WpfColor()
					{
						ScR = (float)color.Rf,
						ScG = (float)color.Gf,
						ScB = (float)color.Bf,
						ScA = (float)color.Af,
					};
				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == typeof(double))
			{
				if (value is WpfColor v)
				{
					var color = new Color(v.ScR, v.ScG, v.ScB, v.ScA);

					// Only the hue comes back, so the color's saturation, lightness and alpha are
					// dropped.
					return color.Hue;
				}
			}

			return null;
		}
	}

}
