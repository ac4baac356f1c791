using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.IO;
using Ixbera.Base.Math;
using Ixbera.Base.Serialization;
using Ixbera.Main.Design;
using K = Ixbera.Base.Kernel.Kernel;
using C = Ixbera.Base.Message.Constants;
using M = Ixbera.Base.Message.MessageConfig;

namespace Ixbera.Main.Protection
{
	/// <summary>
	/// Bindable values for the online account shown in settings.
	/// </summary>
	public interface ILicenseUplinkInfo:
		ILicenseProviderInfo
	{
		String UserEmail { get; set; }
		String UserPassword { get; set; }
		String RemoteHost { get; set; }
	}
}
