/*
 * Declares a provider info entity with Selected and Available flags, each paired with a logical
 * property.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Protection
{
	public interface ILicenseProviderInfo:
		IEntity
	{
		Boolean Selected { get; set; }
		IPropertyLogical SelectedProperty { get; }
		Boolean Available { get; set; }
		IPropertyLogical AvailableProperty { get; }
	}
}
