/*
 * Wraps a native cuboid builder from Ixbera.Geometry.dll. The parameterless constructor calls
 * Instantiate and chains to the handle constructor, which hands the upcast handle to
 * PrimitiveBuilder and binds the "Diameter" feature. Diameter here is a Real3, read and written
 * through that feature on every access.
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
  public sealed class CuboidBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.CuboidBuilder
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_CuboidBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public new IntPtr NativeHandle { get; private set; }
    public Real3 Diameter
    {
      // Passes through IProperty<Real3>, unlike the cube's scalar Diameter; a feature without that
      // interface fails with InvalidCastException.
      get { return ((IProperty<Real3>)DiameterProperty).Value; }
      set { ((IProperty<Real3>)DiameterProperty).Value = value; }
    }

    public IPropertyReal3 DiameterProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new CuboidBuilder(nativeHandle);
    }
    static CuboidBuilder()
    {
      // Runs before the first instance or static access, making "CuboidBuilder" known to the
      // registry.
      SharedTypeRegistry.RegisterFactory("CuboidBuilder", Create);
    }
    public CuboidBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// Stores the raw handle after the base has taken Upcast(nativeHandle), then binds the feature
    /// by its exact name.
    /// </summary>
    public CuboidBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      DiameterProperty = FindFeature<PropertyReal3>("Diameter");
    }
  }
}
