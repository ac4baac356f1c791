using System.IO;
using Ixbera.Main.Data;
using System.Windows.Media.Imaging;

namespace Ixbera.View
{
	/// <summary>
	/// Input output implementations for image helper.
	/// </summary>
	public static partial class ImageHelper
	{
		/// <summary>
		/// Creates a Bgra32 bitmap sized to the texture resolution and fills it with the texture
		/// pixels. Resolution values are cast to int, so sizes above int range do not fit.
		/// </summary>
		public static BitmapSource ToBitmap(ITexture2d texture)
		{
			var pixelFormat = System.Windows.Media.PixelFormats.Bgra32;

			var width = (int)texture.Resolution.X;
			var height = (int)texture.Resolution.Y;
			var bitmap = new WriteableBitmap(width, height, 96, 96, pixelFormat, palette: null);
			try
			{
				bitmap.Lock();

				// The texture writes straight into the locked back buffer, which must hold width
				// times height four byte pixels.
				texture.CopyTo(bitmap.BackBuffer, PixelFormat.BGRA32);

				// Marking the whole area dirty makes the bitmap publish the new pixels when
				// unlocked; without it the change may not be shown.
				bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
			}
			finally
			{
				bitmap.Unlock();
			}

			return bitmap;
		}

		/// <summary>
		/// Simple utility method to write a given texture into a PNG file, for convenient visualization.
		/// </summary>
		public static void WriteToFile(ITexture2d texture, string filepath)
		{
			var bitmap = ToBitmap(texture);

			// FileMode.Create replaces an existing file at that path.
			using (var stream = new FileStream(filepath, FileMode.Create))
			{
				var encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bitmap));

				encoder.Save(stream);
			}
		}
	}
}
