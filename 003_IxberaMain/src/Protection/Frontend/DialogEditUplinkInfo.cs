/*
 * Edits the name, user email, password and remote host of an uplink info record. The constructor
 * fills editable fields from the record. Ok copies all four values back and sets Cancelled to
 * false. Cancel only sets Cancelled to true, and both then close the dialog, so the record changes
 * only on Ok.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection.Frontend
{
	public sealed class DialogEditUplinkInfo : DialogGeneric
	{
		public string Description { get => DescriptionProperty.Value; private set => DescriptionProperty.Value = value; }
		public string UserEmail { get => UserEmailProperty.Value; private set => UserEmailProperty.Value = value; }
		/// <summary>
		/// Backed by a password property rather than a plain string field, but the value is still a
		/// string copied to and from the record.
		/// </summary>
		public string UserPassword { get => UserPasswordProperty.Value; private set => UserPasswordProperty.Value = value; }
		public string RemoteHost { get => RemoteHostProperty.Value; private set => RemoteHostProperty.Value = value; }

		private ILicenseUplinkInfo Info { get; }

		public IPropertyString DescriptionProperty { get; }
		public IPropertyString UserEmailProperty { get; }
		public IPropertyPassword UserPasswordProperty { get; }
		public IPropertyString RemoteHostProperty { get; }

		/// <summary>
		/// Callers check this after the dialog closes to learn whether the record was updated. It
		/// starts as false.
		/// </summary>
		public bool Cancelled { get; private set; }

		public void Ok()
		{
			// Nothing is validated here. Whatever text the fields hold, including empty strings,
			// is written to the record.
			Info.UserEmail = UserEmail;
			Info.UserPassword = UserPassword;
			Info.RemoteHost = RemoteHost;
			Info.Name = Description;

			Cancelled = false;

			Close();
		}

		public void Cancel()
		{
			Cancelled = true;

			Close();
		}

		public DialogEditUplinkInfo(ILicenseUplinkInfo info) : base("License Uplink Info", GlyphType.LicensingUplink)
		{
			// Null is rejected because the initializers below read the record's current values.
			Info = info ?? throw new ArgumentNullException(nameof(info));

			ButtonBar.LeftButtonCommand.Caption = Format.Caption("Ok");
			ButtonBar.LeftButtonCommand.Visible = true;
			ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogAccept;
			ButtonBar.LeftButtonCommand.Action = Ok;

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

			var userEmailProperty = new PropertyString
			{
				Caption = Format.Caption("UserEmail"),
				Editable = true,
				Value = info.UserEmail,
			};
			UserEmailProperty = userEmailProperty;
			AddFeature(userEmailProperty, -1);

			// Starts with the record's stored password, so the control edits the existing value
			// rather than a blank one.
			var userPasswordProperty = new PropertyPassword
			{
				Caption = Format.Caption("UserPassword"),
				Editable = true,
				Value = info.UserPassword,
			};
			UserPasswordProperty = userPasswordProperty;
			AddFeature(userPasswordProperty, -1);

			var remoteHostProperty = new PropertyString
			{
				Caption = Format.Caption("RemoteHost"),
				Editable = true,
				Value = info.RemoteHost,
			};
			RemoteHostProperty = remoteHostProperty;
			AddFeature(remoteHostProperty, -1);
		}
	}
}
