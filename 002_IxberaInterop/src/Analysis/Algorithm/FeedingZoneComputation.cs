/*
 * Drives a native feeding zone computation through an Entity whose inputs and results live in
 * named native properties. The constructor looks up each property by name once. The typed C#
 * properties then read them through casts, and write them for the two input fields. Native calls
 * edit the hotspot set and the cast part id set. StartComputation wraps the native computation
 * procedure in a ParallelTask and starts it. Results are exposed only through getters and
 * GetFeedingZoneVolume. These are the feeding zone and arrival time fields, the cast part volume,
 * the zone count and the last error.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
    /// <summary>
    /// Feeding zone computation
    /// </summary>
    public class FeedingZoneComputation : Entity, IFeedingZoneComputation
    {
        /// <summary>
        /// Gets the native handle of this instance which can be passed to a native method call.
        /// </summary>
        public IntPtr NativeHandle { get; }
        
        public IDenseScalarField<double> FieldModulus 
        {
            // The "as" cast returns null, instead of throwing, when the property is empty or holds
            // an entity of another type.
            get => FieldModulusProperty.Value as IDenseScalarField<double>;
            // Stores the field entity in the native property. Nothing is checked here.
            set => FieldModulusProperty.Value = value;
            
        }
        public IDenseDataField<UniqueId> FieldSubdomains 
        {
            get => FieldSubdomainsProperty.Value as IDenseDataField<UniqueId>;
            set => FieldSubdomainsProperty.Value = value;
            
        }
        /// <summary>
        /// Has no setter. Its value can only be changed through FieldFeedingZonesProperty or on the
        /// native side.
        /// </summary>
        public IDenseScalarField<UInt64> FieldFeedingZones 
        {
            get => FieldFeedingZonesProperty.Value as IDenseScalarField<UInt64>;
        }
        public IDenseScalarField<double> FieldArrivalTime 
        {
            // Returns null when the stored entity is not a double scalar field.
            get => FieldArrivalTimeProperty.Value as IDenseScalarField<double>;
        }
        public double CastPartVolume 
        {
            // Returns the raw double held by the real property, with no conversion.
            get => CastPartVolumeProperty.Value;
        }
        public UInt64 FeedingZoneCount 
        {
            // Returns the natural property's value as an unsigned 64-bit count.
            get => FeedingZoneCountProperty.Value;
        }
        public string LastError 
        {
            // Reads the native string property. Its content is set outside this class.
            get => LastErrorProperty.Value;
        }
        
        #region Functions
        
        /// <summary>
        /// Adds the hotspot at the specified grid position
        /// </summary>
        public void AddHotspot(Natural3 gridPosition)
        {
            // The grid position goes to the native object by value. Duplicate positions and
            // positions outside the grid are handled natively.
            Native.AddHotspot(NativeHandle, gridPosition);
        }

        /// <summary>
        /// Removes the hotspot at the specified grid position
        /// </summary>
        public void RemoveHotspot(Natural3 gridPosition)
        {
            Native.RemoveHotspot(NativeHandle, gridPosition);
        }

        /// <summary>
        /// Clears the set of hotspots
        /// </summary>
        public void ClearHotspots()
        {
            // Empties the native hotspot set in one call. The cast part ids are not affected.
            Native.ClearHotspots(NativeHandle);
        }

        /// <summary>
        /// Adds the casting part id
        /// </summary>
        public void AddCastPartId(UniqueId id)
        {
            // The id goes to the native set unchanged. Duplicate ids are handled natively.
            Native.AddCastPartId(NativeHandle, id);
        }

        /// <summary>
        /// Removes the casting part id
        /// </summary>
        public void RemoveCastPartId(UniqueId id)
        {
            Native.RemoveCastPartId(NativeHandle, id);
        }

        /// <summary>
        /// Clears the set of casting part ids
        /// </summary>
        public void ClearCastPartIds()
        {
            // Clears only the cast part ids. Hotspots stay as they are.
            Native.ClearCastPartIds(NativeHandle);
        }

        /// <summary>
        /// Gets the casting part volume associated with the specified feeding zone index
        /// </summary>
        public double GetFeedingZoneVolume(UInt64 feedingZoneIndex)
        {
            // The index is passed straight to native code, so range checking happens there.
            return Native.GetFeedingZoneVolume(NativeHandle, feedingZoneIndex);
        }

        /// <summary>
        /// Starts asynchronous execution of the computation
        /// </summary>
        public ITask StartComputation()
        {
            // Each start gets a new TaskInfo, so separate runs never share a native task context.
            var nativeContext = new TaskInfo();
            
            var task = new ParallelTask(Format.Caption("StartComputation"), nativeContext, info =>
            {
                // Runs the native computation procedure on this instance's handle, using the
                // context created above.
                Native.ComputationProcedure(NativeHandle, nativeContext.NativeHandle);
            });
            // Unlike Execute in DualMarchingCubes and DualScanline, this starts the task before
            // returning it.
            task.Execute();
            return task;
        }
        #endregion
        /// <summary>
        /// Each of these property handles is assigned once in the handle constructor and never
        /// replaced.
        /// </summary>
        public IPropertyEntity FieldModulusProperty { get; }
        public IPropertyEntity FieldSubdomainsProperty { get; }
        public IPropertyEntity FieldFeedingZonesProperty { get; }
        public IPropertyEntity FieldArrivalTimeProperty { get; }
        public IPropertyReal CastPartVolumeProperty { get; }
        public IPropertyNatural FeedingZoneCountProperty { get; }
        public IPropertyString LastErrorProperty { get; }
        
        /// <summary>
        /// Creates a <see cref="FeedingZoneComputation"/> instance.
        /// </summary>
        public FeedingZoneComputation() 
            : this(Native.Instantiate_A())
        {
        }
        
        /// <summary>
        /// Creates a <see cref="FeedingZoneComputation"/> instance.
        /// </summary>
        public FeedingZoneComputation(UniqueId id) : this(Native.Instantiate_B(id))
        {
        }
        
        /// <summary>
        /// Internal constructor with native handle parameter.
        /// </summary>
        public FeedingZoneComputation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // The property lookups below run after the base constructor has bound the upcast
            // handle. The name strings must match the native feature names exactly.
            NativeHandle = nativeHandle;
            FieldModulusProperty = FindFeature<PropertyEntity>("FieldModulus");
            FieldSubdomainsProperty = FindFeature<PropertyEntity>("FieldSubdomains");
            FieldFeedingZonesProperty = FindFeature<PropertyEntity>("FieldFeedingZones");
            FieldArrivalTimeProperty = FindFeature<PropertyEntity>("FieldArrivalTime");
            CastPartVolumeProperty = FindFeature<PropertyReal>("CastPartVolume");
            FeedingZoneCountProperty = FindFeature<PropertyNatural>("FeedingZoneCount");
            LastErrorProperty = FindFeature<PropertyString>("LastError");
        }
        
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Analysis_Algorithm_FeedingZoneComputation_";
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "AddHotspot")]
            public static extern void AddHotspot(IntPtr handleSelf, Natural3 gridPosition);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "RemoveHotspot")]
            public static extern void RemoveHotspot(IntPtr handleSelf, Natural3 gridPosition);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "ClearHotspots")]
            public static extern void ClearHotspots(IntPtr handleSelf);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "AddCastPartId")]
            public static extern void AddCastPartId(IntPtr handleSelf, UniqueId id);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "RemoveCastPartId")]
            public static extern void RemoveCastPartId(IntPtr handleSelf, UniqueId id);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "ClearCastPartIds")]
            public static extern void ClearCastPartIds(IntPtr handleSelf);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "GetFeedingZoneVolume")]
            public static extern double GetFeedingZoneVolume(IntPtr handleSelf, UInt64 feedingZoneIndex);
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "ComputationProcedure")]
            public static extern void ComputationProcedure(IntPtr handleSelf, IntPtr handleTaskInfo);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
