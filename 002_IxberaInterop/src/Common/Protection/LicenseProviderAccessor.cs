/*
 * Exposes the static LicenseProvider.Current through an instance, so code that knows only
 * ILicenseProviderAccessor can read and set the current provider.
 */
using Ixbera.Main.Protection;

//: closed namespace
namespace Ixbera.Interop.Common.Protection
{
public class LicenseProviderAccessor : ILicenseProviderAccessor
{
    public ILicenseProvider
    Current
    {
        get { return LicenseProvider.Current; }
        set {        LicenseProvider.Current = value; }
    }
}


} // namespace Ixbera.Interop.Common.Protection
