namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Composite property whose components form the rows and columns of a matrix.
	/// </summary>
	public interface IPropertyMatrix : IPropertyComposite
	{
	}
}
