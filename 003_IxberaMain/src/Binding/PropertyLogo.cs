/*
 * A property holding a two-dimensional texture, adding nothing to its base.
 */
using System.Drawing.Imaging;

using Ixbera.Base.Binding;

using Ixbera.Main.Data;

namespace Ixbera.Main.Binding
{
	public sealed class PropertyLogo : Property<ITexture2d>
	{
	}
}
