/*
 * Enumerates clipping operations: None at zero, Intersection, or Complement.
 */
namespace Ixbera.Main.Engine
{
	public enum ClippingOperationMode : ulong
	{
		None,
		Intersection,
		Complement
	}
}
