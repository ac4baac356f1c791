/*
 * Wraps a native knot object from Ixbera.Common.dll whose value is a Real4, so managed code can
 * create it, persist it and copy it. Every constructor ends in the IntPtr constructor. That
 * constructor keeps the original handle for this class's own native calls and gives an upcast
 * handle to the SplineKnot base. The entity system reaches the type through the attribute-marked
 * static Create, Deserialize and Serialize methods. The shared-type registry reaches it through
 * the private Create factory that the static constructor registers.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;

using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Common.Data
{
    /// <summary>
    /// (Internal interface)
    /// </summary>
    public sealed class SplineKnotReal4 : SplineKnot, Main.Data.ISplineKnotReal4
    {
        /// <summary>
        /// Holds the P/Invoke bindings. Each one takes the handle of this knot as its first
        /// argument.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Each entry point is this prefix plus the C# method name, so renaming a method here
            /// changes which exported symbol gets bound.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Data_SplineKnotReal4_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(CopyFrom))]
            public static extern void CopyFrom(IntPtr handleSelf, IntPtr handleSource);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(CopyTo))]
            public static extern void CopyTo(IntPtr handleSelf, IntPtr handleSource);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Instantiate_A))]
            public static extern IntPtr Instantiate_A();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Instantiate_B))]
            public static extern IntPtr Instantiate_B(UniqueId id);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        [EntityConstruction()]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Builds a new knot under the context's id only when the requested type is exactly
            // SplineKnotReal4. For any other type, entity is set to null.
            entity = (context.EntityType == typeof(SplineKnotReal4)) ? new SplineKnotReal4(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            var realization = entity as SplineKnotReal4;
            if (realization != null)
            {
                // Reads the inherited ParameterProperty first and then ValueProperty, in the same
                // order that Serialize writes them. Change both methods together.
                context.Deserialize(realization.ParameterProperty);
                context.Deserialize(realization.ValueProperty);
            }
        }

        [EntityInitialization()]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }

        [EntitySerialization()]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            var realization = entity as SplineKnotReal4;
            if (realization != null)
            {
                context.Serialize(realization.ParameterProperty);
                context.Serialize(realization.ValueProperty);
            }
        }

        /// <summary>
        /// Wraps a handle that already exists and does not create a new native object. This is the
        /// factory that the static constructor gives to the registry.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new SplineKnotReal4(nativeHandle);
        }

        static SplineKnotReal4()
        {
            // A static constructor runs once, before the first instance is created or any static
            // member is used. The factory is therefore registered only after something first
            // touches this class.
            SharedTypeRegistry.RegisterFactory(nameof(SplineKnotReal4), Create);
        }

        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Reads and writes go straight through ValueProperty, so there is no separate managed copy
        /// of the value.
        /// </summary>
        public Ixbera.Base.Math.Real4 Value
        {
            get => ValueProperty.Value;
            set => ValueProperty.Value = value;
        }
        public IPropertyReal4 ValueProperty { get; }

        public SplineKnotReal4()
            : this(Native.Instantiate_A())
        {
            return;
        }
        public SplineKnotReal4(UniqueId id)
            : this(Native.Instantiate_B(id))
        {
            return;
        }
        /// <summary>
        /// The base gets the upcast handle, while NativeHandle keeps the original one that this
        /// class's Native calls take. ValueProperty is looked up only after the base constructor
        /// has run, because FindFeature is inherited.
        /// </summary>
        public SplineKnotReal4(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            ValueProperty = FindFeature<PropertyReal4>(nameof(Value));
        }

        /// <summary>
        /// Copies the values of another instance, overwriting all contents.
        /// </summary>
        /// <param name="source">The instance providing the values to be assigned.</param>
        public void CopyFrom(Main.Data.ISplineKnotReal4 source)
        {
            // A null source is passed on as IntPtr.Zero and is not rejected here. In this call
            // this knot is the one being overwritten.
            Native.CopyFrom(NativeHandle, (source == null) ? IntPtr.Zero : source.NativeHandle);
        }
        /// <summary>
        /// Copies the values of this instance to another instance, overwriting all contents.
        /// </summary>
        /// <param name="target">The instance receiving the values to be assigned.</param>
        public void CopyTo(Main.Data.ISplineKnotReal4 target)
        {
            // Maps null to IntPtr.Zero in the same way as CopyFrom, but here this knot is the
            // source and target is overwritten.
            Native.CopyTo(NativeHandle, (target == null) ? IntPtr.Zero : target.NativeHandle);
        }
    }
}
