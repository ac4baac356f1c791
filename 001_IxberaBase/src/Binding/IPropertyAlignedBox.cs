namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Aligned box property that also exposes its min, max, center and size as separate
	/// three-component real properties.
	/// </summary>
	public interface IPropertyAlignedBox : IProperty<Math.AlignedBox>, IProperty, IFeature, IViewModel, System.ComponentModel.INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		IPropertyReal3 MinComponentProperty { get; }
		IPropertyReal3 MaxComponentProperty { get; }
		IPropertyReal3 CenterComponentProperty { get; }
		IPropertyReal3 SizeComponentProperty { get; }
	}
}
