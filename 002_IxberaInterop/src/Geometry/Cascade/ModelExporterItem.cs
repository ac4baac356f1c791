/*
 * Wraps a native model-exporter item in a managed Entity and exposes its model data, scale origin,
 * position origin and rotation origin as typed properties backed by native features. The wrapper
 * either asks the native library for a new instance or adopts an existing handle. Both paths
 * upcast the handle for the base class and then look up each feature by name. A static constructor
 * registers a handle-based factory so the shared type registry can build wrappers for native
 * objects of this type.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
  using System;
  using System.Runtime.InteropServices;
  using Ixbera.Base;
  using Ixbera.Base.Math;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Binding;
  using Ixbera.Main.Cascade;

  public class ModelExporterItem : Entity, IModelExporterItem
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ModelExporterItem_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public IntPtr NativeHandle { get; }

    /// <summary>
    /// Returns null when the stored entity is not an IModelData, because of the as cast.
    /// </summary>
    public IModelData Data { get { return ModelDataProperty.Value as IModelData; } set { ModelDataProperty.Value = value; } }
    public IPropertyEntity ModelDataProperty { get; private set; }

    public Real3 ScaleOrigin { get { return ScaleOriginProperty.Value; } set { ScaleOriginProperty.Value = value; } }
    public IPropertyReal3 ScaleOriginProperty { get; private set; }

    public Real3 PositionOrigin { get { return PositionOriginProperty.Value; } set { PositionOriginProperty.Value = value; } }
    public IPropertyReal3 PositionOriginProperty { get; private set; }

    public Quaternion RotationOrigin { get { return RotationOriginProperty.Value; } set { RotationOriginProperty.Value = value; } }
    public IPropertyQuaternion RotationOriginProperty { get; private set; }

    public ModelExporterItem()
      : this(Native.Instantiate())
    {
    }

    /// <summary>
    /// The base class receives the upcast handle, while NativeHandle keeps the handle as given. The
    /// feature names looked up here must match the names the native object exposes.
    /// </summary>
    public ModelExporterItem(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;
      ModelDataProperty = this.FindFeature<PropertyEntity>("Data");
      ScaleOriginProperty = this.FindFeature<PropertyReal3>("ScaleOrigin");
      PositionOriginProperty = this.FindFeature<PropertyReal3>("PositionOrigin");
      RotationOriginProperty = this.FindFeature<PropertyQuaternion>("RotationOrigin");
    }

    static ModelExporterItem()
    {
      SharedTypeRegistry.RegisterFactory("ModelExporterItem", Create);
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new ModelExporterItem(nativeHandle);
    }
  }
}
