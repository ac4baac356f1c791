using System;

namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Enumeration property stored as a ulong, with its enum type, a legend, and commands to step
	/// the value up and down.
	/// </summary>
	public interface IPropertyEnumeration : IProperty<ulong>, IProperty, IFeature, IViewModel, System.ComponentModel.INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		Type Type { get; set; }
		string Legend { get; set; }

		ICommand IncrementCommand { get; }
		ICommand DecrementCommand { get; }
	}
}
