using System;

namespace Ixbera.Base.Extraction
{
	/// <summary>
	/// Text that explains a member to the user.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DescriptionAttribute : Attribute
	{
		public string Description { get; }

		public DescriptionAttribute(string description)
		{
			Description = description;
		}
	}
}
