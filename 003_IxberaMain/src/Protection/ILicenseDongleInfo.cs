/*
 * Extends ILicenseProviderInfo with a settable device id, passcode and renewal request string.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Design;

namespace Ixbera.Main.Protection
{
	public interface ILicenseDongleInfo:
		ILicenseProviderInfo
	{
		UniqueId DeviceId { get; set; }
		UniqueId DevicePasscode { get; set; }
		String RenewalRequest { get; set; }
	}
}
