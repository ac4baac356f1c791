/*
 * Routes log messages raised inside the native common library into the managed Base.Log. The
 * static constructor builds one delegate per severity and stores it in a static field.
 * InstallPipes hands those delegates to the native setters and UninstallPipes clears them, so
 * InstallPipes has to be called before native messages can arrive here. Each handler receives a
 * pointer to a UTF-8 string, decodes it with StringHelper.FromNativeUTF8 and forwards the text at
 * the matching severity.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common
{

    public static class LogHelper
    {
        private const string LibraryName = "Ixbera.Common.dll";
        private const string TypeName = "Ixbera_Common_Log";
        delegate void ActionString(IntPtr message);
        /// <summary>
        /// The delegates live in static fields so they stay reachable, and are not collected, while
        /// native code holds function pointers made from them between InstallPipes and
        /// UninstallPipes.
        /// </summary>
        private static ActionString _callbackDebugPipe;
        private static ActionString _callbackReportPipe;
        private static ActionString _callbackWarningPipe;
        private static ActionString _callbackFailurePipe;

        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_SetDebugPipe")]
        private static extern void SetDebugPipe(ActionString callback);
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_UnsetDebugPipe")]
        private static extern void UnsetDebugPipe();
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_SetReportPipe")]
        private static extern void SetReportPipe(ActionString callback);
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_UnsetReportPipe")]
        private static extern void UnsetReportPipe();
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_SetWarningPipe")]
        private static extern void SetWarningPipe(ActionString callback);
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_UnsetWarningPipe")]
        private static extern void UnsetWarningPipe();
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_SetFailurePipe")]
        private static extern void SetFailurePipe(ActionString callback);
        [DllImport(LibraryName, EntryPoint = "Ixbera_Common_Log_UnsetFailurePipe")]
        private static extern void UnsetFailurePipe();

        /// <summary>
        /// Runs before any static member is used, so InstallPipes never passes a null delegate.
        /// </summary>
        static LogHelper()
        {
            _callbackDebugPipe = new ActionString(Debug);
            _callbackReportPipe = new ActionString(Report);
            _callbackWarningPipe = new ActionString(Warning);
            _callbackFailurePipe = new ActionString(Failure);
        }

        public static void InstallPipes()
        {
            SetDebugPipe(_callbackDebugPipe);
            SetReportPipe(_callbackReportPipe);
            SetWarningPipe(_callbackWarningPipe);
            SetFailurePipe(_callbackFailurePipe);
        }
        public static void UninstallPipes()
        {
            UnsetDebugPipe();
            UnsetReportPipe();
            UnsetWarningPipe();
            UnsetFailurePipe();
        }

        private static void Debug(IntPtr message) { }
        /// <summary>
        /// The pointer must reference a zero-terminated UTF-8 string, because FromNativeUTF8 reads
        /// up to that terminator during the call.
        /// </summary>
        private static void Report(IntPtr message) { Base.Log.Report(StringHelper.FromNativeUTF8(message)); }
        private static void Warning(IntPtr message) { Base.Log.Warning(StringHelper.FromNativeUTF8(message)); }
        private static void Failure(IntPtr message) { Base.Log.Failure(StringHelper.FromNativeUTF8(message)); }
    }
}
