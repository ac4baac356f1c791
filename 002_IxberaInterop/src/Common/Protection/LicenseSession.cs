/*
 * Read-only wrapper for a native license session. Its ids, tenant name, current, issue and expiry
 * times, feature and usage codes and validity flag are each fetched from native code on every
 * read, with nothing cached. The constructor is private, so instances come only from the Create
 * factory. The static constructor registers that factory with the shared type registry under the
 * name LicenseSession.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Main.Protection;

//: closed namespace
namespace Ixbera.Interop.Common.Protection
{
public sealed class LicenseSession : SharedObject,
                                    global::Ixbera.Main.Protection.ILicenseSession
{
	private static class Native
{
    public const string TypePrefix = "Ixbera_Common_Protection_LicenseSession_";

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetSessionId")]  public static extern
		UniqueId GetSessionId( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetLicenseId")]  public static extern
		UniqueId GetLicenseId( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetTenantName")]  public static extern
		System.IntPtr GetTenantName( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetCurrentTime")]  public static extern
		Timestamp GetCurrentTime( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetIssueTime")]  public static extern
		Timestamp GetIssueTime( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetExpiryTime")]  public static extern
		Timestamp GetExpiryTime( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetProductFeatures")]  public static extern
		ulong GetProductFeatures( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetUsageContext")]  public static extern
		ulong GetUsageContext( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "IsValid")]  public static extern
		Logical IsValid( System.IntPtr handleSelf );

	[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]  public static extern
		System.IntPtr Upcast( System.IntPtr handleSelf );
}

    /// <summary>
    /// Session-level handle; the base constructor received its upcast form.
    /// </summary>
    public System.IntPtr NativeHandle { get; private set; }


    public UniqueId
    SessionId
    {
        get { return Native.GetSessionId( NativeHandle ); }
    }


    public UniqueId
    LicenseId
    {
        get { return Native.GetLicenseId( NativeHandle ); }
    }


    public string
    TenantName
    {
        // The tenant name comes back as UTF-8, and StringHelper turns it into a managed string.
        get { return StringHelper.GetNativeUTF8( Native.GetTenantName, NativeHandle ); }
    }


    public Timestamp
    CurrentTime
    {
        // Each time value is a separate native call, so reading CurrentTime, IssueTime and
        // ExpiryTime one after another makes three independent fetches.
        get { return Native.GetCurrentTime( NativeHandle ); }
    }


    public Timestamp
    IssueTime
    {
        get { return Native.GetIssueTime( NativeHandle ); }
    }


    public Timestamp
    ExpiryTime
    {
        get { return Native.GetExpiryTime( NativeHandle ); }
    }


    public ProductFeatureCode
    ProductFeatures
    {
        // The raw ulong is cast to the enum without checks. C# accepts any value, so bits with no
        // named member pass through unchanged.
        get { return (ProductFeatureCode) Native.GetProductFeatures( NativeHandle ); }
    }


    public UsageContextCode
    UsageContext
    {
        // Same unchecked cast as ProductFeatures.
        get { return (UsageContextCode) Native.GetUsageContext( NativeHandle ); }
    }


    public bool
    IsValid
    {
        // Native Logical is converted to bool by Conversion.ToBoolean.
        get { return Conversion.ToBoolean( Native.IsValid( NativeHandle ) ); }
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
    /// Wraps an existing handle and is the only caller of the private constructor.
    /// </summary>
    private static SharedObject
    Create( System.IntPtr nativeHandle )
    {
        return new LicenseSession( nativeHandle );
    }


//: private

    private
    LicenseSession( System.IntPtr nativeHandle )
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

    static LicenseSession()
    {
        // Runs once, before the type is first used, making Create available under the name
        // LicenseSession.
        SharedTypeRegistry.RegisterFactory( "LicenseSession", Create );
    }
};


} // namespace Ixbera.Interop.Common.Protection
