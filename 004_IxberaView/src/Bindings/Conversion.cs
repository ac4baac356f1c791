/*
 * Extension methods that convert between the base Color and WPF's Color by copying the R, G, B and
 * A channels directly. ToMediaBrush builds a new SolidColorBrush on every call.
 */
using System.Windows.Media;

using Ixbera.Base;

using Color = Ixbera.Base.Color;

namespace Ixbera.View.Bindings
{

	public static class Conversion
	{
		public static Color ToBaseColor(this System.Windows.Media.Color value)
		{
			return new Color(value.R, value.G, value.B, value.A);
		}

		public static System.Windows.Media.Color ToMediaColor(this Color value)
		{
			return new System.Windows.Media.Color()
			{
				R = value.R,
				G = value.G,
				B = value.B,
				A = value.A,
			};
		}

		public static Brush ToMediaBrush(this Color value)
		{
			return new SolidColorBrush(value.ToMediaColor());
		}
	}

}
