using System;

namespace Ixbera.Base.Extraction
{
	/// <summary>
	/// Marks a member that sets the behavior of its object's widget.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class BehaviorAttribute : Attribute
	{
	}
}
