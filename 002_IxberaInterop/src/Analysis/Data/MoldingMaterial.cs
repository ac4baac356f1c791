/*
 * Wraps a native molding material as a Material subclass. The static constructor registers a
 * factory so the shared type registry can wrap native handles under the name "MoldingMaterial".
 * The persistence hooks hand serialization and deserialization to Material, and initialization
 * does nothing. Copying is done on the native side. Clone creates a new native instance through
 * the parameterless constructor and then copies this material into it with CopyFrom.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Main.Graphics;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Analysis.Data
{
    /// <summary>
    /// Molding material
    /// </summary>
    public class MoldingMaterial : Material, IMoldingMaterial
    {
        static MoldingMaterial()
        {
            // Registers the factory under the name "MoldingMaterial". The static constructor runs
            // once, before the type is first used, so registration happens only at that point.
            SharedTypeRegistry.RegisterFactory("MoldingMaterial", Create);
        }
        /// <summary>
        /// Used by the registry. It wraps an existing native handle without creating a new native
        /// object.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new MoldingMaterial(nativeHandle);
        }

        /// <summary>
        /// Returns a separate native object, not a second wrapper around this object's handle.
        /// </summary>
        public override IMaterial Clone()
        {
            var c = new MoldingMaterial();
            c.CopyFrom(this);
            return c;
        }

        public void CopyFrom(IMoldingMaterial source)
        {
            // A null source is sent as IntPtr.Zero, and native code decides how to handle it. The
            // IntPtr that native CopyFrom returns is discarded.
            Native.CopyFrom(NativeHandle, source?.NativeHandle ?? IntPtr.Zero);
        }

        public void CopyTo(IMoldingMaterial target)
        {
            // Same null handling as CopyFrom, but the copy runs from this instance into the
            // target.
            Native.CopyTo(NativeHandle, target?.NativeHandle ?? IntPtr.Zero);
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Uses exact type equality, so a request for a subclass or for any other type leaves
            // the entity null.
            entity = context.EntityType == typeof(MoldingMaterial)
                ? new MoldingMaterial(context.EntityId)
                : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Only the base Material data is read. This class adds no serialized properties of its
            // own.
            Material.Deserialize(context, entity);
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // Writes only what Material writes, which mirrors Deserialize.
            Material.Serialize(context, entity);
        }

        /// <summary>
        /// Creates a <see cref="MoldingMaterial"/> instance.
        /// </summary>
        public MoldingMaterial() 
            : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Creates a <see cref="MoldingMaterial"/> instance.
        /// </summary>
        public MoldingMaterial(UniqueId id) : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Gets the native handle of this instance which can be passed to a native method call.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Internal constructor with native handle parameter.
        /// </summary>
        public MoldingMaterial(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // Material receives the upcast handle. This class keeps the original handle for its
            // own native calls.
            NativeHandle = nativeHandle;
        }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Analysis_Data_MoldingMaterial_";

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "CopyFrom")]
            public static extern IntPtr CopyFrom(IntPtr handleSelf, IntPtr handleSource);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "CopyTo")]
            public static extern IntPtr CopyTo(IntPtr handleSelf, IntPtr handleTarget);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
