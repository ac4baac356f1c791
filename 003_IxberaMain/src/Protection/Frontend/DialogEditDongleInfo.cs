/*
 * Edits the name, device id and passcode of a dongle info record. The constructor copies the
 * record's current values into editable fields. Ok writes the fields back to the record, while
 * Cancel leaves the record unchanged. Cancelled tells the caller which of the two happened once
 * the dialog closes.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection.Frontend
{
	public sealed class DialogEditDongleInfo : DialogGeneric
	{
		public string Description { get => DescriptionProperty.Value; private set => DescriptionProperty.Value = value; }
		public UniqueId DeviceId { get => DeviceIdProperty.Value; private set => DeviceIdProperty.Value = value; }
		public UniqueId DevicePasscode { get => DevicePasscodeProperty.Value; private set => DevicePasscodeProperty.Value = value; }

		private ILicenseDongleInfo Info { get; }

		public IPropertyString DescriptionProperty { get; }
		public IPropertyUniqueId DeviceIdProperty { get; }
		public IPropertyUniqueId DevicePasscodeProperty { get; }

		/// <summary>
		/// Set by the two buttons just before closing. Its default of false means a dialog closed
		/// without either button reads as not cancelled.
		/// </summary>
		public bool Cancelled { get; private set; }

		public void Ok()
		{
			// The record is changed only here, so edits stay in the dialog's fields until Ok. All
			// three values are then written together, with no validation.
			Info.DeviceId = DeviceId;
			Info.DevicePasscode = DevicePasscode;
			Info.Name = Description;

			Cancelled = false;

			Close();
		}

		public void Cancel()
		{
			Cancelled = true;

			Close();
		}

		public DialogEditDongleInfo(ILicenseDongleInfo info) : base("License Dongle Info", GlyphType.LicensingDongle)
		{
			// Null is rejected because the initializers below read the record's current values and
			// Ok later writes to it.
			Info = info ?? throw new ArgumentNullException(nameof(info));

			ButtonBar.LeftButtonCommand.Caption = Format.Caption("Ok");
			ButtonBar.LeftButtonCommand.Visible = true;
			ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogAccept;
			ButtonBar.LeftButtonCommand.Action = Ok;

			// The dialog uses only two buttons, so the center one is hidden.
			ButtonBar.CenterButtonCommand.Visible = false;

			ButtonBar.RightButtonCommand.Caption = Format.Caption("Cancel");
			ButtonBar.RightButtonCommand.Visible = true;
			ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogReject;
			ButtonBar.RightButtonCommand.Action = Cancel;

			var descriptionProperty = new PropertyString
			{
				Caption = Format.Caption("Description"),
				Editable = true,
				Value = info.Name,
			};
			DescriptionProperty = descriptionProperty;
			AddFeature(descriptionProperty, -1);

			var deviceIdProperty = new PropertyUniqueId
			{
				Caption = Format.Caption("DeviceId"),
				Editable = true,
				Value = info.DeviceId,
			};
			DeviceIdProperty = deviceIdProperty;
			AddFeature(deviceIdProperty, -1);

			var devicePasscodeProperty = new PropertyUniqueId
			{
				Caption = Format.Caption("DevicePasscode"),
				Editable = true,
				Value = info.DevicePasscode,
			};
			DevicePasscodeProperty = devicePasscodeProperty;
			AddFeature(devicePasscodeProperty, -1);
		}
	}
}
