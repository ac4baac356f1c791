namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Numeric property built from an array of component properties.
	/// </summary>
	public interface IPropertyComposite : IPropertyNumeric, IProperty, IFeature, IViewModel, System.ComponentModel.INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		IProperty[] Components { get; }
	}
}
