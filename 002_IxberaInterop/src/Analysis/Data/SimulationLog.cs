/*
 * Wraps a native simulation log entity whose settings live in six named native properties. The
 * constructor looks them up once by name. The typed C# properties convert between enums and the
 * UInt64 stored in the enumeration properties, and pass entities through IEntity-typed properties.
 * A static constructor registers a factory with the shared type registry. The persistence hooks
 * write and read five of the properties; Selected is not included.
 */
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Main.Graphics;
using System;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Analysis.Data
{
    public class SimulationLog : Entity, ISimulationLog
    {
        /// <summary>
        /// Runs once, before the type is first used, so handles named "SimulationLog" can be
        /// wrapped from then on.
        /// </summary>
        static SimulationLog()
        {
            SharedTypeRegistry.RegisterFactory("SimulationLog", Create);
        }
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new SimulationLog(nativeHandle);
        }

        /// <summary>
        /// Reads and writes the logical property's Boolean value. Serialize and Deserialize do not
        /// include it.
        /// </summary>
        public bool Selected 
        { 
            get => SelectedProperty.Boolean;
            set => SelectedProperty.Boolean = value; 
        }
        /// <summary>
        /// The enum is stored as UInt64 through IProperty&lt;UInt64&gt;. An enum member with
        /// underlying value 2 is stored as 2UL and read back by casting. If the property does not
        /// implement IProperty&lt;UInt64&gt;, the "as" gives null and the access throws
        /// NullReferenceException.
        /// </summary>
        public SimulationLogValueEnum Value { get => (SimulationLogValueEnum)(ValueProperty as IProperty<UInt64>).Value; set => (ValueProperty as IProperty<UInt64>).Value = (UInt64)value; }
        public SimulationLogAggregationEnum Aggregation { get => (SimulationLogAggregationEnum)(AggregationProperty as IProperty<UInt64>).Value; set => (AggregationProperty as IProperty<UInt64>).Value = (UInt64)value; }
        /// <summary>
        /// Reads and writes the Real3 value through IProperty&lt;Real3&gt;, with the same null risk
        /// if the property has another type.
        /// </summary>
        public Real3 Location { get => (LocationProperty as IProperty<Real3>).Value; set => (LocationProperty as IProperty<Real3>).Value = value; }
        /// <summary>
        /// The setter accepts any IDomain as an IEntity. The getter returns null when the stored
        /// entity is not an IDomain.
        /// </summary>
        public IDomain Domain { get => (DomainProperty as IProperty<IEntity>).Value as IDomain; set => (DomainProperty as IProperty<IEntity>).Value = value; }
        /// <summary>
        /// Works like Domain, but returns null unless the stored entity is an ISplineReal.
        /// </summary>
        public ISplineReal Curve { get => (CurveProperty as IProperty<IEntity>).Value as ISplineReal; set => (CurveProperty as IProperty<IEntity>).Value = value; }

        public IPropertyLogical SelectedProperty { get; }
        public IPropertyEnumeration ValueProperty { get; }
        public IPropertyEnumeration AggregationProperty { get; }
        public IPropertyReal3 LocationProperty { get; }
        public IPropertyEntity DomainProperty { get; }
        public IPropertyEntity CurveProperty { get; }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Uses exact type equality, so any other requested type yields null. The private id
            // constructor is reached only from here.
            entity = context.EntityType == typeof(SimulationLog)
                ? new SimulationLog(context.EntityId)
                : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // An entity of any other type is skipped without an error.
            if (entity is SimulationLog x)
            {
                // Reads the same five properties, in the same order, that Serialize writes. Change
                // both lists together.
                context.Deserialize(x.ValueProperty);
                context.Deserialize(x.AggregationProperty);
                context.Deserialize(x.LocationProperty);
                context.Deserialize(x.DomainProperty);
                context.Deserialize(x.CurveProperty);
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // An entity of any other type produces no output.
            if (entity is SimulationLog x)
            {
                context.Serialize(x.ValueProperty);
                context.Serialize(x.AggregationProperty);
                context.Serialize(x.LocationProperty);
                context.Serialize(x.DomainProperty);
                context.Serialize(x.CurveProperty);
            }
        }

        /// <summary>
        /// Creates a <see cref="SimulationLog"/> instance.
        /// </summary>
        public SimulationLog() 
            : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Creates a <see cref="SimulationLog"/> instance.
        /// </summary>
        private SimulationLog(UniqueId id) : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Gets the native handle of this instance which can be passed to a native method call.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Internal constructor with native handle parameter.
        /// </summary>
        private SimulationLog(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // The feature names must match the native property names. The lookups run after the
            // base constructor has bound the upcast handle.
            NativeHandle = nativeHandle;
            SelectedProperty = FindFeature<PropertyLogical>("Selected");
            ValueProperty = FindFeature<PropertyEnumeration>("Value");
            AggregationProperty = FindFeature<PropertyEnumeration>("Aggregation");
            LocationProperty = FindFeature<PropertyReal3>("Location");
            DomainProperty = FindFeature<PropertyEntity>("Domain");
            CurveProperty = FindFeature<PropertyEntity>("Curve");
        }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Analysis_Data_SimulationLog_";

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
