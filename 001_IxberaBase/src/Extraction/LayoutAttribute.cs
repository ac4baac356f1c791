using System;

namespace Ixbera.Base.Extraction
{
	/// <summary>
	/// Marks a member that sets the layout of its object's widget.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class LayoutAttribute : Attribute
	{
	}
}
