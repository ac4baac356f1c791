/*
 * Base class for overlay entities that registers seven properties as features: horizontal and
 * vertical alignment, offset, outline, radius, foreground and background. The typed properties
 * only forward to these property objects, so a value set through either path is the same value.
 * The alignment enums are converted to and from the ulong stored by PropertyEnumeration.
 * Subclasses add their own properties and override the empty mouse callbacks.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
  /// <summary>
  /// Entity that is drawn as an overlay.
  /// </summary>
  public abstract class OverlayEntity : VisualEntity
  {
    public IPropertyEnumeration HorizontalAlignmentProperty { get; }

    public IPropertyEnumeration VerticalAlignmentProperty { get; }

    public IPropertyReal2 OffsetProperty { get; }

    public IPropertyReal OutlineProperty { get; }

    public IPropertyReal RadiusProperty { get; }

    public IPropertyColor ForegroundProperty { get; }

    public IPropertyColor BackgroundProperty { get; }

    /// <summary>
    /// Backed by ulong so values convert directly to and from the ulong stored in
    /// PropertyEnumeration; Left is 0, Center 1, Right 2.
    /// </summary>
    public enum HorizontalAlignmentValue : ulong { Left, Center, Right }

    public enum VerticalAlignmentValue : ulong { Top, Center, Bottom }

    public HorizontalAlignmentValue HorizontalAlignment
    {
      // A stored number outside the enum's members still casts without error and yields an unnamed
      // enum value.
      get => (HorizontalAlignmentValue) HorizontalAlignmentProperty.Value;
      set => HorizontalAlignmentProperty.Value = (ulong) value;
    }

    public VerticalAlignmentValue VerticalAlignment
    {
      get => (VerticalAlignmentValue) VerticalAlignmentProperty.Value;
      set => VerticalAlignmentProperty.Value = (ulong) value;
    }

    public Real2 Offset
    {
      get => OffsetProperty.Value;
      set => OffsetProperty.Value = value;
    }

    public double Outline
    {
      get => OutlineProperty.Value;
      set => OutlineProperty.Value = value;
    }

    public double Radius
    {
      get => RadiusProperty.Value;
      set => RadiusProperty.Value = value;
    }

    public Color Foreground
    {
      get => ForegroundProperty.Value;
      set => ForegroundProperty.Value = value;
    }

    public Color Background
    {
      get => BackgroundProperty.Value;
      set => BackgroundProperty.Value = value;
    }

    /// <summary>
    /// Callback for mouse enter event.
    /// </summary>
    public virtual void OnMouseEnter() { }

    /// <summary>
    /// Callback for mouse leave event.
    /// </summary>
    public virtual void OnMouseLeave() { }

    /// <summary>
    /// Callback for mouse double click event.
    /// </summary>
    public virtual void OnMouseDoubleClick() { }

    /// <summary>
    /// Defaults are left and top alignment, zero offset, outline and radius of 0, black foreground
    /// and a clear background. Each property is stored in its typed property and also passed to
    /// AddFeature.
    /// </summary>
    public OverlayEntity()
    {
      var horizontalAlignmentProperty =
        new PropertyEnumeration
        {
          Caption = Format.Caption(nameof(HorizontalAlignment)),
          Type = typeof(HorizontalAlignmentValue),
          Value = (ulong)HorizontalAlignmentValue.Left
        };
      IPropertyEnumeration horizontalAlignment = horizontalAlignmentProperty;
      HorizontalAlignmentProperty = horizontalAlignmentProperty;
      AddFeature(horizontalAlignment);

      var verticalAlignmentProperty =
        new PropertyEnumeration
        {
          Caption = Format.Caption(nameof(VerticalAlignment)),
          Type = typeof(VerticalAlignmentValue),
          Value = (ulong)VerticalAlignmentValue.Top
        };
      // The interface-typed local is reused here, so this call registers the vertical alignment
      // property, not the horizontal one again.
      horizontalAlignment = verticalAlignmentProperty;
      VerticalAlignmentProperty = verticalAlignmentProperty;
      AddFeature(horizontalAlignment);

      var offsetProperty =
        new PropertyReal2
        {
          Caption = Format.Caption(nameof(Offset)), Value = Real2.Zero
        };
      IPropertyReal2 offset = offsetProperty;
      OffsetProperty = offsetProperty;
      AddFeature(offset);

      // The coercion clamps to 0 through 10, so for example 12 becomes 10 and -1 becomes 0.
      var outlineProperty =
        new PropertyReal
        {
          Caption = Format.Caption(nameof(Outline)),
          Coercion = x => Function.Clamp(x, 0, 10),
          Value = 0.0
        };
      IPropertyReal outline = outlineProperty;
      OutlineProperty = outlineProperty;
      AddFeature(outline);

      // Only a lower bound is set: negative values map to 0, and any non-negative value passes
      // through unchanged.
      var radiusProperty =
        new PropertyReal
        {
          Caption = Format.Caption(nameof(Radius)),
          Coercion = x => Function.Clamp(x, 0, double.MaxValue),
          Value = 0.0
        };
      outline = radiusProperty;
      RadiusProperty = radiusProperty;
      AddFeature(outline);

      var foregroundProperty =
        new PropertyColor
        {
          Caption = Format.Caption(nameof(Foreground)),
          Value = Color.Black
        };
      IPropertyColor color = foregroundProperty;
      ForegroundProperty = foregroundProperty;
      AddFeature(color);

      var backgroundProperty =
        new PropertyColor
        {
          Caption = Format.Caption(nameof(Background)),
          Value = Color.Clear
        };
      color = backgroundProperty;
      BackgroundProperty = backgroundProperty;
      AddFeature(color);
    }
  }
}
