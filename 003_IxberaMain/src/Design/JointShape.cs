/*
 * Enumerates joint shapes: Free, the zero default, or Angular.
 */
namespace Ixbera.Main.Design
{
	public enum JointShape : ulong
	{
		Free,
		Angular
	}
}
