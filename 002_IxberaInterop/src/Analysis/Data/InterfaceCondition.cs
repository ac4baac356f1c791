/*
 * Wraps a native interface-condition object from Ixbera.Analysis.dll as a managed entity that
 * links two domains with a heat transfer coefficient. Every constructor ends in the IntPtr one,
 * which hands the upcast handle to Entity, keeps the original in NativeHandle and looks up the
 * three property features by name. The typed properties only read and write those features. New
 * instances come from the public Create, which names the object, initializes it and adds it to the
 * project, while loaded ones come from the EntityConstruction hook followed by Deserialize. The
 * static constructor registers a factory with the shared type registry for wrapping native
 * handles.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Analysis.Data
{
  /// <summary>
  /// Characterizes the thermal contact between two subdomains within a casting.
  /// </summary>
  public class InterfaceCondition : Entity, IInterfaceCondition
  {
    /// <inheriteddoc/>
    public IntPtr NativeHandle { get; private set; }

    /// <inheriteddoc/>
    public IDomain FirstDomain
    {
      get
      {
        // Returns null rather than throwing when the feature holds something that is not an
        // IDomain.
        return FirstDomainProperty.Value as IDomain;
      }
      set
      {
        FirstDomainProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IDomain SecondDomain
    {
      get
      {
        return SecondDomainProperty.Value as IDomain;
      }
      set
      {
        SecondDomainProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public double HeatTransferCoefficient
    {
      get
      {
        return HeatTransferCoefficientProperty.Value;
      }
      set
      {
        HeatTransferCoefficientProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public IPropertyEntity FirstDomainProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity SecondDomainProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyReal HeatTransferCoefficientProperty { get; private set; }

    /// <summary>
    /// Private, so instances come only from the Create methods and the registered factory below.
    /// </summary>
    private InterfaceCondition()
      : this(Native.Instantiate_A())
    {
    }

    private InterfaceCondition(UniqueId id)
      : this(Native.Instantiate_B(id))
    {
    }

    /// <summary>
    /// Entity receives the handle converted by Upcast, while NativeHandle keeps the handle as
    /// given. The lookup strings, spaces included, must match the feature names exactly for
    /// FindFeature to find them.
    /// </summary>
    private InterfaceCondition(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;

      FirstDomainProperty = FindFeature<PropertyEntity>("First Domain");
      SecondDomainProperty = FindFeature<PropertyEntity>("Second Domain");
      HeatTransferCoefficientProperty = FindFeature<PropertyReal>("Heat Transfer Coefficient");
    }

    static InterfaceCondition()
    {
      // The method group resolves to the private Create(IntPtr) overload, which is the one
      // matching a factory that takes a native handle.
      SharedTypeRegistry.RegisterFactory("InterfaceCondition", Create);
    }

    /// <summary>
    /// Creates a new interface condition and inserts it into the project.
    /// </summary>
    /// <param name="projectData">Container for project archive entities.</param>
    /// <returns>New interface condition instance.</returns>
    public static InterfaceCondition Create(ProjectData projectData)
    {
      // Name is set before Initialize and before the object is added to
      // ProjectData.InterfaceConditions, so it already carries its name when it joins the project.
      var interfaceCondition = new InterfaceCondition();

      interfaceCondition.Name = "Interface Condition";

      var features = new EntityList();

      interfaceCondition.Initialize(features);
      projectData.InterfaceConditions.Add(interfaceCondition);

      return interfaceCondition;
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new InterfaceCondition(nativeHandle);
    }

    #region Serialization

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      // The type check is exact, so a context for any other type, derived ones included, yields
      // null instead of an InterfaceCondition.
      entity = (context.EntityType == typeof(InterfaceCondition)) ? new InterfaceCondition(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      if (entity is InterfaceCondition interfaceCondition)
      {
        // Reads the properties in the same order that Serialize writes them; changing one order
        // without the other misaligns the stored values.
        context.Deserialize(interfaceCondition.FirstDomainProperty);
        context.Deserialize(interfaceCondition.SecondDomainProperty);

        context.Deserialize(interfaceCondition.HeatTransferCoefficientProperty);
      }
    }

    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity)
    {
      if (entity is InterfaceCondition interfaceCondition)
      {
        // Runs the same Initialize step that Create performs for a new object, here after loading
        // and with an empty list.
        var viewModels = new EntityList();

        interfaceCondition.Initialize(viewModels);
      }
    }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is InterfaceCondition interfaceCondition)
      {
        context.Serialize(interfaceCondition.FirstDomainProperty);
        context.Serialize(interfaceCondition.SecondDomainProperty);

        context.Serialize(interfaceCondition.HeatTransferCoefficientProperty);
      }
    }

    #endregion Serialization

    private static class Native
    {
      public const string TypePrefix = "Ixbera_Analysis_Data_InterfaceCondition_";
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
      public static extern IntPtr Instantiate_A();
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
      public static extern IntPtr Instantiate_B(UniqueId id);
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }
  }
}
