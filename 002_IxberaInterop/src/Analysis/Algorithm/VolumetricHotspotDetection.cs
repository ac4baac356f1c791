/*
 * Wraps a native hotspot detection entity that is configured through properties and a set of
 * domain ids, run as a task, and then queried for hotspots by index. The constructor looks up each
 * property object by the name of its C# counterpart. Every accessor then goes through the object
 * found there rather than through a field of its own. Domain id changes go straight to native
 * calls, and StartComputation runs the native procedure. DomainVolume, HotspotCount and LastError
 * expose getters only.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Threading;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Real = System.Double;

namespace Ixbera.Interop.Analysis.Algorithm
{
    /// <summary>
    /// Derives from Entity rather than SharedObject; FindFeature, used in the constructor, comes
    /// through that base.
    /// </summary>
    public sealed class VolumetricHotspotDetection : Entity, IVolumetricHotspotDetection
    {
        #region Native

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Analysis_Algorithm_VolumetricHotspotDetection_";

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "AddDomainId")]
            internal static extern void AddDomainId(IntPtr handleSelf, UniqueId id);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "RemoveDomainId")]
            internal static extern void RemoveDomainId(IntPtr handleSelf, UniqueId id);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "ClearDomainIds")]
            internal static extern void ClearDomainIds(IntPtr handleSelf);

            /// <summary>
            /// The Natural3 is returned by value across the boundary, so its managed layout must
            /// match the native type.
            /// </summary>
            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "GetHotspot")]
            internal static extern Natural3 GetHotspot(IntPtr handleSelf, UInt64 hotspotIndex);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "GetHotspotSegmentVolume")]
            internal static extern Real GetHotspotSegmentVolume(IntPtr handleSelf, UInt64 hotspotIndex);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "ComputationProcedure")]
            internal static extern void ComputationProcedure(IntPtr handleSelf, IntPtr handleTaskInfo);

            /// <summary>
            /// Instantiate_A takes no arguments and Instantiate_B takes an id. Each public
            /// constructor picks one according to its own signature.
            /// </summary>
            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "Instantiate_A")]
            internal static extern IntPtr Instantiate_A();

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "Instantiate_B")]
            internal static extern IntPtr Instantiate_B(UniqueId id);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        public VolumetricHotspotDetection() : this(Native.Instantiate_A())
        {
        }

        public VolumetricHotspotDetection(UniqueId id) : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// Runs after either native instantiation. The seven property lookups happen once, here,
        /// and their results are stored in the public fields that every accessor below reads.
        /// nameof ties each lookup to the C# property name, so renaming a property changes the
        /// feature name searched for on the native entity.
        /// </summary>
        public VolumetricHotspotDetection(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            FieldModulusProperty = FindFeature<PropertyEntity>(nameof(FieldModulus));
            FieldDomainsProperty = FindFeature<PropertyEntity>(nameof(FieldDomains));
            FieldHotspotSegmentsProperty = FindFeature<PropertyEntity>(nameof(FieldHotspotSegments));
            DomainVolumeProperty = FindFeature<PropertyReal>(nameof(DomainVolume));
            HotspotCountProperty = FindFeature<PropertyNatural>(nameof(HotspotCount));
            PersistenceThresholdProperty = FindFeature<PropertyReal>(nameof(PersistenceThreshold));
            LastErrorProperty = FindFeature<PropertyString>(nameof(LastError));
        }

        #endregion

        #region Overrides

        public new IntPtr NativeHandle { get; }

        #region Property: FieldModulus

        /// <summary>
        /// Public and assignable, so replacing this field redirects FieldModulus to another
        /// property object.
        /// </summary>
        public IPropertyEntity FieldModulusProperty;

        /// <summary>
        /// Because of the as cast, the getter yields null when the stored entity is not a
        /// double-valued dense scalar field. The setter casts to IEntity: a non-null value that
        /// does not implement it throws InvalidCastException, and null passes through.
        /// </summary>
        public IDenseScalarField<Real> FieldModulus
        {
            get { return (FieldModulusProperty.Value as IDenseScalarField<Real>); }
            set { FieldModulusProperty.Value = (IEntity)value; }
        }

        #endregion

        #region Property: FieldDomains

        public IPropertyEntity FieldDomainsProperty;

        /// <summary>
        /// Same pattern as FieldModulus with UniqueId data: a stored entity of another field type
        /// reads back as null.
        /// </summary>
        public IDenseDataField<UniqueId> FieldDomains
        {
            get { return (FieldDomainsProperty.Value as IDenseDataField<UniqueId>); }
            set { FieldDomainsProperty.Value = (IEntity)value; }
        }

        #endregion

        #region Property: FieldHotspotSegments

        public IPropertyEntity FieldHotspotSegmentsProperty;

        /// <summary>
        /// Expects a UInt64 scalar field. A field stored with another element type, such as double,
        /// reads back as null here.
        /// </summary>
        public IDenseScalarField<UInt64> FieldHotspotSegments
        {
            get { return (FieldHotspotSegmentsProperty.Value as IDenseScalarField<UInt64>); }
            set { FieldHotspotSegmentsProperty.Value = (IEntity)value; }
        }

        #endregion

        #region Property: DomainVolume

        public IPropertyReal DomainVolumeProperty;

        /// <summary>
        /// Read-only here; each access returns what the PropertyReal found at construction holds at
        /// that moment.
        /// </summary>
        public Real DomainVolume
        {
            get { return (DomainVolumeProperty.Value); }
        }

        #endregion

        #region Property: HotspotCount

        public IPropertyNatural HotspotCountProperty;

        /// <summary>
        /// No setter is exposed. The count is read from the PropertyNatural on every access.
        /// </summary>
        public UInt64 HotspotCount
        {
            get { return (HotspotCountProperty.Value); }
        }

        #endregion

        #region Property: PersistenceThreshold

        public IPropertyReal PersistenceThresholdProperty;

        /// <summary>
        /// The only plain-value property with a setter. The value is written straight to the
        /// property object with no range check in managed code.
        /// </summary>
        public Real PersistenceThreshold
        {
            get { return (PersistenceThresholdProperty.Value); }
            set { PersistenceThresholdProperty.Value = value; }
        }

        #endregion

        #region Property: LastError

        public IPropertyString LastErrorProperty;

        /// <summary>
        /// Read-only; the string is taken from the PropertyString on every access.
        /// </summary>
        public String LastError
        {
            get { return (LastErrorProperty.Value); }
        }

        #endregion

        #region Api Method: AddDomainId

        /// <summary>
        /// No duplicate or presence check is made in managed code; the id is forwarded as is.
        /// </summary>
        public void AddDomainId(UniqueId id)
        {
            Native.AddDomainId(NativeHandle, id);
        }

        #endregion

        #region Api Method: RemoveDomainId

        public void RemoveDomainId(UniqueId id)
        {
            Native.RemoveDomainId(NativeHandle, id);
        }

        #endregion

        #region Api Method: ClearDomainIds

        /// <summary>
        /// Clears through a single native call. This class keeps no managed list of ids that would
        /// need to stay in sync.
        /// </summary>
        public void ClearDomainIds()
        {
            Native.ClearDomainIds(NativeHandle);
        }

        #endregion

        #region Api Method: GetHotspot

        /// <summary>
        /// hotspotIndex is passed unchanged with no bounds check here, and the result is copied
        /// back as a Natural3 value.
        /// </summary>
        public Natural3 GetHotspot(UInt64 hotspotIndex)
        {
            return (Native.GetHotspot(NativeHandle, hotspotIndex));
        }

        #endregion

        #region Api Method: GetHotspotSegmentVolume

        /// <summary>
        /// Takes the same kind of index as GetHotspot, unchecked, and returns the double produced
        /// by the native call.
        /// </summary>
        public Real GetHotspotSegmentVolume(UInt64 hotspotIndex)
        {
            return (Native.GetHotspotSegmentVolume(NativeHandle, hotspotIndex));
        }

        #endregion

        #region Api Method: StartComputation

        /// <summary>
        /// Unlike the Execute methods of the other wrappers, this calls ta.Execute before
        /// returning, so callers receive a task that has already been executed once.
        /// </summary>
        public ITask StartComputation()
        {
            var ti = new TaskInfo();

            var ta = new ParallelTask(Format.Caption("VolumetricHotspotDetection"), ti, info =>
            {
                Native.ComputationProcedure(NativeHandle, ti.NativeHandle);
            });

            ta.Execute();
            return (ta);
        }

        #endregion

        #endregion
    }
}
