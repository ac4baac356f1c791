/*
 * Declares a filter entity that tests each asset through Apply and raises ConfigChanged.
 */
using System;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Design.Extension
{
	public interface IAssetFilter:
		IEntity
	{
		event EventHandler ConfigChanged;
		bool Apply(Asset asset);
	}
}
