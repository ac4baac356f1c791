/*
 * Wraps a native object from Ixbera.Common.dll. Each public method forwards the stored handle to a
 * P/Invoke entry point named by the NativeType prefix plus the method name. The parameterless
 * constructor asks the native side to create the instance. Both constructors give the base class
 * an upcast handle while keeping the original one for these calls.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;

namespace Ixbera.Interop.Common
{
    public class ExportSample : SharedObject
    {
        #region Native Methods

        /// <summary>
        /// Both are compile-time constants, so DllImport can join them into each entry point name,
        /// such as the prefix followed by StoreSomeNumber.
        /// </summary>
        const string NativeLibrary = "Ixbera.Common.dll";
        const string NativeType = "Ixbera_Common_ExportSample_";

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "StoreSomeNumber")]
            public static extern void StoreSomeNumber(
                IntPtr nativeHandle,
                UInt64 value
            );
            
            [DllImport(NativeLibrary, EntryPoint = NativeType + "PrintStoredNumbers")]
            public static extern void PrintStoredNumbers(
                IntPtr nativeHandle
            );
            
            [DllImport(NativeLibrary, EntryPoint = NativeType + "PassBuiltinTypesByValue")]
            public static extern void PassBuiltinTypesByValue(
                IntPtr nativeHandle,
                bool boolValue,
                int intValue,
                float floatValue
            );

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(
                IntPtr nativeHandle
            );
        }

        #endregion

        private readonly IntPtr _nativeHandle;
        public IntPtr NativeHandle => _nativeHandle;

        public void Test()
        {
            Log.Report("Starting native interop test...");
            // Sends fixed sample values through the by-value marshalling path after logging the
            // start.
            PassBuiltinTypesByValue(true, 2019, 3.14159f);
        }

        public void StoreSomeNumber(UInt64 value)
        {
            Native.StoreSomeNumber(NativeHandle, value);
        }
        
        public void PrintStoredNumbers()
        {
            Native.PrintStoredNumbers(NativeHandle);
        }
        
        public void PassBuiltinTypesByValue(bool boolValue, int intValue, float floatValue)
        {
            Native.PassBuiltinTypesByValue(NativeHandle, boolValue, intValue, floatValue);
        }

        public ExportSample() : this(Native.Instantiate()) { }

        /// <summary>
        /// Two handles are kept: SharedObject receives what Upcast returns, while _nativeHandle
        /// keeps the handle given here, and every Native call in this class is passed that one.
        /// </summary>
        public ExportSample(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }
    }
}
