/*
 * Moves strings across the native boundary as zero-terminated UTF-8. The setters encode the value
 * into a temporary unmanaged buffer, pass its pointer to a native setter and free it once the
 * setter returns, so native code has to copy the text during the call. A null string is passed as
 * a zero pointer. FromNativeUTF8 measures the string up to its terminator and decodes the bytes
 * before it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixbera.Interop.Common
{
    public static class StringHelper
    {
        public delegate IntPtr NativeStringGetter(IntPtr nativeHandle);
        public delegate void NativeStringSetter(IntPtr nativeHandle, IntPtr stringPointer);
        public delegate ReturnType NativeStringSetter<ReturnType>(IntPtr nativeHandle, IntPtr stringPointer);

        public static ReturnType SetNativeUTF8<ReturnType>(NativeStringSetter<ReturnType> setter, IntPtr nativeHandle, string value)
        {
            if (value == null) return setter(nativeHandle, IntPtr.Zero);

            // The appended '\0' supplies the terminator; for "hé" this gives four bytes, because é
            // takes two bytes in UTF-8.
            byte[] encodedString = Encoding.UTF8.GetBytes(value + '\0');
            var stringBuffer = Marshal.AllocHGlobal(encodedString.Length);
            Marshal.Copy(encodedString, 0, stringBuffer, encodedString.Length);
            var result = setter(nativeHandle, stringBuffer);
            Marshal.FreeHGlobal(stringBuffer);
            return result;
        }
        public static void SetNativeUTF8(NativeStringSetter setter, IntPtr nativeHandle, string value)
        {
            if (value == null)
            {
                setter(nativeHandle, IntPtr.Zero);
                return;
            }

            byte[] encodedString = Encoding.UTF8.GetBytes(value + '\0');
            var stringBuffer = Marshal.AllocHGlobal(encodedString.Length);
            Marshal.Copy(encodedString, 0, stringBuffer, encodedString.Length);
            setter(nativeHandle, stringBuffer);
            Marshal.FreeHGlobal(stringBuffer);
        }

        public static string GetNativeUTF8(NativeStringGetter getter, IntPtr nativeHandle)
        {
            return FromNativeUTF8(getter(nativeHandle));
        }

        public static string FromNativeUTF8(IntPtr stringPointer)
        {
            // FindLength counts the terminator, so for "abc" it returns 4 and three bytes are
            // copied; an empty native string gives 1 and decodes to "".
            int length = FindLength(stringPointer);
            byte[] bytes = new byte[length - 1];
            Marshal.Copy(stringPointer, bytes, 0, length - 1);
            return Encoding.UTF8.GetString(bytes);
        }

        private static unsafe int FindLength(IntPtr nativeStringPtr)
        {
            var stringPtr = (byte*)nativeStringPtr.ToPointer();
            int count = 0;
            while (*stringPtr != 0) { stringPtr++; count++; }
            return count + 1;
        }
    }
}
