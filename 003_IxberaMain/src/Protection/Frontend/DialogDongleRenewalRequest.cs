/*
 * Shows the renewal request code produced by the dongle so the user can pass it on. The code field
 * is read-only and starts empty. On open, a request is created only while the field is still
 * empty, so reopening the same dialog keeps the code already shown. Ok just closes.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection.Frontend
{
	public sealed class DialogDongleRenewalRequest : DialogGeneric
	{
		public ILicenseDongle Dongle { get; set; }

		public string Message { get => MessageProperty.Value; private set => MessageProperty.Value = value; }
		public string Code { get => CodeProperty.Value; private set => CodeProperty.Value = value; }

		public PropertyStaticText MessageProperty { get; }
		public PropertyString CodeProperty { get; }

		public void Ok()
		{
			Close();
		}

		protected override void OnOpened()
		{
			// An empty field means no request has been generated yet for this dialog instance.
			if (Code == string.Empty)
			{
				Dongle.CreateRenewalRequest();

				Code = Dongle.CreateRenewalRequest();
			}
		}

		public DialogDongleRenewalRequest(ILicenseDongle dongle) : base("Renewal Request", GlyphType.LicensingRenewal)
		{
			Dongle = dongle ?? throw new ArgumentNullException(nameof(dongle));

			ButtonBar.CenterButtonCommand.Caption = Format.Caption("Ok");
			ButtonBar.CenterButtonCommand.Visible = true;
			ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;
			ButtonBar.CenterButtonCommand.Action = Ok;

			var messageProperty = new PropertyStaticText
			{
				Value = "Please provide the support team with the following renewal request code:",
			};
			MessageProperty = messageProperty;
			AddFeature(messageProperty, -1);

			var codeProperty = new PropertyString
			{
				Value = string.Empty,
				Editable = false,
			};
			CodeProperty = codeProperty;
			AddFeature(codeProperty, -1);
		}
	}
}
