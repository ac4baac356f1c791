/*
 * Extends ILicenseProviderInfo with user email, password and remote host, where ILicenseUplink
 * holds a login instead.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Design;

namespace Ixbera.Main.Protection
{
	public interface ILicenseUplinkInfo:
		ILicenseProviderInfo
	{
		String UserEmail { get; set; }
		String UserPassword { get; set; }
		String RemoteHost { get; set; }
	}
}
