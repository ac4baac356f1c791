using System;

namespace Ixbera.Base.Runtime
{
	/// <summary>
	/// Marks a member that is kept by the runtime and not shown to the user for editing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ServiceAttribute : Attribute
	{
	}
}
