namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Color property that also exposes its red, green, blue and alpha channels as separate real
	/// properties.
	/// </summary>
	public interface IPropertyColor : IProperty<Color>, IProperty, IFeature, IViewModel, System.ComponentModel.INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		IPropertyReal ComponentR { get; }
		IPropertyReal ComponentG { get; }
		IPropertyReal ComponentB { get; }
		IPropertyReal ComponentA { get; }
	}
}
