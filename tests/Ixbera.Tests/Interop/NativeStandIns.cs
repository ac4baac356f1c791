using System.Runtime.CompilerServices;

namespace Ixbera.Tests.Interop
{
	/// <summary>
	/// Runs the static constructors of the interop types, as the program's start does, so that the
	/// native callbacks and the wrapper factories are registered before a test uses the stand-ins.
	/// </summary>
	public sealed class NativeStandIns
	{
		public NativeStandIns()
		{
			foreach (var type in Ixbera.Interop.AssemblyMetadata.Reference.ExportedTypes)
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
		}
	}
}
