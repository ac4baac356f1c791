/*
 * Extends ILicenseProvider with a device handle, id and pass code, time and validity checks,
 * FindDeviceHandle, and a renewal exchange where CreateRenewalRequest returns text and
 * ApplyRenewalCode returns a Boolean.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Protection
{
	public interface ILicenseDongle:
		ILicenseProvider
	{
		UInt64 DeviceHandle { get; }
		UniqueId DeviceId { get; set; }
		UniqueId DevicePassCode { get; set; }
		Timestamp CheckCurrentTime();
		Timestamp CheckExpiryTime();
		Boolean CheckValidity();
		void FindDeviceHandle();
		String CreateRenewalRequest();
		Boolean ApplyRenewalCode(String code);
	}
}
