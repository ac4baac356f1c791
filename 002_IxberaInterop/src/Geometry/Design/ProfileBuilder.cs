/*
 * Wraps a native profile-builder object as an entity whose mesh, shape, data and message are
 * linked entities held in cached features, with an update command that runs on request. The
 * constructor upcasts the handle for the base, keeps the raw handle, and looks up each feature and
 * the Update command once by name. The typed properties and Update then go through those cached
 * objects.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Design;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Design
{
  public sealed class ProfileBuilder: Entity, IProfileBuilder
  {
    //
    // Native
    //
    
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Design_ProfileBuilder_";
      
      [DllImport("Ixbera.Geometry.dll", EntryPoint=TypePrefix + "Instantiate")]
      public static extern IntPtr Instantiate();
      
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    //
    // SharedObject
    //

    public IntPtr NativeHandle
    {
      get;
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new ProfileBuilder(nativeHandle);
    }

    //
    // IProfileBuilder
    //

    public IRenderMesh Mesh
    {
      // Each entity getter uses as, so a linked entity of another type reads back as null rather
      // than throwing.
      get {return MeshProperty.Value as IRenderMesh;}
      set {MeshProperty.Value = (IEntity) value;}
    }
    
    public IDesignShape Shape
    {
      get {return ShapeProperty.Value as IDesignShape;}
      set {ShapeProperty.Value = (IEntity) value;}
    }
    
    public IProfileData Data
    {
      get {return DataProperty.Value as IProfileData;}
      set {DataProperty.Value = (IEntity) value;}
    }

    /// <summary>
    /// Only a getter is exposed, so callers can read the message but cannot assign it through this
    /// class.
    /// </summary>
    public IMessage Message
    {
      get {return MessageProperty.Value as IMessage;}
    }
    
    public IPropertyEntity MeshProperty {get;}
    public IPropertyEntity ShapeProperty {get;}
    public IPropertyEntity DataProperty {get;}
    public IPropertyEntity MessageProperty {get;}

    public ICommand UpdateCommand {get;}
    
    public void Update() 
    {
      // The null-conditional call makes Update do nothing if the Update lookup left the command
      // null.
      UpdateCommand?.Execute();
    }
    
    //
    // ProfileBuilder
    //
    
    public ProfileBuilder(): this(Ixbera.Interop.Geometry.Design.ProfileBuilder.Native.Instantiate())
    {
    }
  
    public ProfileBuilder(IntPtr nativeHandle): base(Ixbera.Interop.Geometry.Design.ProfileBuilder.Native.Upcast(nativeHandle))
    {
      this.NativeHandle    = nativeHandle; 
      this.MeshProperty    = this.FindFeature<PropertyEntity>("Mesh");
      this.ShapeProperty   = this.FindFeature<PropertyEntity>("Shape");
      this.DataProperty    = this.FindFeature<PropertyEntity>("Data");
      this.MessageProperty = this.FindFeature<PropertyEntity>("Message");
      this.UpdateCommand   = this.FindFeature<Ixbera.Interop.Common.Binding.Command>("Update");
    }
    
    static ProfileBuilder()
    {
      // Runs once, before the type's first use, registering Create under the name ProfileBuilder.
      SharedTypeRegistry.RegisterFactory(nameof(ProfileBuilder), Ixbera.Interop.Geometry.Design.ProfileBuilder.Create);
    }    
  }
}
