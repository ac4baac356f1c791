namespace Ixbera.Base
{
	/// <summary>
	/// Redeclares Name with new, so implementers may give it a separate implementation.
	/// </summary>
	public interface IRenamableObject : INamedObject
	{
		new string Name { get; set; }
	}
}
