using System;

namespace Ixbera.Base.Extraction
{
	/// <summary>
	/// Marks a member that sets the appearance of its object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AppearanceAttribute : Attribute
	{
	}
}
