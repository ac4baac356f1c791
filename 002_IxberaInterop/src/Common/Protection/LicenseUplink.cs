/*
 * Wraps a native license uplink, a license provider whose settings are a user login, a user
 * password and a remote host, each held on the native side as UTF-8 text. Every getter and setter
 * goes through StringHelper with the matching native function, so a read right after a write reads
 * back from native code. Like the dongle, it either creates its own native instance or wraps an
 * existing handle. Its static constructor registers a factory named LicenseUplink with the shared
 * type registry.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Main.Protection;

//: closed namespace
namespace Ixbera.Interop.Common.Protection
{
public sealed class LicenseUplink : LicenseProvider,
                                   global::Ixbera.Main.Protection.ILicenseUplink
{
	private static class Native
{
    public const string TypePrefix = "Ixbera_Common_Protection_LicenseUplink_";

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetUserLogin")]  public static extern
		System.IntPtr GetUserLogin( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetUserLogin")]  public static extern
		void SetUserLogin( System.IntPtr handleSelf, System.IntPtr value );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetUserPassword")]  public static extern
		System.IntPtr GetUserPassword( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetUserPassword")]  public static extern
		void SetUserPassword( System.IntPtr handleSelf, System.IntPtr value );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetRemoteHost")]  public static extern
		System.IntPtr GetRemoteHost( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetRemoteHost")]  public static extern
		void SetRemoteHost( System.IntPtr handleSelf, System.IntPtr value );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]  public static extern
		System.IntPtr Instantiate();

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]  public static extern
		System.IntPtr Upcast( System.IntPtr handleSelf );
}

    /// <summary>
    /// Uplink-level handle used for the string calls. It hides the provider's property of the same
    /// name.
    /// </summary>
    public System.IntPtr NativeHandle { get; private set; }


    public string
    UserLogin
    {
        get { return StringHelper.GetNativeUTF8( Native.GetUserLogin, NativeHandle ); }
        // StringHelper passes the managed string to the native setter as UTF-8.
        set {        StringHelper.SetNativeUTF8( Native.SetUserLogin, NativeHandle, value ); }
    }


    public string
    UserPassword
    {
        get { return StringHelper.GetNativeUTF8( Native.GetUserPassword, NativeHandle ); }
        // Same UTF-8 path as UserLogin in both directions.
        set {        StringHelper.SetNativeUTF8( Native.SetUserPassword, NativeHandle, value ); }
    }


    public string
    RemoteHost
    {
        get { return StringHelper.GetNativeUTF8( Native.GetRemoteHost, NativeHandle ); }
        set {        StringHelper.SetNativeUTF8( Native.SetRemoteHost, NativeHandle, value ); }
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


    private static SharedObject
    Create( System.IntPtr nativeHandle )
    {
        // Wraps an existing handle without creating a native instance.
        return new LicenseUplink( nativeHandle );
    }


//: public

    public
    LicenseUplink()
        : this( Native.Instantiate() )
    {
    }


    /// <summary>
    /// The handle is upcast to a provider handle for the base class, then stored here once the base
    /// constructors finish.
    /// </summary>
    public
    LicenseUplink( System.IntPtr nativeHandle )
        : base( Native.Upcast(nativeHandle) )
    {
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


//: internal

    static LicenseUplink()
    {
        // Runs once, before the type is first used, registering Create under the name
        // LicenseUplink.
        SharedTypeRegistry.RegisterFactory( "LicenseUplink", Create );
    }
};


} // namespace Ixbera.Interop.Common.Protection
