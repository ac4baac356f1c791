/*
 * Wraps a native cylinder builder from Ixbera.Geometry.dll as a PrimitiveBuilder. A handle comes
 * from Instantiate or from the caller; the base receives Upcast of it, and the constructor binds
 * Radius, Height, Angle, Closed and Inverted by name. The numeric properties cast their feature to
 * IProperty<T> on each access, and the two flags go through the feature's Boolean member, so all
 * state stays in the feature objects.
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
  public sealed class CylinderBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.CylinderBuilder
  {
    /// <summary>
    /// The DllImport entry points are TypePrefix joined with "Instantiate" or "Upcast", fixed at
    /// compile time.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_CylinderBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    /// <summary>
    /// Shadows the base NativeHandle with the handle as given, before Upcast; code using the base
    /// type sees the base member instead.
    /// </summary>
    public new IntPtr NativeHandle { get; private set; }
    public double Radius
    {
      // Radius is a scalar here, bound as PropertyReal, unlike the cone's Real2 radius.
      get { return ((IProperty<double>)RadiusProperty).Value; }
      set { ((IProperty<double>)RadiusProperty).Value = value; }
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
      // Reads Boolean directly, with no generic cast, because the feature is typed
      // IPropertyLogical.
      get { return ClosedProperty.Boolean; }
      set { ClosedProperty.Boolean = value; }
    }
    public bool Inverted
    {
      get { return InvertedProperty.Boolean; }
      set { InvertedProperty.Boolean = value; }
    }

    public IPropertyReal  RadiusProperty { get; private set; }
    public IPropertyReal  HeightProperty { get; private set; }
    public IPropertyReal2 AngleProperty { get; private set; }
    public IPropertyLogical ClosedProperty { get; private set; }
    public IPropertyLogical InvertedProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new CylinderBuilder(nativeHandle);
    }
    static CylinderBuilder()
    {
      // Registration happens inside the static constructor, so it occurs once and only after the
      // type is first touched.
      SharedTypeRegistry.RegisterFactory("CylinderBuilder", Create);
    }
    public CylinderBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// Body runs after the base has received the upcast handle; each FindFeature string is a lookup
    /// key, and private setters keep these bindings fixed after construction.
    /// </summary>
    public CylinderBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      RadiusProperty = FindFeature<PropertyReal>("Radius");
      HeightProperty = FindFeature<PropertyReal>("Height");
      AngleProperty = FindFeature<PropertyReal2>("Angle");
      ClosedProperty = FindFeature<PropertyLogical>("Closed");
      InvertedProperty = FindFeature<PropertyLogical>("Inverted");
    }
  }
}
