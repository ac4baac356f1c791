using System;
using System.Reflection;
using Ixbera.Base;

namespace Ixbera.Interop
{
	/// <summary>
	/// Provides metadata information about the assembly this type is defined in.
	/// </summary>
	public static class AssemblyMetadata
	{
		/// <summary>
		/// The name of the assembly.
		/// </summary>
		public const string Name = "Ixbera.Interop";

		/// <summary>
		/// The unique identifier of the assembly.
		/// </summary>
		public static UniqueId Id { get; } = UniqueId.CreateFromText(Name);

		/// <summary>
		/// A reference to the assembly.
		/// </summary>
		public static Assembly Reference { get; } = typeof(AssemblyMetadata).Assembly;

		/// <summary>
		/// The version information of the assembly.
		/// </summary>
		public static ProductVersion Version { get; } =
			new ProductVersion(1, 1, 2722, ProductEdition.Enterprise, ProductStage.Alpha, ProductPlatform.Windows);
	}
}
