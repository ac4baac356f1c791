/*
 * Gives native code two callbacks that convert between hotkey text and hotkey values, so the
 * native library parses and prints hotkeys through the managed Hotkey type. Both callbacks are
 * held in static fields and passed to the native InitializeType call from the static constructor,
 * which runs once before the type is first used.
 */
using System.Runtime.InteropServices;
using Ixbera.Base.Input;

namespace Ixbera.Interop.Common.Input
{

public static class HotkeyHelper
{
    private static class Native
    {
        [DllImport( LibraryName, EntryPoint = TypeName + "InitializeType" )] public static extern
        void
        InitializeType( [MarshalAs(UnmanagedType.FunctionPtr)] FunctionStringToHotkey callbackStringToHotkey,
                        [MarshalAs(UnmanagedType.FunctionPtr)] FunctionHotkeyToString callbackHotkeyToString );
    }

    private const string LibraryName = "Ixbera.Common.dll";
    private const string TypeName    = "Ixbera_Common_Input_Hotkey_";

    /// <summary>
    /// Native code passes a pointer to UTF-8 text and gets back the hotkey's numeric data.
    /// </summary>
    private delegate ulong FunctionStringToHotkey( System.IntPtr name );
    private delegate string FunctionHotkeyToString( Hotkey hotkey );

    /// <summary>
    /// Decodes the UTF-8 pointer into a string, parses it with the Hotkey constructor and returns
    /// its Data value. What happens with unparsable text rests on that constructor.
    /// </summary>
    private static ulong
    StringToHotkey( System.IntPtr ptr )
    {
        string s = StringHelper.FromNativeUTF8( ptr );
        Hotkey hk = new Hotkey( s );
        return hk.Data;
    }

    /// <summary>
    /// The delegate is kept in a static field so that it, and the function pointer native code
    /// holds for it, stay alive; a delegate referenced only from native code can be garbage
    /// collected.
    /// </summary>
    private static FunctionStringToHotkey _CallbackStringToHotkey =
        new FunctionStringToHotkey( StringToHotkey );

    /// <summary>
    /// Formats through Hotkey.ToString, and the marshaller converts the returned string into native
    /// text.
    /// </summary>
    private static FunctionHotkeyToString _CallbackHotkeyToString =
        new FunctionHotkeyToString( x => x.ToString() );

    static
    HotkeyHelper()
    {
        // Static field initializers run before this body, so both delegates already exist when
        // they are handed over.
        Native.InitializeType( _CallbackStringToHotkey, _CallbackHotkeyToString );
    }
}

} // namespace Ixbera.Interop.Common.Input
