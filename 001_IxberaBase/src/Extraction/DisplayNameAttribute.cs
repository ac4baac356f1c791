using System;

namespace Ixbera.Base.Extraction
{
	/// <summary>
	/// Name under which a member is shown to the user.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DisplayNameAttribute : Attribute
	{
		public string DisplayName { get; }

		public DisplayNameAttribute(string displayName)
		{
			DisplayName = displayName;
		}
	}
}
