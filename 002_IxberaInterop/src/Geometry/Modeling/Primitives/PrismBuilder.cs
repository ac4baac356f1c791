/*
 * Wraps a native prism builder from Ixbera.Geometry.dll. Construction either instantiates or
 * adopts a native handle, gives its upcast form to PrimitiveBuilder, and binds the Sides, Radius
 * and Height features by name. Sides uses ulong and the other two use double, each read and
 * written through a cast to IProperty<T> on the bound feature.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Modeling;

namespace Ixbera.Interop.Geometry.Modeling.Primitives
{
  public sealed class PrismBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.PrismBuilder
  {
    /// <summary>
    /// P/Invoke entry points are built from TypePrefix, so both share the "PrismBuilder_" symbol
    /// stem.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_PrismBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    /// <summary>
    /// Hides the base member with the handle before upcasting; new PrismBuilder() stores
    /// Instantiate's result here.
    /// </summary>
    public new IntPtr NativeHandle { get; private set; }
    public ulong Sides
    {
      // ulong makes negative side counts impossible at this layer.
      get { return ((IProperty<ulong>)SidesProperty).Value; }
      set { ((IProperty<ulong>)SidesProperty).Value = value; }
    }
    public double Radius
    {
      get { return ((IProperty<double>)RadiusProperty).Value; }
      set { ((IProperty<double>)RadiusProperty).Value = value; }
    }
    public double Height
    {
      get { return ((IProperty<double>)HeightProperty).Value; }
      set { ((IProperty<double>)HeightProperty).Value = value; }
    }

    public IPropertyNatural SidesProperty { get; private set; }
    public IPropertyReal  RadiusProperty { get; private set; }
    public IPropertyReal  HeightProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new PrismBuilder(nativeHandle);
    }
    static PrismBuilder()
    {
      // The static constructor registers Create once, before any instance or static access.
      SharedTypeRegistry.RegisterFactory("PrismBuilder", Create);
    }
    public PrismBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// Feature names below are lookup keys; setters are private, so the bindings are fixed after
    /// this runs.
    /// </summary>
    public PrismBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      SidesProperty = FindFeature<PropertyNatural>("Sides");
      RadiusProperty = FindFeature<PropertyReal>("Radius");
      HeightProperty = FindFeature<PropertyReal>("Height");
    }
  }
}
