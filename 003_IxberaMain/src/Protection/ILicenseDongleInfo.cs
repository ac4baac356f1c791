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
	/// Bindable values for a dongle shown in settings.
	/// </summary>
	public interface ILicenseDongleInfo:
		ILicenseProviderInfo
	{
		UniqueId DeviceId { get; set; }
		UniqueId DevicePasscode { get; set; }
		String RenewalRequest { get; set; }
	}
}
