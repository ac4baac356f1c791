/*
 * Binds an abstract managed spline to its native counterpart and republishes native modification
 * notifications as the managed Modified event. The constructor stores the derived handle and gives
 * the upcast handle to the Curve base. It then subscribes to native notifications and looks up the
 * Interpolation, Extrapolation and Knots features by name. Native callbacks go through a delegate
 * kept in a field, which turns the native argument struct into the managed SplineModifiedArgs and
 * raises _Modified. OnReleaseHandle removes the subscription with that same delegate.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Main;
    using Ixbera.Main.Data;
    using Ixbera.Interop.Common.Binding;
    using PersistenceContext = Ixbera.Base.Data.Persistence;

    public abstract class Spline : Curve, ISpline
    {
        #region Native Methods
        private static class Native
        {
            /// <summary>
            /// Sequential layout keeps the fields in declaration order so they line up with the
            /// native structure; reordering or retyping them changes what the callback reads.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct SplineModifiedArgs
            {
                public Double ParameterMin;
                public Double ParameterMax;
                public UInt64 KnotCount;
            }

            public const String TypePrefix = "Ixbera_Common_Data_Spline_";

            public delegate void SplineModifiedHandler(IntPtr sender, SplineModifiedArgs e);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeModified))]
            public static extern void SubscribeModified(IntPtr handleSelf, SplineModifiedHandler handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeModified))]
            public static extern void UnsubscribeModified(IntPtr handleSelf, SplineModifiedHandler handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
        #endregion

        public event SplineModifiedHandler Modified
        {
            add => _Modified += value;
            remove => _Modified -= value;
        }

        public IntPtr NativeHandle
        {
            get;
        }

        public SplineInterpolation Interpolation
        {
            // The enumeration property stores a UInt64, so the value is cast to and from the enum;
            // the constructor sets Type so the property knows which enum it holds.
            get => (SplineInterpolation)InterpolationProperty.Value;
            set => InterpolationProperty.Value = (UInt64)value;
        }

        public SplineExtrapolation Extrapolation
        {
            get => (SplineExtrapolation)ExtrapolationProperty.Value;
            set => ExtrapolationProperty.Value = (UInt64)value;
        }

        public IEnumerable<ISplineKnot> Knots
        {
            get
            {
                // Lazy iterator: the list is read again on each enumeration, and entities that are
                // not ISplineKnot are skipped without notice.
                foreach (var entity in KnotList)
                {
                    if (entity is ISplineKnot knot)
                        yield return knot;
                }
            }
        }

        public IPropertyEnumeration InterpolationProperty
        {
            get;
        }

        public IPropertyEnumeration ExtrapolationProperty
        {
            get;
        }

        public IEntityList KnotList
        {
            get;
        }

        private void SubscribeNativeEvents()
        {
            // The lambda captures this, so the callback raises Modified on the wrapper that
            // subscribed; with no managed listeners the null-conditional call does nothing.
            _NativeModified = (IntPtr s, Native.SplineModifiedArgs e) =>
            {
                var args = new SplineModifiedArgs(
                    e.ParameterMin, e.ParameterMax, e.KnotCount);

                _Modified?.Invoke(this, args);
            };

            // The delegate stays in _NativeModified so it remains reachable while native code may
            // call it, and so unsubscribing can pass back the identical instance.
            Native.SubscribeModified(NativeHandle, _NativeModified);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeModified(NativeHandle, _NativeModified);
            _NativeModified = null;
        }

        public Spline(IntPtr nativeHandle) : 
            base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();

            // Features are found by the C# property names, so renaming Interpolation,
            // Extrapolation or Knots changes the keys searched for.
            InterpolationProperty = this.FindFeature<PropertyEnumeration>(
                nameof(Interpolation));

            InterpolationProperty.Type = typeof(SplineInterpolation);

            ExtrapolationProperty = this.FindFeature<PropertyEnumeration>(
                nameof(Extrapolation));

            ExtrapolationProperty.Type = typeof(SplineExtrapolation);

            KnotList = this.FindFeature<EntityList>(nameof(Knots));
        }

        protected override void OnReleaseHandle()
        {
            // The base release runs first; only then is the native callback detached and the
            // delegate reference dropped.
            base.OnReleaseHandle();
            UnsubscribeNativeEvents();
        }

        private Main.Data.SplineModifiedHandler _Modified;
        private Native.SplineModifiedHandler _NativeModified;
    }
}
