/*
 * Declares a shared license provider with begin, end and update session calls, its Session, and an
 * availability check.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Protection
{
	public interface ILicenseProvider:
		ISharedObject
	{
		ILicenseSession Session { get; }
		void BeginSession();
		void EndSession();
		void UpdateSession();
		Boolean CheckAvailability();
	}
}
