/*
 * Wraps a native cube builder from Ixbera.Geometry.dll. Construction either instantiates a new
 * native object or adopts a given handle, passes its upcast form to PrimitiveBuilder, and binds
 * the single "Diameter" feature. The Diameter property reads and writes a double through that
 * feature.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Modeling;

namespace Ixbera.Interop.Geometry.Modeling.Primitives
{
  public sealed class CubeBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.CubeBuilder
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_CubeBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public new IntPtr NativeHandle { get; private set; }
    public double Diameter
    {
      // Each get and set casts the bound feature to IProperty<double>; nothing is stored locally.
      get { return ((IProperty<double>)DiameterProperty).Value; }
      set { ((IProperty<double>)DiameterProperty).Value = value; }
    }

    public IPropertyReal DiameterProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new CubeBuilder(nativeHandle);
    }
    static CubeBuilder()
    {
      // Registers Create under "CubeBuilder" once, when the type is first used.
      SharedTypeRegistry.RegisterFactory("CubeBuilder", Create);
    }
    public CubeBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// The handle passed in is the unconverted one; only the base sees Upcast's result, and
    /// NativeHandle keeps the original.
    /// </summary>
    public CubeBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      DiameterProperty = FindFeature<PropertyReal>("Diameter");
    }
  }
}
