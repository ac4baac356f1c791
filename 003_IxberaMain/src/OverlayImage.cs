/*
 * Image overlay that adds a texture, width, height and margin to the inherited overlay properties,
 * each registered as a feature with forwarding accessors. The image starts without a texture at 64
 * by 64.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
  /// <summary>
  /// Image overlay.
  /// </summary>
  public class OverlayImage : OverlayEntity
  {
    public ITexture2d Texture
    {
      get => TextureProperty.Value;
      set => TextureProperty.Value = value;
    }

    public double Width
    {
      get => WidthProperty.Value;
      set => WidthProperty.Value = value;
    }

    public double Height
    {
      get => HeightProperty.Value;
      set => HeightProperty.Value = value;
    }

    public double Margin
    {
      get => MarginProperty.Value;
      set => MarginProperty.Value = value;
    }

    public PropertyTexture TextureProperty { get; }

    public PropertyReal WidthProperty { get; }

    public PropertyReal HeightProperty { get; }

    public PropertyReal MarginProperty { get; }

    public OverlayImage()
    {
      var textureProperty =
        new PropertyTexture
        {
          Caption = Format.Caption(nameof(Texture)),
          Value = null
        };
      PropertyTexture texture = textureProperty;
      TextureProperty = textureProperty;
      AddFeature(texture);

      // Width and height clamp negatives to 0 with no upper bound; for example -5 becomes 0.
      var widthProperty =
        new PropertyReal
        {
          Caption = Format.Caption(nameof(Width)),
          Coercion = x => Function.Clamp(x, 0, double.MaxValue),
          Value = 64.0,
        };
      PropertyReal width = widthProperty;
      WidthProperty = widthProperty;
      AddFeature(width);

      var heightProperty =
        new PropertyReal
        {
          Caption = Format.Caption(nameof(Height)),
          Coercion = x => Function.Clamp(x, 0, double.MaxValue),
          Value = 64.0
        };
      width = heightProperty;
      HeightProperty = heightProperty;
      AddFeature(width);

      // Unlike width and height, no coercion is set, so the margin stores any value assigned,
      // negatives included.
      var marginProperty =
        new PropertyReal
        {
          Caption = Format.Caption(nameof(Margin)),
          Value = 0.0
        };
      width = marginProperty;
      MarginProperty = marginProperty;
      AddFeature(width);
    }
  }
}
