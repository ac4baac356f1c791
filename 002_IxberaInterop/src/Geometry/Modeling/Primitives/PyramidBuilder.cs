/*
 * Wraps a native pyramid builder from Ixbera.Geometry.dll as a PrimitiveBuilder. A native object
 * is instantiated or an existing handle adopted, the base receives Upcast of it, and the Width and
 * Height features are bound by name. Width is a Real2 and Height a double, each read and written
 * through its feature object on every access.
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
  public sealed class PyramidBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.PyramidBuilder
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_PyramidBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public new IntPtr NativeHandle { get; private set; }
    /// <summary>
    /// Each access casts WidthProperty to IProperty&lt;Real2&gt;; a feature without that interface
    /// throws InvalidCastException.
    /// </summary>
    public Real2 Width
    {
      get { return ((IProperty<Real2>)WidthProperty).Value; }
      set { ((IProperty<Real2>)WidthProperty).Value = value; }
    }
    public double Height
    {
      get { return ((IProperty<double>)HeightProperty).Value; }
      set { ((IProperty<double>)HeightProperty).Value = value; }
    }

    public IPropertyReal2 WidthProperty { get; private set; }
    public IPropertyReal  HeightProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new PyramidBuilder(nativeHandle);
    }
    static PyramidBuilder()
    {
      // Runs once when the type is first used, so the registry can wrap "PyramidBuilder" handles
      // from then on.
      SharedTypeRegistry.RegisterFactory("PyramidBuilder", Create);
    }
    public PyramidBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// The base is built from Upcast(nativeHandle) before this body stores the raw handle and looks
    /// up both features.
    /// </summary>
    public PyramidBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      WidthProperty = FindFeature<PropertyReal2>("Width");
      HeightProperty = FindFeature<PropertyReal>("Height");
    }
  }
}
