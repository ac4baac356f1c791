/*
 * Wraps a native ellipsoid builder from Ixbera.Geometry.dll. A native object is instantiated or
 * adopted, its upcast handle goes to PrimitiveBuilder, and five features are looked up by name:
 * Semidiameter, Cap, Angle, Closed and Inverted. Vector-valued properties pass through
 * IProperty<Real3> or IProperty<Real2> casts, and the flags use the feature's Boolean member, so
 * every read and write reaches the bound feature object.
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
  public sealed class EllipsoidBuilder : PrimitiveBuilder, global::Ixbera.Main.Modeling.Primitives.EllipsoidBuilder
  {
    /// <summary>
    /// Holds the P/Invoke bindings; both entry points share TypePrefix, so every symbol name starts
    /// with it.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Modeling_Primitives_EllipsoidBuilder_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    /// <summary>
    /// Keeps the handle exactly as passed to the constructor; the base was given
    /// Upcast(nativeHandle) instead.
    /// </summary>
    public new IntPtr NativeHandle { get; private set; }
    public Real3 Semidiameter
    {
      // Semidiameter is the only Real3 value here; the cast to IProperty<Real3> happens on each
      // access and throws if the feature does not implement it.
      get { return ((IProperty<Real3>)SemidiameterProperty).Value; }
      set { ((IProperty<Real3>)SemidiameterProperty).Value = value; }
    }
    public Real2 Cap
    {
      // Cap and Angle are both Real2 and bound as PropertyReal2, so they share a cast path.
      get { return ((IProperty<Real2>)CapProperty).Value; }
      set { ((IProperty<Real2>)CapProperty).Value = value; }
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

    public IPropertyReal3  SemidiameterProperty { get; private set; }
    public IPropertyReal2  CapProperty { get; private set; }
    public IPropertyReal2  AngleProperty { get; private set; }
    public IPropertyLogical ClosedProperty { get; private set; }
    public IPropertyLogical InvertedProperty { get; private set; }

    static SharedObject Create(IntPtr nativeHandle)
    {
      return new EllipsoidBuilder(nativeHandle);
    }
    static EllipsoidBuilder()
    {
      // Executed once before first use of the type, letting the registry build EllipsoidBuilder
      // wrappers from handles.
      SharedTypeRegistry.RegisterFactory("EllipsoidBuilder", Create);
    }
    public EllipsoidBuilder()
    : this(Native.Instantiate())
    {
    }
    /// <summary>
    /// The strings passed to FindFeature are the keys; the five properties are assigned only here.
    /// </summary>
    public EllipsoidBuilder(IntPtr nativeHandle)
    : base(Native.Upcast(nativeHandle))
    {
      NativeHandle  = nativeHandle;
      SemidiameterProperty = FindFeature<PropertyReal3>("Semidiameter");
      CapProperty = FindFeature<PropertyReal2>("Cap");
      AngleProperty = FindFeature<PropertyReal2>("Angle");
      ClosedProperty = FindFeature<PropertyLogical>("Closed");
      InvertedProperty = FindFeature<PropertyLogical>("Inverted");
    }
  }
}
