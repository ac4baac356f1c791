/*
 * Collects a renewal code from the user and applies it to the dongle. Ok passes the entered text
 * to the dongle, opens a failure dialog if the dongle then reports itself invalid, and closes in
 * either case. Cancel clears the code and closes without touching the dongle.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection.Frontend
{
	public sealed class DialogDongleRenewalCode : DialogGeneric
	{
		public ILicenseDongle Dongle { get; set; }

		public string Message { get => MessageProperty.Value; private set => MessageProperty.Value = value; }
		public string Code { get => CodeProperty.Value; private set => CodeProperty.Value = value; }

		public IPropertyEntity DongleProperty { get; }
		public PropertyStaticText MessageProperty { get; }
		public PropertyString CodeProperty { get; }

		public void Cancel()
		{
			// Clearing the code means any caller that reads Code after the dialog closes sees an
			// empty value.
			Code = string.Empty;

			Close();
		}

		public void Ok()
		{
			// The code is applied before validity is checked, so the check reflects the dongle
			// after this code, even an empty one.
			Dongle.ApplyRenewalCode(Code);

			if (Dongle.CheckValidity() == false)
			{
				var dialog = new DialogFailure("The entered renewal code was rejected.");

				dialog.Open();
			}

			// Closes whether or not the code was accepted; the failure dialog was already opened
			// separately above.
			Close();
		}

		public DialogDongleRenewalCode(ILicenseDongle dongle) : base("Renewal Code", GlyphType.SecurityEnterCode)
		{
			Dongle = dongle ?? throw new ArgumentNullException(nameof(dongle));

			ButtonBar.LeftButtonCommand.Caption = Format.Caption("Cancel");
			ButtonBar.LeftButtonCommand.Visible = true;
			ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogReject;
			ButtonBar.LeftButtonCommand.Action = Cancel;

			ButtonBar.RightButtonCommand.Caption = Format.Caption("Ok");
			ButtonBar.RightButtonCommand.Visible = true;
			ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogAccept;
			ButtonBar.RightButtonCommand.Action = Ok;

			var messageProperty = new PropertyStaticText
			{
				Value = "Please enter the renewal code:",
			};
			MessageProperty = messageProperty;
			AddFeature(messageProperty, -1);

			var codeProperty = new PropertyString
			{
				Value = string.Empty,
				Editable = true,
			};
			CodeProperty = codeProperty;
			AddFeature(codeProperty, -1);
		}
	}
}
