/*
 * Wraps a native torus builder from Ixbera.Geometry.dll as a PrimitiveBuilder. Construction
 * instantiates or adopts a native handle, passes its upcast form to the base, and binds Radius,
 * Thickness, Angle, Closed and Inverted by name. Numeric values pass through IProperty<double> or
 * IProperty<Real2> casts, and the flags use the feature's Boolean member, so every access reaches
 * the bound feature object.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Modeling;

namespace Ixbera.Interop.Geometry.Modeling.Primitives
{
  public sealed class TorusBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.TorusBuilder
  {
    /// <summary>
    /// Both entry points are TypePrefix plus a fixed suffix, so the C# method names do not affect
    /// which symbol is bound.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_TorusBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    /// <summary>
    /// Shadows the base handle: new TorusBuilder() gets h from Instantiate, the base receives
    /// Upcast(h), and h is stored here.
    /// </summary>
    public new IntPtr NativeHandle { get; private set; }
    public double Radius
    {
      get { return ((IProperty<double>)RadiusProperty).Value; }
      set { ((IProperty<double>)RadiusProperty).Value = value; }
    }
    /// <summary>
    /// Thickness and Radius are both scalar PropertyReal features, each cast to
    /// IProperty&lt;double&gt; on access.
    /// </summary>
    public double Thickness
    {
      get { return ((IProperty<double>)ThicknessProperty).Value; }
      set { ((IProperty<double>)ThicknessProperty).Value = value; }
    }
    public Real2 Angle
    {
      get { return ((IProperty<Real2>)AngleProperty).Value; }
      set { ((IProperty<Real2>)AngleProperty).Value = value; }
    }
    public bool Closed
    {
      // Closed and Inverted read Boolean directly, with no generic cast needed.
      get { return ClosedProperty.Boolean; }
      set { ClosedProperty.Boolean = value; }
    }
    public bool Inverted
    {
      get { return InvertedProperty.Boolean; }
      set { InvertedProperty.Boolean = value; }
    }

    public IPropertyReal  RadiusProperty { get; private set; }
    public IPropertyReal  ThicknessProperty { get; private set; }
    public IPropertyReal2 AngleProperty { get; private set; }
    public IPropertyLogical ClosedProperty { get; private set; }
    public IPropertyLogical InvertedProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new TorusBuilder(nativeHandle);
    }
    static TorusBuilder()
    {
      // Runs once, before the first instance or static member use, adding "TorusBuilder" to the
      // registry.
      SharedTypeRegistry.RegisterFactory("TorusBuilder", Create);
    }
    public TorusBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// This body runs after the base has taken the upcast handle; the five strings are the feature
    /// lookup keys, and the private setters keep these bindings fixed.
    /// </summary>
    public TorusBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      RadiusProperty = FindFeature<PropertyReal>("Radius");
      ThicknessProperty = FindFeature<PropertyReal>("Thickness");
      AngleProperty = FindFeature<PropertyReal2>("Angle");
      ClosedProperty = FindFeature<PropertyLogical>("Closed");
      InvertedProperty = FindFeature<PropertyLogical>("Inverted");
    }
  }
}
