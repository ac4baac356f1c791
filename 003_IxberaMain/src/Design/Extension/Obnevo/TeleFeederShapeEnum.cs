/*
 * Enumerates TeleFeeder shapes; None is zero and so the default value.
 */
namespace Ixbera.Main.Design.Extension.Obnevo
{
	public enum TeleFeederShapeEnum : ulong
	{
		None,
		EKShape,
		CDShape
	}
}
