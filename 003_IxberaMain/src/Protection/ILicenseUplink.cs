using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.IO;
using Ixbera.Base.Math;
using Ixbera.Base.Serialization;

namespace Ixbera.Main.Protection
{
	/// <summary>
	/// Provider that signs in to a remote host.
	/// </summary>
	public interface ILicenseUplink:
		ILicenseProvider
	{
		String UserLogin { get; set; }
		String UserPassword { get; set; }
		String RemoteHost { get; set; }
	}
}
