using System;

namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Entity-valued property with its entity type, creator and selector delegates, and an
	/// unlinking flag.
	/// </summary>
	public interface IPropertyEntity : IProperty<IEntity>, IProperty, IFeature, IViewModel, System.ComponentModel.INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		Type Type { get; }
		EntityCreator Creator { get; set; }
		EntitySelector Selector { get; set; }
		bool Unlinking { get; set; }
	}
}
