/*
 * A feature holding an untyped value, with mutability, editability and persistence mode settings.
 */
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface IProperty : IFeature, IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		bool Mutable { get; set; }
		bool Editable { get; set; }
		PersistenceMode Persistence { get; set; }

		object Get();
		void Set(object value);
	}
}
