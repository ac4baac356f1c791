/*
 * Any object that has a readable and writable name.
 */
namespace Ixbera.Base
{
	public interface INamedObject
	{
		string Name { get; set; }
	}
}
