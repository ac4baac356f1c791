/*
 * Wraps a native license dongle as a license provider. The device id, pass code and handle, the
 * time and validity checks, and the renewal exchange (a request string out and a code string in)
 * are each a single call into the native library. An instance is built either around a new native
 * instance or around an existing handle. The static constructor registers a factory under the name
 * LicenseDongle, so the shared type registry can wrap dongle handles.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Main.Protection;

//: closed namespace
namespace Ixbera.Interop.Common.Protection
{
public sealed class LicenseDongle : LicenseProvider,
                                   global::Ixbera.Main.Protection.ILicenseDongle
{
	private static class Native
{
    /// <summary>
    /// Every entry point is this prefix plus the member name, so CheckValidity binds to the prefix
    /// followed by CheckValidity.
    /// </summary>
    public const string TypePrefix = "Ixbera_Common_Protection_LicenseDongle_";

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDeviceHandle")]  public static extern
		ulong GetDeviceHandle( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDeviceId")]  public static extern
		UniqueId GetDeviceId( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetDeviceId")]  public static extern
		void SetDeviceId( System.IntPtr handleSelf, UniqueId value );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDevicePassCode")]  public static extern
		UniqueId GetDevicePassCode( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetDevicePassCode")]  public static extern
		void SetDevicePassCode( System.IntPtr handleSelf, UniqueId value );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CheckCurrentTime")]  public static extern
		Timestamp CheckCurrentTime( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CheckExpiryTime")]  public static extern
		Timestamp CheckExpiryTime( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CheckValidity")]  public static extern
		Logical CheckValidity( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "FindDeviceHandle")]  public static extern
		void FindDeviceHandle( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CreateRenewalRequest")]  public static extern
		System.IntPtr CreateRenewalRequest( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "ApplyRenewalCode")]  public static extern
		Logical ApplyRenewalCode( System.IntPtr handleSelf, System.IntPtr code );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]  public static extern
		System.IntPtr Instantiate();

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]  public static extern
		System.IntPtr Upcast( System.IntPtr handleSelf );
}

    /// <summary>
    /// Dongle-level handle used by every call in this class. It hides the provider's property of
    /// the same name, which holds the handle one upcast higher.
    /// </summary>
    public System.IntPtr NativeHandle { get; private set; }


    public ulong
    DeviceHandle
    {
        // Read from native code on each access; nothing is cached here.
        get { return Native.GetDeviceHandle( NativeHandle ); }
    }


    public UniqueId
    DeviceId
    {
        get { return Native.GetDeviceId( NativeHandle ); }
        // Setters write straight through to the native object, and the getters return whatever the
        // native side holds at that moment.
        set {        Native.SetDeviceId( NativeHandle, value ); }
    }


    public UniqueId
    DevicePassCode
    {
        get { return Native.GetDevicePassCode( NativeHandle ); }
        set {        Native.SetDevicePassCode( NativeHandle, value ); }
    }


//: override (Ixbera.Main.Protection.ILicenseDongle)

    public Timestamp
    CheckCurrentTime()
    {
        return Native.CheckCurrentTime( NativeHandle );
    }


    public Timestamp
    CheckExpiryTime()
    {
        return Native.CheckExpiryTime( NativeHandle );
    }


    public bool
    CheckValidity()
    {
        // The native Logical value is mapped to bool by Conversion.ToBoolean.
        return Conversion.ToBoolean( Native.CheckValidity( NativeHandle ) );
    }


    public void
    FindDeviceHandle()
    {
        Native.FindDeviceHandle( NativeHandle );
    }


    public string
    CreateRenewalRequest()
    {
        // StringHelper receives the native function and the handle, and returns the UTF-8 text
        // from that call as a managed string.
        return StringHelper.GetNativeUTF8(
            Native.CreateRenewalRequest, NativeHandle );
    }


    public bool
    ApplyRenewalCode( string code )
    {
        // StringHelper passes the code string to the native call as UTF-8 and returns its Logical
        // result, which is then converted to bool.
        return Conversion.ToBoolean( StringHelper.SetNativeUTF8<Logical>(
            Native.ApplyRenewalCode, NativeHandle, code ) );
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


    /// <summary>
    /// Factory registered in the static constructor. It wraps an existing handle and creates no new
    /// native instance.
    /// </summary>
    private static SharedObject
    Create( System.IntPtr nativeHandle )
    {
        return new LicenseDongle( nativeHandle );
    }


//: public

    public
    LicenseDongle()
        : this( Native.Instantiate() )
    {
    }


    /// <summary>
    /// Native.Upcast turns the dongle handle into a provider handle for LicenseProvider, which
    /// upcasts once more for SharedObject. NativeHandle is set only after both base constructors
    /// have run.
    /// </summary>
    public
    LicenseDongle( System.IntPtr nativeHandle )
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

    static LicenseDongle()
    {
        // Runs once, before the type is first used, making Create available in the registry under
        // the name LicenseDongle.
        SharedTypeRegistry.RegisterFactory( "LicenseDongle", Create );
    }
};


} // namespace Ixbera.Interop.Common.Protection
