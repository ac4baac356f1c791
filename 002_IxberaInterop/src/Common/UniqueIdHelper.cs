/*
 * Registers managed UniqueId routines with the native library so that native code can create
 * identifiers and format them through the managed implementation. The static constructor binds
 * five creation routines and three formatting routines to delegates held in static fields. It then
 * hands all eight to InitializeType in one call.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;

namespace Ixbera.Interop.Common
{
    public static class UniqueIdHelper
    {
        private const string LibraryName = "Ixbera.Common.dll";
        private const string TypeName = "Ixbera_Common_UniqueId_";

        delegate UniqueId FunctionVoidToId();
        delegate UniqueId FunctionIntegerToId(int seed);
        delegate UniqueId FunctionStringToId(string name);
        delegate string FunctionIdToString(UniqueId id);

        /// <summary>
        /// Kept in static fields so each delegate stays reachable for as long as native code may
        /// call it.
        /// </summary>
        private static FunctionVoidToId _callbackCreateFromPRNG;
        private static FunctionVoidToId _callbackCreateFromTime;
        private static FunctionIntegerToId _callbackCreateFromSeed;
        private static FunctionStringToId _callbackCreateFromText;
        private static FunctionStringToId _callbackCreateFromString;

        private static FunctionIdToString _callbackToNumericalFormat;
        private static FunctionIdToString _callbackToCanoncialFormat;
        private static FunctionIdToString _callbackToMicrosoftFormat;

        static UniqueIdHelper()
        {
            _callbackCreateFromPRNG = UniqueId.CreateFromPRNG;
            _callbackCreateFromTime = UniqueId.CreateFromTime;
            _callbackCreateFromSeed = UniqueId.CreateFromSeed;
            _callbackCreateFromText = UniqueId.CreateFromText;
            _callbackCreateFromString = UniqueId.CreateFromString;

            _callbackToNumericalFormat = UniqueId.ConvertToNumericalFormat;
            _callbackToCanoncialFormat = UniqueId.ConvertToCanonicalFormat;
            _callbackToMicrosoftFormat = UniqueId.ConvertToMicrosoftFormat;
            // Several arguments share a delegate type, such as the two string creators and the
            // three formatters, so a swapped order still compiles but sends native calls to the
            // wrong routine; the order here must match the native parameter list.
            Native.InitializeType(
                _callbackCreateFromPRNG,
                _callbackCreateFromTime,
                _callbackCreateFromSeed,
                _callbackCreateFromText,
                _callbackCreateFromString,
                _callbackToNumericalFormat,
                _callbackToCanoncialFormat,
                _callbackToMicrosoftFormat);
        }

        private static class Native
        {
            [DllImport(LibraryName, EntryPoint = TypeName + "InitializeType")]
            public static extern void InitializeType(
                FunctionVoidToId callbackCreateFromPRNG,
                FunctionVoidToId callbackCreateFromTime,
                FunctionIntegerToId callbackCreateFromSeed,
                FunctionStringToId callbackCreateFromText,
                FunctionStringToId callbackCreateFromString,
                FunctionIdToString callbackToNumericalFormat,
                FunctionIdToString callbackToCanoncialFormat,
                FunctionIdToString callbackToMicrosoftFormat);
        }
    }
}
