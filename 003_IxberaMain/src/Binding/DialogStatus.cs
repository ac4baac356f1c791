/*
 * Builds a generic dialog captioned Status that shows one static text line; Message reads and
 * writes that text feature's value directly.
 */
namespace Ixbera.Main.Binding
{
	using Ixbera.Base.Binding;
	
	public sealed class DialogStatus : DialogGeneric
	{
		public string Message
		{
			get
			{
				return MessageProperty.Value;
			}
			set
			{
				MessageProperty.Value = value;
			}
		}
		
		public PropertyStaticText MessageProperty
		{
			get;
		}

		public DialogStatus() : base("Status", GlyphType.DialogReport)
		{
			AddFeature(this.MessageProperty = new PropertyStaticText());
		}
	}
}
