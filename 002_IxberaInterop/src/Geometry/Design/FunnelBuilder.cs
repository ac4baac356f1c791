/*
 * Wraps a native funnel-builder object as a managed PatternBuilder with one profile slot, a
 * gravity direction, a position, fillet values and a shape. The constructor upcasts the handle for
 * the base, keeps the raw one, and caches each named feature. The typed properties then read and
 * write through those cached features, and a static constructor registers a factory by type name.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Design;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Design
{
  public sealed class FunnelBuilder: PatternBuilder, IFunnelBuilder
  {
    //
    // Native
    //
    
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Design_FunnelBuilder_";
    
      [DllImport("Ixbera.Geometry.dll", EntryPoint=TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();
      
      [DllImport("Ixbera.Geometry.dll", EntryPoint=TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }
    
    //
    // SharedObject
    //
    
    public IntPtr NativeHandle {get;}

    /// <summary>
    /// Registered below as the factory, so the registry can wrap an existing native handle without
    /// creating a new native object.
    /// </summary>
    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new FunnelBuilder(nativeHandle);
    }
    
    //
    // PatternBuilder
    //
    
    public IProfileData Profile0
    {
      // Reads back null, not an exception, when the entity is not profile data; assigning a value
      // that is not an IEntity throws at the explicit cast.
      get {return Profile0Property.Value as IProfileData; }
      set {Profile0Property.Value = (IEntity) value; }
    }
    
    public Real3 GravityDirection
    {
      get { return GravityDirectionProperty.Value; }
      set { GravityDirectionProperty.Value = value; }
    }
    
    public Real3 Position
    {
      get { return PositionProperty.Value; }
      set { PositionProperty.Value = value; }
    }
    
    public double FilletIncrement
    {
      get { return FilletIncrementProperty.Value; }
      set { FilletIncrementProperty.Value = value; }
    }
    
    public double SharedRadius
    {
      get { return SharedRadiusProperty.Value; }
      set { SharedRadiusProperty.Value = value; }
    }
    
    public FunnelShape Shape
    {
      // The enum travels as its underlying number in both directions, and an undefined number read
      // back is not rejected.
      get { return (FunnelShape) ShapeProperty.Value; }
      set { ShapeProperty.Value = (UInt64) value; }
    }
    
    public IPropertyEntity Profile0Property {get;}
    public IPropertyReal3 GravityDirectionProperty {get;}
    public IPropertyEnumeration ShapeProperty {get;}
    public IPropertyReal3 PositionProperty {get;}
    public IPropertyReal FilletIncrementProperty {get;}
    public IPropertyReal SharedRadiusProperty {get;}

    //
    // FunnelBuilder
    //
    
    public FunnelBuilder(): this(Ixbera.Interop.Geometry.Design.FunnelBuilder.Native.Instantiate())
    {
    }
  
    /// <summary>
    /// Each feature is found by its string name once, here; the typed properties above use these
    /// cached objects and never look them up again.
    /// </summary>
    public FunnelBuilder(IntPtr nativeHandle): base(Ixbera.Interop.Geometry.Design.FunnelBuilder.Native.Upcast(nativeHandle))
    {
      this.NativeHandle                      = nativeHandle;
      this.Profile0Property                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile0");
      this.GravityDirectionProperty          = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal3>       ("GravityDirection");
      this.PositionProperty                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal3>       ("Position");
      this.FilletIncrementProperty           = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("FilletIncrement");
      this.SharedRadiusProperty              = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("SharedRadius");
      this.ShapeProperty                     = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEnumeration> ("Shape");
   }
    
    /// <summary>
    /// Runs once, before the type's first use, tying the name FunnelBuilder to Create in the
    /// registry.
    /// </summary>
    static FunnelBuilder()
    {
      SharedTypeRegistry.RegisterFactory(nameof(FunnelBuilder), FunnelBuilder.Create);
    }
  }
}
