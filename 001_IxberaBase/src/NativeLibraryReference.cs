/*
 * Loads a native library by path or name when constructed and turns its exported functions into
 * managed delegates on request. Construction either leaves a loaded module handle in place or
 * throws, so GetDelegate can look functions up without checking whether loading worked.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Text;

namespace Ixbera.Base
{
    public class NativeLibraryReference
    {
        private string _Location;
        /// <summary>
        /// Handle returned by LoadLibrary. It is set only in the constructor, which throws when the
        /// handle is zero.
        /// </summary>
        private IntPtr _ModuleHandle;

        /// <summary>
        /// Win32API
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "AddDllDirectory", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr _Kernel_AddDllDirectory(string newDirectory);

        /// <summary>
        /// Win32API
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetDefaultDllDirectories", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool _Kernel_SetDefaultDllDirectories(int directoryFlags);

        /// <summary>
        /// Win32API
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr _Kernel_LoadLibrary(string libraryFilename);

        /// <summary>
        /// Win32API
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern IntPtr _Kernel_GetProcAddress(IntPtr moduleHandle, string procedureName);

        /// <summary>
        /// Win32API
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool _Kernel_FreeLibrary(IntPtr moduleHandle);

        public string Location => _Location;

        /// <summary>
        /// DelegateType must be a delegate whose signature matches the export named by
        /// functionName. The name is passed as an ANSI string, which is the form GetProcAddress
        /// takes.
        /// </summary>
        public void GetDelegate<DelegateType>(out DelegateType delegateInstance, string functionName)
        {
            IntPtr functionPtr = _Kernel_GetProcAddress(_ModuleHandle, functionName);
            delegateInstance = Marshal.GetDelegateForFunctionPointer<DelegateType>(functionPtr);
        }

        public NativeLibraryReference(string location)
        {
            _Location = location;
            _ModuleHandle = _Kernel_LoadLibrary(location);

            if (_ModuleHandle == IntPtr.Zero)
            {
                // Read straight after the failing call. SetLastError on the import keeps the Win32
                // error code available here before another call can overwrite it.
                int error = Marshal.GetLastWin32Error();
                throw new Exception($"Unable to load native library {Format.Quote(location, null)} (error code {error}).");
            }
        }
    }
}
