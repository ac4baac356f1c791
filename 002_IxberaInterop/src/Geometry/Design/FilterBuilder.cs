/*
 * Wraps a native filter-builder object from Ixbera.Geometry.dll as a managed PatternBuilder. A
 * handle is either created by the native Instantiate export or passed in. It is upcast for the
 * base class and also kept raw in NativeHandle. The constructor then looks up each named feature
 * once and caches it, and every typed property reads and writes through its cached feature, so the
 * values live on those features rather than in fields of this class. A static constructor
 * registers a factory under the type name so the registry can wrap existing handles.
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
  public sealed class FilterBuilder: PatternBuilder, IFilterBuilder
  {
    //
    // Native
    //
    
    private static class Native
    {
      /// <summary>
      /// Joined to each export name at compile time, so Instantiate binds to
      /// Ixbera_Geometry_Design_FilterBuilder_Instantiate; changing this prefix retargets every
      /// import below.
      /// </summary>
      public const string TypePrefix = "Ixbera_Geometry_Design_FilterBuilder_";
    
      [DllImport("Ixbera.Geometry.dll", EntryPoint=TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();
      
      /// <summary>
      /// Returns the handle the base class is built from, while the raw handle passed in is kept
      /// separately in NativeHandle.
      /// </summary>
      [DllImport("Ixbera.Geometry.dll", EntryPoint=TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }
    
    //
    // SharedObject
    //
    
    public IntPtr NativeHandle {get;}

    /// <summary>
    /// Handed to the registry as the factory; it wraps a handle that already exists and never calls
    /// Instantiate.
    /// </summary>
    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new FilterBuilder(nativeHandle);
    }
    
    //
    // PatternBuilder
    //
    
    public IProfileData Profile0
    {
      // The as cast yields null when the stored entity is not profile data, instead of throwing;
      // the setter's explicit cast throws InvalidCastException for a value that is not an IEntity,
      // while null passes through.
      get {return Profile0Property.Value as IProfileData; }
      set {Profile0Property.Value = (IEntity) value; }
    }
    
    public IProfileData Profile1
    {
      get {return Profile1Property.Value as IProfileData; }
      set {Profile1Property.Value = (IEntity) value; }
    }
    
    public double Width
    {
      get { return WidthProperty.Value; }
      set { WidthProperty.Value = value; }
    }
    
    public double Height
    {
      get { return HeightProperty.Value; }
      set { HeightProperty.Value = value; }
    }
    
    public double Depth
    {
      get { return DepthProperty.Value; }
      set { DepthProperty.Value = value; }
    }
    
    public double SealingEdge
    {
      get { return SealingEdgeProperty.Value; }
      set { SealingEdgeProperty.Value = value; }
    }
    
    public Real3 Position
    {
      get { return PositionProperty.Value; }
      set { PositionProperty.Value = value; }
    }
    
    public FilterShape Shape
    {
      // Casting the stored number to the enum does not check that it names a defined FilterShape,
      // so an unexpected value comes back as an unnamed enum value.
      get { return (FilterShape) ShapeProperty.Value; }
      set { ShapeProperty.Value = (UInt64) value; }
    }
    
    public double FilletIncrement
    {
      get { return FilletIncrementProperty.Value; }
      set { FilletIncrementProperty.Value = value; }
    }
    
    public double SharedFilletRadius
    {
      get { return SharedFilletRadiusProperty.Value; }
      set { SharedFilletRadiusProperty.Value = value; }
    }
    
    public double SealingFilletRadius
    {
      get { return SealingFilletRadiusProperty.Value; }
      set { SealingFilletRadiusProperty.Value = value; }
    }
    
    public IPropertyEntity Profile0Property {get;}
    public IPropertyEntity Profile1Property {get;}
    public IPropertyReal WidthProperty {get;}
    public IPropertyReal HeightProperty {get;}
    public IPropertyReal DepthProperty {get;}
    public IPropertyReal SealingEdgeProperty {get;}
    public IPropertyReal3 PositionProperty {get;}
    public IPropertyEnumeration ShapeProperty {get;}
    public IPropertyReal FilletIncrementProperty {get;}
    public IPropertyReal SharedFilletRadiusProperty {get;}
    public IPropertyReal SealingFilletRadiusProperty{get;}

    //
    // FilterBuilder
    //
    
    public FilterBuilder(): this(Ixbera.Interop.Geometry.Design.FilterBuilder.Native.Instantiate())
    {
    }
  
    /// <summary>
    /// The base constructor runs first with the upcast handle, so FindFeature is called only once
    /// the base object exists; each lookup runs once, and every property above depends on its
    /// result.
    /// </summary>
    public FilterBuilder(IntPtr nativeHandle): base(Ixbera.Interop.Geometry.Design.FilterBuilder.Native.Upcast(nativeHandle))
    {
      this.NativeHandle               = nativeHandle;
      this.Profile0Property           = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile0");
      this.Profile1Property           = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile1");
      this.WidthProperty              = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("Width");
      this.HeightProperty             = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("Height");
      this.DepthProperty              = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("Depth");
      this.SealingEdgeProperty        = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("SealingEdge");
      this.PositionProperty           = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal3>       ("Position");
      this.ShapeProperty              = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEnumeration> ("Shape");
      this.FilletIncrementProperty    = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("FilletIncrement");
      this.SharedFilletRadiusProperty = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("SharedFilletRadius");
      this.SealingFilletRadiusProperty= this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("SealingFilletRadius");
    }
    
    /// <summary>
    /// Runs before the first instance is made or a static member is used, so the factory is
    /// registered once and only after this type has been touched.
    /// </summary>
    static FilterBuilder()
    {
      SharedTypeRegistry.RegisterFactory(nameof(FilterBuilder), FilterBuilder.Create);
    }
  }
}
