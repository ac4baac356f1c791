/*
 * Wraps a native material group as an archive entity, with copying done by native calls on the two
 * handles involved. Clone creates a fresh native group and copies this one into it. Serialization
 * adds nothing beyond the ArchiveEntity step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Analysis.Data
{
  /// <summary>
  /// Contains multiple materials and material groups organized in distinct categories.
  /// </summary>
  public class MaterialGroup : ArchiveEntity, IMaterialGroup
  {
    /// <inheriteddoc/>
    public IntPtr NativeHandle { get; private set; }

    /// <inheriteddoc/>
    public IMaterialGroup Clone()
    {
      // The new group starts as a fresh native object from Instantiate_A and then receives this
      // group's contents through CopyFrom, so the result wraps its own native handle.
      var materialGroup = new MaterialGroup();

      materialGroup.CopyFrom(this);

      return materialGroup;
    }

    /// <inheriteddoc/>
    public void CopyFrom(IMaterialGroup source)
    {
      // A null source is passed on as IntPtr.Zero instead of throwing here; how that is handled is
      // left to the native function.
      Native.CopyFrom(NativeHandle, source?.NativeHandle ?? IntPtr.Zero);
    }

    /// <inheriteddoc/>
    public void CopyTo(IMaterialGroup target)
    {
      Native.CopyTo(NativeHandle, target?.NativeHandle ?? IntPtr.Zero);
    }

    public MaterialGroup()
      : this(Native.Instantiate_A())
    {
    }

    public MaterialGroup(UniqueId id)
      : this(Native.Instantiate_B(id))
    {
    }

    /// <summary>
    /// For a derived class, this constructor gets a handle the derived constructor has already
    /// upcast, and it upcasts that handle again for ArchiveEntity.
    /// </summary>
    public MaterialGroup(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;
    }

    static MaterialGroup()
    {
      SharedTypeRegistry.RegisterFactory("MaterialGroup", Create);
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new MaterialGroup(nativeHandle);
    }

    private static class Native
    {
      public const string TypePrefix = "Ixbera_Analysis_Data_MaterialGroup_";
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "CopyFrom")]
      public static extern IntPtr CopyFrom(IntPtr handleSelf, IntPtr handleSource);
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "CopyTo")]
      public static extern IntPtr CopyTo(IntPtr handleSelf, IntPtr handleTarget);
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
      public static extern IntPtr Instantiate_A();
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
      public static extern IntPtr Instantiate_B(UniqueId id);
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    #region Serialization

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      // The type match is exact, so a MaterialDatabaseRoot context gets null here and is built by
      // that class's own hook.
      entity = (context.EntityType == typeof(MaterialGroup)) ? new MaterialGroup(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      ArchiveEntity.Deserialize(context, entity);
    }

    [EntitySerialization]
    public static new void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      ArchiveEntity.Serialize(context, entity);
    }

    #endregion Serialization
  }
}
