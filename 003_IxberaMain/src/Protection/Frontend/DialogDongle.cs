/*
 * Shows the state of one license dongle and lets the user request or enter a renewal code. The
 * constructor wires the three buttons and adds read-only fields for device id, current time,
 * expiry time and a message. Update fills these fields from the dongle each time the dialog opens,
 * and again after either renewal sub-dialog finishes. It picks one of four states from the
 * connection and the remaining time. Each state sets the message, its tint, which fields show and
 * whether the two renewal buttons are enabled. Continue only closes the dialog.
 */
using System;
using System.Collections;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection.Frontend
{
	public sealed class DialogDongle : DialogGeneric
	{
		/// <summary>
		/// Read by Update and passed to both renewal dialogs. The constructor rejects null, but the
		/// public setter can replace the dongle later without Update running again.
		/// </summary>
		public ILicenseDongle Dongle { get; set; }

		/// <summary>
		/// Each of these wraps the matching property object below, so assigning one changes what
		/// the dialog field shows. Outside code can read them but not set them.
		/// </summary>
		public UniqueId DeviceId { get => DeviceIdProperty.Value; private set => DeviceIdProperty.Value = value; }
		public Timestamp CurrentTime { get => CurrentTimeProperty.Value; private set => CurrentTimeProperty.Value = value; }
		public Timestamp ExpiryTime { get => ExpiryTimeProperty.Value; private set => ExpiryTimeProperty.Value = value; }
		public string Message { get => MessageProperty.Value; private set => MessageProperty.Value = value; }

		public IPropertyUniqueId DeviceIdProperty { get; }
		public IPropertyTimestamp CurrentTimeProperty { get; }
		public IPropertyTimestamp ExpiryTimeProperty { get; }
		public PropertyStaticText MessageProperty { get; }

		public void RequestCode()
		{
			// Runs RequestCodeRoutine as a coroutine, so this button action returns at once while
			// the request dialog is shown.
			Coroutine.Run(RequestCodeRoutine, nameof(RequestCodeRoutine));
		}

		public void EnterCode()
		{
			Coroutine.Run(EnterCodeRoutine, nameof(EnterCodeRoutine));
		}

		public void Continue()
		{
			Close();
		}

		protected override void OnOpened()
		{
			base.OnOpened();

			// Refreshes on every open so the fields match the dongle as it is now, not whatever
			// was shown last time.
			Update();
		}

		/// <summary>
		/// Chooses among four states: disconnected, expired, under 2 days left, under 14 days left,
		/// and otherwise valid. Every branch sets the message, the tint, all three visibilities,
		/// both renewal button states and all three values, so nothing carries over from an earlier
		/// call.
		/// </summary>
		private void Update()
		{
			// A disconnected dongle is not queried any further. Its renewal buttons are disabled
			// and the shown values are reset to their empty forms.
			if (Dongle.CheckAvailability() == false)
			{
				Message = "\nThe selected dongle is no longer connected. Please reconnect the device to your computer and continue.\n";
				MessageProperty.Tint = new Color(192, 96, 96, 255);

				DeviceIdProperty.Visible = false;
				CurrentTimeProperty.Visible = false;
				ExpiryTimeProperty.Visible = false;

				ButtonBar.LeftButtonCommand.Enabled = false;
				ButtonBar.CenterButtonCommand.Enabled = false;

				DeviceId = UniqueId.Nil;
				CurrentTime = Timestamp.None;
				ExpiryTime = Timestamp.None;
			}
			else
			{
				var currentTime = Dongle.CheckCurrentTime();
				var expiryTime = Dongle.CheckExpiryTime();
				// Remaining time in ticks. A zero or negative difference means the expiry time has
				// been reached or passed.
				var deltaOfTicks = (long)(expiryTime.Ticks - currentTime.Ticks);
				// Clamped at zero, so an expiry in the past and an expiry exactly now both land in
				// the expired branch below.
				var deltaOfTime = deltaOfTicks > 0 ? new TimeSpan(deltaOfTicks) : TimeSpan.Zero;

				if (deltaOfTime == TimeSpan.Zero)
				{
					Message = "\nThe selected license dongle has already expired. Please contact our customer support " +
							  "and request a renewal code to continue using your license.\n";
					MessageProperty.Tint = new Color(192, 96, 96, 255);

					DeviceIdProperty.Visible = true;
					CurrentTimeProperty.Visible = false;
					ExpiryTimeProperty.Visible = false;

					ButtonBar.LeftButtonCommand.Enabled = true;
					ButtonBar.CenterButtonCommand.Enabled = true;

					// Only the device id stays visible here; the two times are hidden and reset.
					DeviceId = Dongle.DeviceId;
					CurrentTime = Timestamp.None;
					ExpiryTime = Timestamp.None;
				}
				else if (deltaOfTime.TotalDays < 2.0)
				{
					Message = "\nThe selected license dongle will expire in " + $"{deltaOfTime.TotalHours:0} hours. Please contact our customer " +
							  "support urgently and request a renewal code to continue using your license without interruption.\n";
					MessageProperty.Tint = new Color(192, 96, 96, 255);

					DeviceIdProperty.Visible = true;
					CurrentTimeProperty.Visible = true;
					ExpiryTimeProperty.Visible = true;

					ButtonBar.LeftButtonCommand.Enabled = true;
					ButtonBar.CenterButtonCommand.Enabled = true;

					DeviceId = Dongle.DeviceId;
					CurrentTime = currentTime;
					ExpiryTime = expiryTime;
				}
				else if (deltaOfTime.TotalDays < 14.0)
				{
					Message = "\nThe selected license dongle will expire in " + $"{deltaOfTime.TotalDays:0} days. Please contact our customer " +
							  "support in advance and request a renewal code to continue using your license without interruption.\n";
					MessageProperty.Tint = new Color(160, 128, 96, 255);

					DeviceIdProperty.Visible = true;
					CurrentTimeProperty.Visible = true;
					ExpiryTimeProperty.Visible = true;

					ButtonBar.LeftButtonCommand.Enabled = true;
					ButtonBar.CenterButtonCommand.Enabled = true;

					DeviceId = Dongle.DeviceId;
					CurrentTime = currentTime;
					ExpiryTime = expiryTime;
				}
				else
				{
					// With 14 days or more left, no renewal is offered, so both renewal buttons
					// are disabled below.
					Message = "\nThe selected license dongle is valid and ready to use.\n";
					MessageProperty.Tint = new Color(96, 160, 96, 255);

					DeviceIdProperty.Visible = true;
					CurrentTimeProperty.Visible = true;
					ExpiryTimeProperty.Visible = true;

					ButtonBar.LeftButtonCommand.Enabled = false;
					ButtonBar.CenterButtonCommand.Enabled = false;

					DeviceId = Dongle.DeviceId;
					CurrentTime = currentTime;
					ExpiryTime = expiryTime;
				}
			}
		}

		private IEnumerator RequestCodeRoutine(ICoroutineExecution execution)
		{
			var dialog = new DialogDongleRenewalRequest(Dongle);

			// Opens the request dialog and yields what its Begin returns. Update runs only when
			// the coroutine resumes past this point.
			yield return dialog.Begin(null);

			// Re-reads the dongle so the fields reflect any change made while the child dialog was
			// open.
			Update();
		}

		private IEnumerator EnterCodeRoutine(ICoroutineExecution execution)
		{
			var dialog = new DialogDongleRenewalCode(Dongle);

			yield return dialog.Begin(null);

			// After a renewal code was applied, this picks up the new expiry time and can move the
			// dialog into a different state.
			Update();
		}

		public DialogDongle(ILicenseDongle dongle) : base("License Dongle", GlyphType.LicensingDongle)
		{
			// Null is rejected because Update and both routines use the dongle without checking
			// it.
			Dongle = dongle ?? throw new ArgumentNullException(nameof(dongle));

			// The left and center buttons start the two renewal flows. Update later enables or
			// disables them but always leaves them visible.
			ButtonBar.LeftButtonCommand.Caption = Format.Caption("RequestCode");
			ButtonBar.LeftButtonCommand.Visible = true;
			ButtonBar.LeftButtonCommand.Glyph = GlyphType.LicensingRenewal;
			ButtonBar.LeftButtonCommand.Action = RequestCode;

			ButtonBar.CenterButtonCommand.Caption = Format.Caption("EnterCode");
			ButtonBar.CenterButtonCommand.Visible = true;
			ButtonBar.CenterButtonCommand.Glyph = GlyphType.SecurityEnterCode;
			ButtonBar.CenterButtonCommand.Action = EnterCode;

			ButtonBar.RightButtonCommand.Caption = Format.Caption("Continue");
			ButtonBar.RightButtonCommand.Visible = true;
			ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogAccept;
			ButtonBar.RightButtonCommand.Action = Continue;

			var deviceIdProperty = new PropertyUniqueId
			{
				Caption = Format.Caption("DeviceId"),
				Editable = false,
			};
			DeviceIdProperty = deviceIdProperty;
			// Fields are added in this order: device id, current time, expiry time, message. None
			// is editable, since only Update writes them.
			AddFeature(deviceIdProperty, -1);

			var currentTimeProperty = new PropertyTimestamp
			{
				Caption = Format.Caption("CurrentTime"),
				Editable = false,
			};
			CurrentTimeProperty = currentTimeProperty;
			AddFeature(currentTimeProperty, -1);

			var expiryTimeProperty = new PropertyTimestamp
			{
				Caption = Format.Caption("ExpiryTime"),
				Editable = false,
			};
			ExpiryTimeProperty = expiryTimeProperty;
			AddFeature(expiryTimeProperty, -1);

			var messageProperty = new PropertyStaticText
			{
				Editable = false,
			};
			MessageProperty = messageProperty;
			AddFeature(messageProperty, -1);
		}
	}
}
