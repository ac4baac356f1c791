/*
 * Builds and copies textures through the application's data provider. A colour gradient is laid
 * out row by row, images from embedded resources or files are copied pixel by pixel, and a
 * rectangular region of an existing texture is copied into a new texture.
 */
using System;
using System.Drawing;
using Ixbera.Base;
using Ixbera.Base.Math;
using Color = Ixbera.Base.Color;

namespace Ixbera.Main.Data
{
  public static class TextureHelper
  {
    /// <summary>
    /// Creates a texture where the pixel colors gradiently transition between the specified colors.
    /// </summary>
    /// <param name="colors">The set of colors to create the gradient between.</param>
    /// <param name="subdivision">The amount of subdivisions to add.</param>
    /// <returns>A texture with different colours in each row.</returns>
    public static ITexture2d CreateColorGradient(Color[] colors, ulong subdivision = 0)
    {
      ulong colorCount = (ulong)colors.Length;

      if (colors.Length < 1)
        throw new ArgumentException("Array cannot have length zero.", nameof(colors));

      // Each pair of adjacent colours gets width rows, plus one final row for the last colour, so
      // height equals width * (colorCount - 1) + 1; for three colours with subdivision 2, width is
      // 3 and height is 7.
      ulong width = subdivision + 1;
      ulong height = (subdivision * (colorCount - 1)) + colorCount;

      Natural2 resolution = new Natural2(width, height);

      ITexture2d texture = Application.Instance.DataProvider.CreateTexture2d(resolution, Color.Clear);

      // Evaluate the gradient for all colors except for the last one
      for (ulong i = 0; i < (colorCount - 1); i++)
      {
        for (ulong k = 0; k < width; k++)
        {
          // Block i starts at row i * width, and t = k / width never reaches 1; with width 3 a
          // block's rows mix at 0, 1/3 and 2/3, and the next colour first appears unmixed at the
          // start of the next block.
          ulong y = (i * width) + k;

          double t = k / (double)width;

          Color c = Color.Mix(colors[i], colors[i + 1], t);

          for (ulong x = 0; x < width; x++)
            texture[x, y] = c;
        }
      }

      // The final row takes the last colour unmixed; with a single colour the loop above is
      // skipped and this row is the whole texture.
      for (ulong x = 0; x < width; x++)
        texture[x, height - 1] = colors[colors.Length - 1];

      return texture;
    }

    public static ITexture2d CreateTexture(Natural2 resolution, Color color)
    {
      ITexture2d texture = Application.Instance.DataProvider.CreateTexture2d(resolution, color);

      return texture;
    }

    public static ITexture2d ReadFromResource(string path)
    {
      using (var stream = AssemblyResources.GetFileStream(path))
      {
        var bitmap = new Bitmap(stream);

        var texture = Application.Instance.DataProvider.CreateTexture2d(new Natural2((ulong)bitmap.Width,
                                                                    (ulong)bitmap.Height),
                                                            Color.Clear);

        for (int x = 0; x < bitmap.Width; x++)
        {
          for (int y = 0; y < bitmap.Height; y++)
          {
            System.Drawing.Color color = bitmap.GetPixel(x, y);
            // Only the R, G, B and A components are carried over, and texture coordinates follow
            // the bitmap's own x and y.
            texture[(ulong)x, (ulong)y] = new Color(color.R, color.G, color.B, color.A);
          }
        }

        return texture;
      }
    }

    /// <summary>
    /// Returns null when the file can't be read as an image.
    /// </summary>
    public static ITexture2d ReadFromFile(string filepath)
    {
      Bitmap bitmap;
      try
      {
        // Any exception while loading the image becomes a null result instead of propagating to
        // the caller.
        bitmap = new Bitmap(filepath, false);
      }
      catch (Exception)
      {
        return null;
      }

      using (bitmap)
      {
        Application app = Application.Instance;
        ITexture2d texture = app.DataProvider.CreateTexture2d(new Natural2((ulong)bitmap.Width, (ulong)bitmap.Height),
                                                            Color.Clear);

        for (int x = 0; x < bitmap.Width; x++)
        {
          for (int y = 0; y < bitmap.Height; y++)
          {
            System.Drawing.Color color = bitmap.GetPixel(x, y);

            texture[(ulong)x, (ulong)y] = new Color(color.R, color.G, color.B, color.A);
          }
        }

        return texture;
      }
    }

    public static ITexture2d Copy(ITexture2d source, Natural2 origin, Natural2 size)
    {
      // Copies a region

      Natural2 originalResolution = source.Resolution;

      if ((origin + size) > originalResolution)
        throw new ArgumentOutOfRangeException();

      // Both arrays are indexed as rows of width X laid end to end, so pixel (x, y) sits at y *
      // width + x; copying origin (1,1) and size (2,2) from a 4 x 4 source maps new index 3 to
      // source index 10.
      Color[] originalColors = new Color[originalResolution.X * originalResolution.Y];
      Color[] newColors = new Color[size.X * size.Y];

      source.CopyTo(originalColors);

      for (ulong x = 0; x < size.X; x++)
      {
        for (ulong y = 0; y < size.Y; y++)
          newColors[y * size.X + x] = originalColors[(y + origin.Y) * originalResolution.X + (x + origin.X)];
      }

      ITexture2d copy = Application.Instance.DataProvider.CreateTexture2d(size, Color.Clear);

      copy.CopyFrom(newColors);

      return copy;
    }
  }
}
