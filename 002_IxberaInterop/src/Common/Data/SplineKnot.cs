/*
 * Shared base for the spline knot wrappers. It keeps the derived native handle, exposes the knot
 * parameter through a real-valued feature, and relays native modification notifications as a
 * managed Modified event. The constructor gives the upcast handle to the Entity base, subscribes
 * the callback and then finds the Parameter feature. Clone checks the runtime knot interface to
 * build a fresh knot of the matching concrete type and copy this one into it.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Data
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Main;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Main.Data;
    using PersistenceContext = Ixbera.Base.Data.Persistence;

    public abstract class SplineKnot : Entity, ISplineKnot
    {
        #region Native Methods
        private static class Native
        {
            /// <summary>
            /// Empty sequential struct: the native notification carries no payload, and the managed
            /// args are also created empty.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct SplineKnotModifiedArgs
            {
            }

            public const String TypePrefix = "Ixbera_Common_Data_SplineKnot_";

            public delegate void SplineKnotModifiedHandler(IntPtr sender, SplineKnotModifiedArgs e);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeModified))]
            public static extern void SubscribeModified(IntPtr handleSelf, SplineKnotModifiedHandler handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeModified))]
            public static extern void UnsubscribeModified(IntPtr handleSelf, SplineKnotModifiedHandler handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
        #endregion

        public event SplineKnotModifiedHandler Modified
        {
            add => _Modified += value;
            remove => _Modified -= value;
        }

        public IntPtr NativeHandle
        {
            get;
        }

        public Double Parameter
        {
            get => ParameterProperty.Value;
            set => ParameterProperty.Value = value;
        }

        public IPropertyReal ParameterProperty
        {
            get;
        }

        /// <summary>
        /// Each case creates a new native knot through the concrete type's parameterless
        /// constructor, then copies this knot into it with CopyFrom. For example, a SplineKnotReal3
        /// matches the third case and yields a new SplineKnotReal3. Cases are tried in order, and a
        /// knot that matches none of the four interfaces yields null.
        /// </summary>
        public ISplineKnot Clone()
        {
            switch (this)
            {
                case ISplineKnotReal knotReal:
                    {
                        var knot = new SplineKnotReal();
                        knot.CopyFrom(knotReal);
                        return knot;
                    }

                case ISplineKnotReal2 knotReal2:
                    {
                        var knot = new SplineKnotReal2();
                        knot.CopyFrom(knotReal2);
                        return knot;
                    }

                case ISplineKnotReal3 knotReal3:
                    {
                        var knot = new SplineKnotReal3();
                        knot.CopyFrom(knotReal3);
                        return knot;
                    }

                case ISplineKnotReal4 knotReal4:
                    {
                        var knot = new SplineKnotReal4();
                        knot.CopyFrom(knotReal4);
                        return knot;
                    }

                default:
                    return null;
            }
        }

        private void SubscribeNativeEvents()
        {
            // Kept in _NativeModified so the marshalled delegate stays reachable while it is
            // registered, and so the same instance can be passed to UnsubscribeModified.
            _NativeModified = (IntPtr s, Native.SplineKnotModifiedArgs e) =>
            {
                var args = new SplineKnotModifiedArgs();
                _Modified?.Invoke(this, args);
            };

            Native.SubscribeModified(NativeHandle, _NativeModified);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeModified(NativeHandle, _NativeModified);
            _NativeModified = null;
        }

        public SplineKnot(IntPtr nativeHandle) : 
            base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Looked up by the name Parameter, so renaming that property changes the feature key.
            ParameterProperty = this.FindFeature<PropertyReal>(
                nameof(Parameter));
        }

        protected override void OnReleaseHandle()
        {
            // The callback is detached and the delegate field cleared only after the base release
            // has run.
            base.OnReleaseHandle();
            UnsubscribeNativeEvents();
        }

        private Main.Data.SplineKnotModifiedHandler _Modified;
        private Native.SplineKnotModifiedHandler _NativeModified;
    }
}
