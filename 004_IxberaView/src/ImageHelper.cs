using System;
using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixbera.View
{
    /// <summary>
    /// Bitmap and rendering helper, converting between textures, bitmaps and controls.
    /// </summary>
	public static partial class ImageHelper
    {
        /// <summary>
        /// Converts a rendered bitmap into a new texture of the same pixel size. The bitmap must be
        /// premultiplied Pbgra32 and at least one pixel in each direction, else an argument
        /// exception is thrown before any texture is created.
        /// </summary>
        public static ITexture2d ToTexture(RenderTargetBitmap source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (source.Format != PixelFormats.Pbgra32) throw new ArgumentException("The provided bitmap uses an unsupported pixel format.", nameof(source));
            if (source.PixelWidth < 1 || source.PixelHeight < 1) throw new ArgumentException("The provided bitmap has invalid size.", nameof(source));
            var resolution = new Natural2((ulong) source.PixelWidth, (ulong) source.PixelHeight);

            var target = Ixbera.Main.Application.Instance.DataProvider.CreateTexture2d(resolution, Ixbera.Base.Color.Clear);

            // The back buffer is only reachable through a writeable copy, so the source is wrapped
            // here and the copy's buffer is handed to the texture.
            var bitmap = new WriteableBitmap(source);
            try
            {
                // Locking keeps the back buffer pointer valid while the texture reads from it; the
                // finally block unlocks even when the copy throws.
                bitmap.Lock();

                // Pixels are passed as Bgra32 although the source is premultiplied Pbgra32, so any
                // alpha premultiplication in the source is carried into the texture unchanged.
                target.CopyFrom(bitmap.BackBuffer, Ixbera.Main.Data.PixelFormat.BGRA32);
            }
            finally
            {
                bitmap.Unlock();
            }

            return target;
        }

        /// <summary>
        /// Converts a given control to a texture, by rendering it on an invisible display surface - in software.
		/// The bitmap size is scaled from the presentation resolution to the primary screen resolution and 
		/// adjusted to the control's DPI.
		/// </summary>
        public static ITexture2d ToTexture(Control control)
        {
            // Scaling needed for backing store calculation

            var machineWidth = SystemParameters.PrimaryScreenWidth;
            var machineHeight = SystemParameters.PrimaryScreenHeight;
            var machineAspect = machineWidth / machineHeight;

            // Fixed presentation size of 1920x1080 that all scaling below is measured against.
            var presentationWidth = 1920.0;
            var presentationHeight = 1080.0;
            var presentationAspect = presentationWidth / presentationHeight;

            // Horizontal factor from presentation to screen width, for example 2560 / 1920 =
            // 1.333.
            var presentationScaling = machineWidth / presentationWidth;

            // Since machineAspect is machineWidth / machineHeight, this reduces to machineWidth /
            // 1920 as well, so both axes get the same factor; on a 1920x1200 screen that is 1200 *
            // 1.6 / (1080 * 1.778) = 1.0.
            var a2Scaling = machineHeight * machineAspect / (presentationHeight * presentationAspect);

            var dpi = VisualTreeHelper.GetDpi(control);

            // Truncating casts may yield zero for a very small or not yet laid out control, which
            // the bitmap overload then rejects as an invalid size.
            var width = (int)(control.ActualWidth * presentationScaling * dpi.DpiScaleX);
            var height = (int)(control.ActualHeight * a2Scaling * dpi.DpiScaleY);

            // At 96 DPI one device pixel equals one layout unit, so the DPI scale is already
            // folded into width and height.
            var source = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // The control is drawn through a visual brush stretched over the full bitmap
                // rectangle, so it is scaled to fill the computed size rather than rendered at its
                // own layout size.
                var brush = new VisualBrush(control);
                context.DrawRectangle(brush, null, new Rect(new Point(0, 0), new Size(width, height)));
            }

            source.Render(visual);
            return ImageHelper.ToTexture(source);
        }
    }
}
