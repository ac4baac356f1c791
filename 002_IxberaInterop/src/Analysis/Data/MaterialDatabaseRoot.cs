/*
 * Wraps the native root of a material database as a MaterialGroup that also holds five named
 * subgroups, one per material category, each reached through an entity property. Construction
 * follows the same pattern as the other wrappers: every constructor ends in the IntPtr one, which
 * passes the upcast handle to MaterialGroup and resolves the five features by name. Serialization
 * delegates to MaterialGroup first and then handles the subgroups. Subgroups are read back only
 * from archives whose manifest build number is above a fixed threshold.
 */
using System;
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
  /// Contains all material groups within a material database.
  /// </summary>
  public class MaterialDatabaseRoot : MaterialGroup, IMaterialDatabaseRoot
  {
    /// <inheriteddoc/>
    public new IntPtr NativeHandle { get; private set; }

    /// <inheriteddoc/>
    public IMaterialGroup CastingMaterials
    {
      get
      {
        return CastingMaterialsProperty.Value as IMaterialGroup;
      }
      // The setters are private, so outside code changes a category by editing the group returned
      // or through the public property object, not by assigning here.
      private set
      {
        CastingMaterialsProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IMaterialGroup MoldingMaterials
    {
      get
      {
        return MoldingMaterialsProperty.Value as IMaterialGroup;
      }
      private set
      {
        MoldingMaterialsProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IMaterialGroup ExothermicCompounds
    {
      get
      {
        return ExothermicCompoundsProperty.Value as IMaterialGroup;
      }
      private set
      {
        ExothermicCompoundsProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IMaterialGroup HeatExchangeDevices
    {
      get
      {
        return HeatExchangeDevicesProperty.Value as IMaterialGroup;
      }
      private set
      {
        HeatExchangeDevicesProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IMaterialGroup SpecialFluids
    {
      get
      {
        return SpecialFluidsProperty.Value as IMaterialGroup;
      }
      private set
      {
        SpecialFluidsProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IPropertyEntity CastingMaterialsProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity MoldingMaterialsProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity ExothermicCompoundsProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity HeatExchangeDevicesProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity SpecialFluidsProperty { get; private set; }

    /// <summary>
    /// The parameterless form asks the native side for a new object; the UniqueId form below passes
    /// an existing identity, as the construction hook does when loading.
    /// </summary>
    public MaterialDatabaseRoot()
      : this(Native.Instantiate_A())
    {
    }

    public MaterialDatabaseRoot(UniqueId id)
      : this(Native.Instantiate_B(id))
    {
    }

    public MaterialDatabaseRoot(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      // This NativeHandle hides the one in MaterialGroup. This one holds the handle as given,
      // while MaterialGroup's, set by its own constructor, holds the Upcast result. Code that
      // reaches the object as a MaterialGroup therefore sees the other handle.
      NativeHandle = nativeHandle;

      CastingMaterialsProperty = FindFeature<PropertyEntity>("CastingMaterials");
      MoldingMaterialsProperty = FindFeature<PropertyEntity>("MoldingMaterials");
      ExothermicCompoundsProperty = FindFeature<PropertyEntity>("ExothermicCompounds");
      HeatExchangeDevicesProperty = FindFeature<PropertyEntity>("HeatExchangeDevices");
      SpecialFluidsProperty = FindFeature<PropertyEntity>("SpecialFluids");
    }

    static MaterialDatabaseRoot()
    {
      // Registers under its own key, separate from MaterialGroup's; the method group resolves to
      // the private Create(IntPtr).
      SharedTypeRegistry.RegisterFactory("MaterialDatabaseRoot", Create);
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new MaterialDatabaseRoot(nativeHandle);
    }

    private static class Native
    {
      public const string TypePrefix = "Ixbera_Analysis_Data_MaterialDatabaseRoot_";
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
      public static extern IntPtr Instantiate_A();
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
      public static extern IntPtr Instantiate_B(UniqueId id);
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    #region Serialization

    [EntityConstruction]
    public static new void Create(IEntityConstructionContext context, out IEntity entity)
    {
      // Hides MaterialGroup.Create. That method matches the type exactly and returns null for the
      // root, so the root needs this hook to be built from an archive.
      entity = (context.EntityType == typeof(MaterialDatabaseRoot)) ? new MaterialDatabaseRoot(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      // Group data is read before the subgroup properties, matching the order in Serialize.
      MaterialGroup.Deserialize(context, entity);

      if (entity is MaterialDatabaseRoot materialDatabaseRoot)
      {
        // Archives with build 1888 or lower skip all five reads, so the subgroup properties keep
        // what the constructor found. For example, build 1889 reads them and build 1888 does not.
        if (context.Manifest.Version.Build > 1888)
        {
          context.Deserialize(materialDatabaseRoot.CastingMaterialsProperty);
          context.Deserialize(materialDatabaseRoot.MoldingMaterialsProperty);
          context.Deserialize(materialDatabaseRoot.ExothermicCompoundsProperty);
          context.Deserialize(materialDatabaseRoot.HeatExchangeDevicesProperty);
          context.Deserialize(materialDatabaseRoot.SpecialFluidsProperty);
        }
      }
    }

    [EntitySerialization]
    public static new void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      MaterialGroup.Serialize(context, entity);

      if (entity is MaterialDatabaseRoot materialDatabaseRoot)
      {
        // Writes the five properties with no build check, in the same order that Deserialize reads
        // them.
        context.Serialize(materialDatabaseRoot.CastingMaterialsProperty);
        context.Serialize(materialDatabaseRoot.MoldingMaterialsProperty);
        context.Serialize(materialDatabaseRoot.ExothermicCompoundsProperty);
        context.Serialize(materialDatabaseRoot.HeatExchangeDevicesProperty);
        context.Serialize(materialDatabaseRoot.SpecialFluidsProperty);
      }
    }

    #endregion Serialization
  }
}
