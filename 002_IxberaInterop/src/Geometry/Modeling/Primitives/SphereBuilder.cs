/*
 * Wraps a native sphere builder from Ixbera.Geometry.dll. A handle is made by Instantiate or given
 * by the caller, its upcast form goes to PrimitiveBuilder, and the single "Radius" feature is
 * bound. Radius reads and writes a double through that feature on every access.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Modeling;

namespace Ixbera.Interop.Geometry.Modeling.Primitives
{
  public sealed class SphereBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.SphereBuilder
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_SphereBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public new IntPtr NativeHandle { get; private set; }
    public double Radius
    {
      // No local field: the value is read and written through IProperty<double> on the feature
      // each time.
      get { return ((IProperty<double>)RadiusProperty).Value; }
      set { ((IProperty<double>)RadiusProperty).Value = value; }
    }

    public IPropertyReal RadiusProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new SphereBuilder(nativeHandle);
    }
    static SphereBuilder()
    {
      // Registration happens once, in the static constructor, before first use of the type.
      SharedTypeRegistry.RegisterFactory("SphereBuilder", Create);
    }
    public SphereBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// Stores the unconverted handle while the base holds Upcast's result; RadiusProperty is set
    /// only here.
    /// </summary>
    public SphereBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      RadiusProperty = FindFeature<PropertyReal>("Radius");
    }
  }
}
