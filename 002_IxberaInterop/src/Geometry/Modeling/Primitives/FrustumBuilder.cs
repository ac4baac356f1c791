/*
 * Wraps a native frustum builder from Ixbera.Geometry.dll as a PrimitiveBuilder. A handle is
 * created by Instantiate or supplied by the caller; the base takes its upcast form, and the
 * constructor binds Sides, Radius and Height by name. Each property goes to its feature object
 * through a cast to IProperty<T>, so values are read from and written to those objects on every
 * access.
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
  public sealed class FrustumBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.FrustumBuilder
  {
    /// <summary>
    /// Both imports resolve to TypePrefix plus "Instantiate" or "Upcast" in Ixbera.Geometry.dll.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_FrustumBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public new IntPtr NativeHandle { get; private set; }
    /// <summary>
    /// Sides is a ulong read through IProperty&lt;ulong&gt; on an IPropertyNatural feature, so a
    /// negative count cannot be passed in.
    /// </summary>
    public ulong Sides
    {
      get { return ((IProperty<ulong>)SidesProperty).Value; }
      set { ((IProperty<ulong>)SidesProperty).Value = value; }
    }
    public Real2 Radius
    {
      // Radius is Real2 here, not a scalar as in PrismBuilder.
      get { return ((IProperty<Real2>)RadiusProperty).Value; }
      set { ((IProperty<Real2>)RadiusProperty).Value = value; }
    }
    public double Height
    {
      get { return ((IProperty<double>)HeightProperty).Value; }
      set { ((IProperty<double>)HeightProperty).Value = value; }
    }

    public IPropertyNatural SidesProperty { get; private set; }
    public IPropertyReal2  RadiusProperty { get; private set; }
    public IPropertyReal   HeightProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new FrustumBuilder(nativeHandle);
    }
    static FrustumBuilder()
    {
      // Adds "FrustumBuilder" to the registry once, on first use of the type.
      SharedTypeRegistry.RegisterFactory("FrustumBuilder", Create);
    }
    public FrustumBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// The base constructor runs Upcast first; NativeHandle then keeps the original handle, and the
    /// three features are bound by name.
    /// </summary>
    public FrustumBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      SidesProperty = FindFeature<PropertyNatural>("Sides");
      RadiusProperty = FindFeature<PropertyReal2>("Radius");
      HeightProperty = FindFeature<PropertyReal>("Height");
    }
  }
}
