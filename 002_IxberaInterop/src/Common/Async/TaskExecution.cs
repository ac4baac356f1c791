using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Async
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base.Async;
    using Ixbera.Interop.Common.Binding;

    /// <summary>
    /// Tracks progress, status and result of a native task.
    /// </summary>
    public class TaskExecution : Entity, INativeExecution
    {
        #region internal

        /// <summary>
        /// Extern.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Every entry point name is this prefix followed by the operation, so it must match
            /// the exported symbol names in the native library exactly.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Async_TaskExecution_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// Creates the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        private static SharedObject Create(IntPtr nativeHandle)
            => new TaskExecution(nativeHandle);

        /// <summary>
        /// Static constructor.
        /// </summary>
        static TaskExecution()
            => SharedTypeRegistry.RegisterFactory("TaskExecution", Create);

        #endregion

        #region construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TaskExecution()
          : this(Native.Instantiate()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskExecution" /> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        public TaskExecution(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // The derived handle is kept apart from the upcast handle handed to the base, because
            // native calls made for this type expect the underlying handle, not the base one.
            this.NativeHandle = nativeHandle;

            // Features are looked up by name on the native object, so these strings must match the
            // names the native type publishes.
            this.ProgressProperty = this.FindFeature<PropertyReal>("Progress");
            this.ResultProperty = this.FindFeature<PropertyEnumeration>("Result");
            this.StatusProperty = this.FindFeature<PropertyEnumeration>("Status");
        }

        #endregion

        #region public

        /// <summary>
        /// Gets the native handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        public Double Progress
        {
            get { return this.ProgressProperty.Value; }
            set { this.ProgressProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the output.
        /// </summary>
        public Object Output { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public TaskResult Result
        {
            // The enumeration value travels as an unsigned integer; the cast back assumes the
            // native side only stores values that TaskResult defines.
            get { return (TaskResult)this.ResultProperty.Value; }
            // Values are widened to ulong to fit the enumeration property, so TaskResult values
            // must be non-negative to keep the same number.
            set { this.ResultProperty.Value = (ulong)value; }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public TaskStatus Status
        {
            // As with Result, the stored number is cast straight to TaskStatus, and no check is
            // made that it is a defined member.
            get { return (TaskStatus)this.StatusProperty.Value; }
            set { this.StatusProperty.Value = (ulong)value; }
        }

        /// <summary>
        /// Gets the progress property.
        /// </summary>
        public IPropertyReal ProgressProperty { get; }

        /// <summary>
        /// Gets the result property.
        /// </summary>
        public IPropertyEnumeration ResultProperty { get; }

        /// <summary>
        /// Gets the status property.
        /// </summary>
        public IPropertyEnumeration StatusProperty { get; }

        #endregion
    }
}
