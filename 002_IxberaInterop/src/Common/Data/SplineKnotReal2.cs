/*
 * A concrete spline knot that holds a two-component Real2 value, built like the other knot types.
 * Direct construction makes a new native knot; attributed static methods let the persistence
 * context construct, deserialize and serialize it; and the static constructor registers a
 * handle-based factory with the shared type registry. All constructors meet in the handle
 * constructor, which gives the upcast handle to SplineKnot and then finds the Value feature.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Data
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Data;
    using Ixbera.Base.Math;
    using Ixbera.Main;
    using Ixbera.Main.Data;
    using Ixbera.Interop.Common.Binding;
    using PersistenceContext = Ixbera.Base.Data.Persistence;

    public sealed class SplineKnotReal2 : SplineKnot, ISplineKnotReal2
    {
        #region Native Methods
        private static class Native
        {
            public const String TypePrefix = "Ixbera_Common_Data_SplineKnotReal2_";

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
        #endregion

        public IntPtr NativeHandle
        {
            get;
        }

        public Real2 Value
        {
            // Reads and writes go through the Real2 feature, so the value is held by the native
            // property, not by a field here.
            get => ValueProperty.Value;
            set => ValueProperty.Value = value;
        }

        public IPropertyReal2 ValueProperty
        {
            get;
        }

        public void CopyFrom(ISplineKnotReal2 source)
        {
            // A null source becomes IntPtr.Zero instead of a managed exception; CopyTo treats a
            // null target the same way.
            Native.CopyFrom(NativeHandle, source?.NativeHandle ?? IntPtr.Zero);
        }

        public void CopyTo(ISplineKnotReal2 target)
        {
            Native.CopyTo(NativeHandle, target?.NativeHandle ?? IntPtr.Zero);
        }

        [PersistenceContext.EntityConstruction]
        public static void Create(PersistenceContext.IEntityConstructionContext context, out IEntity entity)
        {
            // Matches only the exact type SplineKnotReal2 and yields null for anything else, so
            // other types' constructors can claim their own entities; the id overload passes the
            // persisted EntityId to Instantiate_B.
            entity = (context.EntityType == typeof(SplineKnotReal2)) ? new SplineKnotReal2(context.EntityId) : null;
        }

        [PersistenceContext.EntityDeserialization]
        public static void Deserialize(PersistenceContext.IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is SplineKnotReal2 instance)
            {
                // Parameter is read first and Value second, matching the write order in Serialize;
                // the two methods must change together.
                context.Deserialize(instance.ParameterProperty);
                context.Deserialize(instance.ValueProperty);
            }
        }

        [PersistenceContext.EntityInitialization]
        public static void Initialize(PersistenceContext.IEntityInitializationContext context, IEntity entity)
        {
        }

        [PersistenceContext.EntitySerialization]
        public static void Serialize(PersistenceContext.IEntitySerializationContext context, IEntity entity)
        {
            if (entity is SplineKnotReal2 instance)
            {
                context.Serialize(instance.ParameterProperty);
                context.Serialize(instance.ValueProperty);
            }
        }

        /// <summary>
        /// Registered as the factory under the name SplineKnotReal2; it adopts an existing handle
        /// and creates no new native knot.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new SplineKnotReal2(nativeHandle);
        }

        public SplineKnotReal2() : 
            this(Native.Instantiate_A())
        {
        }

        public SplineKnotReal2(UniqueId id) :
            this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// The base chain gets the upcast handle and subscribes before this constructor stores the
        /// derived handle and finds the Value feature.
        /// </summary>
        public SplineKnotReal2(IntPtr nativeHandle) : 
            base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            ValueProperty = this.FindFeature<PropertyReal2>(
                nameof(Value));
        }

        /// <summary>
        /// Runs once, before the type is first used, so the registration exists only once this
        /// class has been touched.
        /// </summary>
        static SplineKnotReal2()
        {
            SharedTypeRegistry.RegisterFactory(nameof(SplineKnotReal2), Create);
        }
    }
}
