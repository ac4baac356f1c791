/*
 * Base for license providers: it holds the provider-level native handle and maps session control,
 * the availability check and the static current provider onto the native library. The current
 * provider and the session come back from native code as raw handles. SharedObject.NativeToManaged
 * turns them into managed objects, which are then cast to the expected interface. Derived classes
 * upcast their own handle before calling this constructor, which upcasts again for SharedObject.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Main.Protection;

//: closed namespace
namespace Ixbera.Interop.Common.Protection
{
public abstract class LicenseProvider : SharedObject,
                                       global::Ixbera.Main.Protection.ILicenseProvider
{
	private static class Native
{
    public const string TypePrefix = "Ixbera_Common_Protection_LicenseProvider_";

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetCurrent")]  public static extern
		System.IntPtr GetCurrent();

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetCurrent")]  public static extern
		void SetCurrent( System.IntPtr handleValue );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetSession")]  public static extern
		System.IntPtr GetSession( System.IntPtr handleValue );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "BeginSession")]  public static extern
		void BeginSession( System.IntPtr handleValue );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "EndSession")]  public static extern
		void EndSession( System.IntPtr handleValue );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UpdateSession")]  public static extern
		void UpdateSession( System.IntPtr handleValue );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CheckAvailability")]  public static extern
		Logical CheckAvailability( System.IntPtr handleValue );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]  public static extern
		System.IntPtr Upcast( System.IntPtr handleSelf );
}

    public static ILicenseProvider
    Current
    {
        // The as-cast returns null whenever the object NativeToManaged gives back is not an
        // ILicenseProvider.
        get { return SharedObject.NativeToManaged( Native.GetCurrent() ) as ILicenseProvider; }
        // ManagedToNative reduces the managed provider to its native handle before native code
        // stores it.
        set {        Native.SetCurrent( SharedObject.ManagedToNative( value ) ); }
    }

    /// <summary>
    /// Provider-level handle used for this class's own calls; SharedObject receives the further
    /// upcast handle.
    /// </summary>
    public System.IntPtr NativeHandle { get; private set; }


    public ILicenseSession
    Session
    {
        // Follows the same handle-to-wrapper path as Current, and yields null when the result is
        // not an ILicenseSession.
        get { return SharedObject.NativeToManaged( Native.GetSession( NativeHandle ) ) as ILicenseSession; }
    }


    public void
    BeginSession()
    {
        // Begin, update and end each pass only the handle; no session state is kept on the managed
        // side.
        Native.BeginSession( NativeHandle );
    }


    public void
    EndSession()
    {
        Native.EndSession( NativeHandle );
    }


    public void
    UpdateSession()
    {
        Native.UpdateSession( NativeHandle );
    }


    public bool
    CheckAvailability()
    {
        // Native Logical is converted to bool by Conversion.ToBoolean.
        return Conversion.ToBoolean( Native.CheckAvailability( NativeHandle ) );
    }


//: private

    private void
    SubscribeNativeEvents()
    {
    }


    private void
    UnsubscribeNativeEvents()
    {
    }


//: public

    public
    LicenseProvider( System.IntPtr nativeHandle )
        : base( Native.Upcast(nativeHandle) )
    {
        // Stores the provider handle after SharedObject has received the upcast one.
        NativeHandle = nativeHandle;
        SubscribeNativeEvents();
    }


//: override (Ixbera.Interop.Common.SharedObject)

    protected override void
    OnReleaseHandle()
    {
        base.OnReleaseHandle();
        UnsubscribeNativeEvents();
    }
};


} // namespace Ixbera.Interop.Common.Protection
