/*
 * Binding converter between the base Color and WPF's Color that uses the float channels. It
 * returns null when the target type or the value type does not match, in either direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using WpfColor = System.Windows.Media.Color;

using Ixbera.Base;

namespace Ixbera.View.Converters
{

	public class BaseColorToWindowsColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == typeof(WpfColor))
			{
				if (value is Color v)
				{
					// Setting the Sc fields makes WPF read the floats as scRGB values and derive
					// its byte channels from them.
					return new WpfColor()
					{
						ScR = (float)v.Rf,
						ScG = (float)v.Gf,
						ScB = (float)v.Bf,
						ScA = (float)v.Af,
					};
				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == typeof(Color))
			{
				if (value is WpfColor v)
				{
					return new Color(v.ScR, v.ScG, v.ScB, v.ScA);
				}
			}

			return null;
		}
	}

}
