/*
 * Wraps a native cone builder from Ixbera.Geometry.dll as a managed PrimitiveBuilder. A fresh
 * native object comes from Instantiate, or an existing handle is adopted. Either way, the base
 * receives the upcast handle, NativeHandle keeps the original, and five features are bound once by
 * name. Every typed property reads and writes through its bound feature object, so no value is
 * cached in this class.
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
  public sealed class ConeBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.ConeBuilder
  {
    /// <summary>
    /// Each import binds by its explicit EntryPoint, TypePrefix plus a suffix, so renaming the C#
    /// method does not change the native symbol it calls.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_ConeBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    /// <summary>
    /// Hides the base member: for new ConeBuilder(), Instantiate yields h, the base gets Upcast(h),
    /// and this property stores h itself.
    /// </summary>
    public new IntPtr NativeHandle { get; private set; }
    public Real2 Radius
    {
      // The feature is held as IPropertyReal2 and cast to IProperty<Real2> on every access, so a
      // feature object lacking that interface throws InvalidCastException here rather than when it
      // is bound.
      get { return ((IProperty<Real2>)RadiusProperty).Value; }
      set { ((IProperty<Real2>)RadiusProperty).Value = value; }
    }
    public double Height
    {
      get { return ((IProperty<double>)HeightProperty).Value; }
      set { ((IProperty<double>)HeightProperty).Value = value; }
    }
    public Real2 Angle
    {
      get { return ((IProperty<Real2>)AngleProperty).Value; }
      set { ((IProperty<Real2>)AngleProperty).Value = value; }
    }
    public bool Closed
    {
      get { return ClosedProperty.Boolean; }
      set { ClosedProperty.Boolean = value; }
    }
    public bool Inverted
    {
      get { return InvertedProperty.Boolean; }
      set { InvertedProperty.Boolean = value; }
    }

    public IPropertyReal2  RadiusProperty { get; private set; }
    public IPropertyReal   HeightProperty { get; private set; }
    public IPropertyReal2  AngleProperty { get; private set; }
    public IPropertyLogical ClosedProperty { get; private set; }
    public IPropertyLogical InvertedProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new ConeBuilder(nativeHandle);
    }
    /// <summary>
    /// A static constructor runs once, before the first instance or static member use, so the
    /// registry can only wrap "ConeBuilder" handles after this type has been touched.
    /// </summary>
    static ConeBuilder()
    {
      SharedTypeRegistry.RegisterFactory("ConeBuilder", Create);
    }
    public ConeBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// The base call runs Upcast before this body; the strings below are the lookup keys, and these
    /// properties are assigned only here since their setters are private.
    /// </summary>
    public ConeBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      RadiusProperty = FindFeature<PropertyReal2>("Radius");
      HeightProperty = FindFeature<PropertyReal>("Height");
      AngleProperty = FindFeature<PropertyReal2>("Angle");
      ClosedProperty = FindFeature<PropertyLogical>("Closed");
      InvertedProperty = FindFeature<PropertyLogical>("Inverted");
    }
  }
}
