/*
 * Gives the native library managed implementations for three jobs: getting the current time,
 * building a Timestamp from date and time parts, and formatting a Timestamp as a long string. The
 * static constructor wraps these in delegates, keeps them in static fields and passes them to the
 * native InitializeType in one call.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;

namespace Ixbera.Interop.Common
{
    public static class TimestampHelper
    {
        private const string LibraryName = "Ixbera.Common.dll";
        private const string TypeName = "Ixbera_Common_Timestamp_";
        delegate Timestamp FunctionVoidToTimestamp();
        delegate Timestamp FunctionStructureToTimestamp(UInt64 year, UInt64 month, UInt64 day, UInt64 hour, UInt64 minute, UInt64 second);
        delegate string FunctionTimestampToString(Timestamp value);

        private static FunctionVoidToTimestamp _callbackGetNow;
        private static FunctionStructureToTimestamp _callbackCreateFromStructure;
        private static FunctionTimestampToString _callbackConvertToDefaultStringFormat;

        static TimestampHelper()
        {
            _callbackGetNow = () => { return Timestamp.Now; };
            _callbackCreateFromStructure = Timestamp.CreateFromStructure;
            _callbackConvertToDefaultStringFormat = (x) => { return x.ToLongStringFormat(); };
            // The fields keep the delegates reachable while native code may call through them, and
            // the argument order must match the native parameter order.
            Native.InitializeType(_callbackGetNow, _callbackCreateFromStructure, _callbackConvertToDefaultStringFormat);
        }

        private static class Native
        {
            [DllImport(LibraryName, EntryPoint = TypeName + "InitializeType")]
            public static extern void InitializeType(
                FunctionVoidToTimestamp callbackGetNow,
                FunctionStructureToTimestamp callbackCreateFromStructure,
                FunctionTimestampToString callbackConvertToDefaultStringFormat);
        }
    }
}
