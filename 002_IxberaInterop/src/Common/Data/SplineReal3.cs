/*
 * Wraps a native spline from Ixbera.Common.dll whose values are Real3. Managed code can create it,
 * evaluate it, take its first derivative or integral, persist it and copy it. Each of those
 * results is computed natively from NativeHandle and comes back by value as a Real3. The managed
 * side only holds the ValueMin and ValueMax property objects and filters KnotList into typed
 * knots. Every constructor ends in the IntPtr constructor, which gives an upcast handle to the
 * Spline base. The entity system and the shared-type registry each reach the type through their
 * own static entry points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
    public sealed class SplineReal3 : Spline, Main.Data.ISplineReal3
    {
        /// <summary>
        /// Holds the P/Invoke bindings. Unlike the scalar spline, there is no Append binding here.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Each entry point is this prefix plus the C# method name, so renaming a method here
            /// changes which exported symbol gets bound.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Data_SplineReal3_";

            /// <summary>
            /// Returns the Real3 struct by value across the native boundary. The public wrappers
            /// pass t, t0 and t1 through with no managed checks.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Evaluate))]
            public static extern Real3 Evaluate(IntPtr handleSelf, double t);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Derive))]
            public static extern Real3 Derive(IntPtr handleSelf, double t);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Integrate))]
            public static extern Real3 Integrate(IntPtr handleSelf, double t0, double t1);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(CopyFrom))]
            public static extern void CopyFrom(IntPtr handleSelf, IntPtr handleSource);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(CopyTo))]
            public static extern void CopyTo(IntPtr handleSelf, IntPtr handleTarget);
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
            // Creates a new spline under the context's id only when the requested type is exactly
            // SplineReal3. For any other type, entity is set to null.
            entity = (context.EntityType == typeof(SplineReal3)) ? new SplineReal3(context.EntityId) : null;
        }

        [EntityDeserialization()]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            var realization = entity as SplineReal3;
            if (realization != null)
            {
                // Reads the base spline's properties, then KnotList, then ValueMin and ValueMax,
                // in exactly the order Serialize writes them. Adding or moving an entry means
                // changing both lists.
                context.Deserialize(realization.ParameterMinProperty);
                context.Deserialize(realization.ParameterMaxProperty);
                context.Deserialize(realization.ParameterSymbolProperty);
                context.Deserialize(realization.ParameterNameProperty);
                context.Deserialize(realization.ParameterUnitProperty);
                context.Deserialize(realization.ValueSymbolProperty);
                context.Deserialize(realization.ValueNameProperty);
                context.Deserialize(realization.ValueUnitProperty);
                context.Deserialize(realization.TintProperty);
                context.Deserialize(realization.InterpolationProperty);
                context.Deserialize(realization.ExtrapolationProperty);
                context.Deserialize(realization.KnotList);
                context.Deserialize(realization.ValueMinProperty);
                context.Deserialize(realization.ValueMaxProperty);
            }
        }

        /// <summary>
        /// No step is needed beyond what construction has already done.
        /// </summary>
        [EntityInitialization()]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }

        [EntitySerialization()]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            var realization = entity as SplineReal3;
            if (realization != null)
            {
                // Writes the same fourteen items in the same order that Deserialize reads them
                // back.
                context.Serialize(realization.ParameterMinProperty);
                context.Serialize(realization.ParameterMaxProperty);
                context.Serialize(realization.ParameterSymbolProperty);
                context.Serialize(realization.ParameterNameProperty);
                context.Serialize(realization.ParameterUnitProperty);
                context.Serialize(realization.ValueSymbolProperty);
                context.Serialize(realization.ValueNameProperty);
                context.Serialize(realization.ValueUnitProperty);
                context.Serialize(realization.TintProperty);
                context.Serialize(realization.InterpolationProperty);
                context.Serialize(realization.ExtrapolationProperty);
                context.Serialize(realization.KnotList);
                context.Serialize(realization.ValueMinProperty);
                context.Serialize(realization.ValueMaxProperty);
            }
        }

        /// <summary>
        /// Wraps a handle that already exists and does not create a new native object. This is the
        /// factory that the static constructor gives to the registry.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new SplineReal3(nativeHandle);
        }

        static SplineReal3()
        {
            // The static constructor runs once, before the first instance or static member use, so
            // registration waits until something first touches SplineReal3.
            SharedTypeRegistry.RegisterFactory(nameof(SplineReal3), Create);
        }

        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Each enumeration walks KnotList again at the time of iteration, because the getter is an
        /// iterator. Entries that are not ISplineKnotReal3 are skipped silently, so this may yield
        /// fewer items than KnotList holds.
        /// </summary>
        public IEnumerable<Main.Data.ISplineKnotReal3> Knots
        {
            get
            {
                foreach (IEntity entity in KnotList)
                {
                    Main.Data.ISplineKnotReal3 knot = entity as Main.Data.ISplineKnotReal3;
                    if (knot != null) yield return knot;
                }
            }
        }

        /// <summary>
        /// ValueMin and ValueMax store nothing themselves; each get or set goes to its property
        /// object.
        /// </summary>
        public Ixbera.Base.Math.Real3 ValueMin
        {
            get => ValueMinProperty.Value;
            set => ValueMinProperty.Value = value;
        }
        public Ixbera.Base.Math.Real3 ValueMax
        {
            get => ValueMaxProperty.Value;
            set => ValueMaxProperty.Value = value;
        }

        /// <summary>
        /// Both are found once in the constructor and never reassigned, so the wrappers above
        /// always use the same feature objects.
        /// </summary>
        public IPropertyReal3 ValueMinProperty { get; }
        public IPropertyReal3 ValueMaxProperty { get; }

        /// <summary>
        /// Asks the native library for a fresh spline without an id and then continues in the
        /// IntPtr constructor.
        /// </summary>
        public SplineReal3()
            : this(Native.Instantiate_A())
        {
            return;
        }
        /// <summary>
        /// Same as the parameterless constructor, but the native object is created under the given
        /// id. The entity Create method takes this path.
        /// </summary>
        public SplineReal3(UniqueId id)
            : this(Native.Instantiate_B(id))
        {
            return;
        }
        /// <summary>
        /// The base gets the upcast handle, while NativeHandle keeps the original handle used by
        /// the Native calls here. The lookups run after the base constructor because FindFeature is
        /// inherited.
        /// </summary>
        public SplineReal3(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            // The feature names come from nameof, so renaming ValueMin or ValueMax also changes
            // the name that is looked up.
            ValueMinProperty = FindFeature<PropertyReal3>(nameof(ValueMin));
            ValueMaxProperty = FindFeature<PropertyReal3>(nameof(ValueMax));
        }

        /// <summary>
        /// Evaluate the spline at some control parameter value.
        /// </summary>
        /// <param name="t">Control parameter value.</param>
        /// <returns>Evaluated output value.</returns>
        public Ixbera.Base.Math.Real3 Evaluate(double t)
            => Native.Evaluate(NativeHandle, t);

        /// <summary>
        /// Evaluates the first derivative of the spline at some control parameter value.
        /// </summary>
        /// <param name="t">Control parameter value.</param>
        /// <returns>Derived output value.</returns>
        public Ixbera.Base.Math.Real3 Derive(double t)
            => Native.Derive(NativeHandle, t);

        /// <summary>
        /// Evaluates the first integral of the spline from initial to terminal control parameter value.
        /// </summary>
        /// <param name="t0">Control parameter value of initial bound.</param>
        /// <param name="t1">Control parameter value of terminal bound.</param>
        /// <returns>Integrated output value.</returns>
        public Ixbera.Base.Math.Real3 Integrate(double t0, double t1)
            => Native.Integrate(NativeHandle, t0, t1);

        /// <summary>
        /// Copies the values of another instance, overwriting all contents.
        /// </summary>
        /// <param name="source">The instance providing the values to be assigned.</param>
        public void CopyFrom(Main.Data.ISplineReal3 source)
        {
            // A null source is passed on as IntPtr.Zero and is not rejected here. This spline is
            // the one being overwritten.
            Native.CopyFrom(NativeHandle, (source == null) ? IntPtr.Zero : source.NativeHandle);
        }
        /// <summary>
        /// Copies the values of this instance to another instance, overwriting all contents.
        /// </summary>
        /// <param name="target">The instance receiving the values to be assigned.</param>
        public void CopyTo(Main.Data.ISplineReal3 target)
        {
            // Maps null to IntPtr.Zero in the same way as CopyFrom, but here this spline is the
            // source and target is overwritten.
            Native.CopyTo(NativeHandle, (target == null) ? IntPtr.Zero : target.NativeHandle);
        }
    }
}
