/*
 * Puts text or a texture on the system clipboard, offering a texture both as PNG-encoded bytes and
 * as a bitmap image so pasting applications can pick either format.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

using Ixbera.Base;
using Ixbera.Main.Data;

namespace Ixbera.View
{
	/// <summary>
	/// System integration. This covers clipboard access.
	/// </summary>
	public class PlatformService : IPlatformService
	{
		public void CopyToClipboard(string text)
		{
			Clipboard.SetText(text);
		}

		public void CopyToClipboard(ITexture2d image)
		{
			var source = ImageHelper.ToBitmap(image);

			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(source));

			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);

				var content = new DataObject();
				content.SetData("PNG", stream);
				content.SetImage(source);

				// With copy set to true, the data stays on the clipboard after this application
				// exits.
				Clipboard.SetDataObject(content, copy: true);
			}
		}
	}
}
