/*
 * Extends ILicenseProvider with settable user login, password and remote host strings.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Protection
{
	public interface ILicenseUplink:
		ILicenseProvider
	{
		String UserLogin { get; set; }
		String UserPassword { get; set; }
		String RemoteHost { get; set; }
	}
}
