/*
 * Declares a shared license session exposing only getters: session and license ids, tenant name,
 * current, issue and expiry timestamps, a product feature code, usage context and a validity flag.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Protection
{
	public interface ILicenseSession:
		ISharedObject
	{
		UniqueId SessionId { get; }
		UniqueId LicenseId { get; }
		String TenantName { get; }
		Timestamp CurrentTime { get; }
		Timestamp IssueTime { get; }
		Timestamp ExpiryTime { get; }
		ProductFeatureCode ProductFeatures { get; }
		UsageContextCode UsageContext { get; }
		Boolean IsValid { get; }
	}
}
