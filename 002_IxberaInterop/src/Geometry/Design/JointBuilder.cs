/*
 * Wraps a native joint-builder object as a managed PatternBuilder with four profile slots plus a
 * profile count, a position, fillet values and a shape. A handle from the native Instantiate
 * export, or one passed in, is upcast for the base and also kept raw. The constructor caches every
 * named feature once, and each typed property reads or writes through its cached feature. A static
 * constructor registers the factory by type name.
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
  public sealed class JointBuilder: PatternBuilder, IJointBuilder
  {
    //
    // Native
    //
    
    private static class Native
    {
      /// <summary>
      /// Forms the export names, for example Ixbera_Geometry_Design_JointBuilder_Upcast for the
      /// Upcast import.
      /// </summary>
      public const string TypePrefix = "Ixbera_Geometry_Design_JointBuilder_";
    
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
    /// Factory given to the registry; it wraps an existing handle and never calls Instantiate.
    /// </summary>
    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new JointBuilder(nativeHandle);
    }
    
    //
    // PatternBuilder
    //
    
    public IProfileData Profile0
    {
      // The as cast turns an entity of another type into null instead of throwing; the other three
      // profile slots behave the same way.
      get {return Profile0Property.Value as IProfileData; }
      set {Profile0Property.Value = (IEntity) value; }
    }
    
    public IProfileData Profile1
    {
      get {return Profile1Property.Value as IProfileData; }
      set {Profile1Property.Value = (IEntity) value; }
    }
    
    public IProfileData Profile2
    {
      get {return Profile2Property.Value as IProfileData; }
      set {Profile2Property.Value = (IEntity) value; }
    }
    
    public IProfileData Profile3
    {
      get {return Profile3Property.Value as IProfileData; }
      set {Profile3Property.Value = (IEntity) value; }
    }
    
    /// <summary>
    /// Stored in its own integer feature; nothing in this class ties it to how many of the four
    /// profile slots are set.
    /// </summary>
    public Int64 ProfilesSize
    {
      get { return ProfilesSizeProperty.Value; }
      set { ProfilesSizeProperty.Value = value; }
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
    
    public JointShape Shape
    {
      // The stored number is cast straight to JointShape, with no check that it names a defined
      // member.
      get { return (JointShape) ShapeProperty.Value; }
      set { ShapeProperty.Value = (UInt64) value; }
    }
    
    public IPropertyEntity Profile0Property {get;}
    public IPropertyEntity Profile1Property {get;}
    public IPropertyEntity Profile2Property {get;}
    public IPropertyEntity Profile3Property {get;}
    public IPropertyInteger ProfilesSizeProperty {get;}
    public IPropertyReal3 PositionProperty {get;}
    public IPropertyReal FilletIncrementProperty {get;}
    public IPropertyReal SharedRadiusProperty {get;}
    public IPropertyEnumeration ShapeProperty {get;}

    //
    // JointBuilder
    //
    
    public JointBuilder(): this(Ixbera.Interop.Geometry.Design.JointBuilder.Native.Instantiate())
    {
    }
  
    /// <summary>
    /// Upcast runs inside the base call, before any property here is set; the nine lookups then
    /// fill the properties, and the accessors above rely on these lookups having run.
    /// </summary>
    public JointBuilder(IntPtr nativeHandle): base(Ixbera.Interop.Geometry.Design.JointBuilder.Native.Upcast(nativeHandle))
    {
      this.NativeHandle                      = nativeHandle;
      this.Profile0Property                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile0");
      this.Profile1Property                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile1");
      this.Profile2Property                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile2");
      this.Profile3Property                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEntity>      ("Profile3");
      this.ProfilesSizeProperty              = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyInteger>     ("ProfilesSize");
      this.PositionProperty                  = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal3>       ("Position");
      this.FilletIncrementProperty           = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("FilletIncrement");
      this.SharedRadiusProperty              = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyReal>        ("SharedRadius");
      this.ShapeProperty                     = this.FindFeature<Ixbera.Interop.Common.Binding.PropertyEnumeration> ("Shape");
    }
    
    /// <summary>
    /// Runs before the type's first use, so registration happens once and only after JointBuilder
    /// is touched.
    /// </summary>
    static JointBuilder()
    {
      SharedTypeRegistry.RegisterFactory(nameof(JointBuilder), JointBuilder.Create);
    }
  }
}
