/*
 * Holds the current license provider, which callers can read or replace.
 */
using Ixbera.Base;

namespace Ixbera.Main.Protection
{
	public interface ILicenseProviderAccessor
	{
		ILicenseProvider Current { get; set; }
	}
}
