/*
 * Lets the user edit a rotation held by an outside quaternion property by typing an axis and an
 * angle in degrees. Each change to the axis or angle rebuilds the quaternion in UpdateRotation and
 * writes it back to that property. In Assign mode the axis and angle give the whole rotation. In
 * Compose mode they give an extra turn applied on top of PreviousRotation, which Apply moves
 * forward. The LockPropertyUpdate flag is shared by every method that sets several fields at once,
 * so the rotation is recomputed once at the end and not after each field.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

using Text = Ixbera.Base.Text;

namespace Ixbera.Main
{
	public sealed class QuaternionEditor : PresentableEntity
	{
		#region Constructors

		public QuaternionEditor(IPropertyQuaternion rotationProperty) : base(UniqueId.CreateFromPRNG())
		{
			RotationProperty = rotationProperty ?? throw new ArgumentNullException("rotationProperty");

			// The first value is kept so Reset can restore it. It also serves as the starting base
			// for Compose.
			OriginalRotation = rotationProperty.Value;
			PreviousRotation = rotationProperty.Value;

			base.AddFeature(ModeProperty = new PropertyEnumeration() { Caption = Text.Format.Caption("Mode"), Type = typeof(QuaternionEditorMode), Value = (ulong)QuaternionEditorMode.Assign });


			CommandMenu presetMenu;
			base.AddFeature(presetMenu = new CommandMenu() { Caption = "Presets" });
			PresetMenu = presetMenu;

			PresetMenu.AddCommand(new Command()
			{
				Caption = "X",
				Glyph = GlyphType.RotationAxisX,
				Action = () =>
				{
					Axis = Real3.PositiveX1;
				}
			});

			PresetMenu.AddCommand(new Command()
			{
				Caption = "Y",
				Glyph = GlyphType.RotationAxisY,
				Action = () =>
				{
					Axis = Real3.PositiveX2;
				}
			});

			PresetMenu.AddCommand(new Command()
			{
				Caption = "Z",
				Glyph = GlyphType.RotationAxisZ,
				Action = () =>
				{
					Axis = Real3.PositiveX3;
				}
			});

			PresetMenu.AddCommand(new Command()
			{
				Caption = "90°",
				Glyph = GlyphType.RotationAngle90,
				Action = () =>
				{
					Angle = 90;
				}
			});

			PresetMenu.AddCommand(new Command()
			{
				Caption = "180°",
				Glyph = GlyphType.RotationAngle180,
				Action = () =>
				{
					Angle = 180;
				}
			});

			PresetMenu.AddCommand(new Command()
			{
				Caption = "270°",
				Glyph = GlyphType.RotationAngle270,
				Action = () =>
				{
					Angle = 270;
				}
			});


			// Axis and angle start from the existing rotation, so opening the editor in Assign
			// mode reproduces the same quaternion.
			base.AddFeature(AxisProperty = new PropertyReal3() { Caption = Text.Format.Caption("Axis"), Precision = 2, Value = OriginalRotation.RotationAxis });

			base.AddFeature(CopyLocatorNormalCommand = new Command() { Caption = Text.Format.Caption("CopyLocatorNormal"), Glyph = GlyphType.WorkspaceLocator, Action = CopyLocatorNormal });

			// Angles pass through Function.Repeat with bounds 0 and 360. The step buttons move the
			// value by 5 degrees.
			base.AddFeature(AngleProperty = new PropertyReal()
			{
				Caption = Text.Format.Caption("Angle"),
				Coercion = (x) => Function.Repeat(x, 0, 360),
				Precision = 2,
				Unit = "deg",
				Value = OriginalRotation.RotationAngle * Constant.RadToDeg,
				Increment = (x) => x + 5,
				Decrement = (x) => x - 5
			});

			// The mode starts as Assign, so Apply starts disabled until HandleModeChanged switches
			// to Compose.
			base.AddFeature(ApplyCommand = new Command() { Caption = Text.Format.Caption("Apply"), Glyph = GlyphType.ItemApply, Enabled = (Mode == QuaternionEditorMode.Compose), Action = Apply });
			base.AddFeature(ResetCommand = new Command() { Caption = Text.Format.Caption("Reset"), Glyph = GlyphType.CurveReset, Action = Reset });

			// Handlers are attached only after every initial value is set, so building the editor
			// never writes to the rotation property.
			ModeProperty.ValueChanged += HandleModeChanged;
			AxisProperty.ValueChanged += HandleAxisAngleChanged;
			AngleProperty.ValueChanged += HandleAxisAngleChanged;
		}

		#endregion

		#region Public Instance Properties

		public QuaternionEditorMode Mode
		{
			get
			{
				return (QuaternionEditorMode)this.ModeProperty.Value;
			}
			set
			{
				this.ModeProperty.Value = (ulong)value;
			}
		}

		public Real3 Axis
		{
			get
			{
				return this.AxisProperty.Value;
			}
			set
			{
				this.AxisProperty.Value = value;
			}
		}

		public double Angle
		{
			get
			{
				return this.AngleProperty.Value;
			}
			set
			{
				this.AngleProperty.Value = value;
			}
		}

		public IPropertyEnumeration ModeProperty { get; }

		public CommandMenu PresetMenu { get; }

		public IPropertyReal3 AxisProperty { get; }

		public ICommand CopyLocatorNormalCommand { get; }

		public IPropertyReal AngleProperty { get; }

		public ICommand ApplyCommand { get; }

		public ICommand ResetCommand { get; }

		#endregion

		#region Public Instance Methods

		public void CopyLocatorNormal()
		{
			Project project = Application.Instance.ProjectManager.CurrentData;
			// Setting Axis fires its ValueChanged handler, so the rotation updates at once and
			// keeps the current angle.
			Axis = project.Workspace.Locator.Normal;
		}

		/// <summary>
		/// Compose commits the current result as the new base and zeroes the extra turn. The lock
		/// stops the zeroing from recomputing the rotation. In Assign mode nothing is committed.
		/// </summary>
		public void Apply()
		{
			LockPropertyUpdate = true;

			if (Mode == QuaternionEditorMode.Compose)
			{
				PreviousRotation = RotationProperty.Value;
				Axis = Real3.PositiveX1;
				Angle = 0;
			}

			LockPropertyUpdate = false;
		}

		/// <summary>
		/// The stored rotation is restored directly because the lock suppresses the handlers. The
		/// fields are then set to match the mode: the original axis and angle in Assign, or the
		/// identity turn in Compose.
		/// </summary>
		public void Reset()
		{
			LockPropertyUpdate = true;

			RotationProperty.Value = OriginalRotation;
			PreviousRotation = OriginalRotation;

			if (Mode == QuaternionEditorMode.Assign)
			{
				Axis = OriginalRotation.RotationAxis;
				Angle = OriginalRotation.RotationAngle * Constant.RadToDeg;
			}
			else if (Mode == QuaternionEditorMode.Compose)
			{
				Axis = Real3.PositiveX1;
				Angle = 0;
			}

			LockPropertyUpdate = false;
		}

		#endregion

		#region Private Instance Properties

		/// <summary>
		/// While true, UpdateRotation returns without writing. This is what lets several fields
		/// change together without pushing half-updated rotations.
		/// </summary>
		private bool LockPropertyUpdate { get; set; }

		private Quaternion OriginalRotation { get; set; }

		private Quaternion PreviousRotation { get; set; }

		private IPropertyQuaternion RotationProperty { get; }

		#endregion

		#region Private Instance Methods

		private Quaternion GetQuaternion()
		{
			Real3 axis;

			// A zero-length axis cannot be normalized, so the X axis is used in its place. For
			// example, an axis of (0,0,2) normalizes to (0,0,1), and 90 degrees becomes π/2
			// radians.
			if (Function.IsApproxZero(Axis))
			{
				axis = Real3.PositiveX1;
			}
			else
			{
				axis = Axis.Normalized;
			}

			double angle = Angle * Constant.DegToRad;

			Quaternion result = Quaternion.FromAxisAngle(axis, angle);

			return result;
		}

		private void UpdateRotation()
		{
			if (LockPropertyUpdate)
			{
				return;
			}

			if (Mode == QuaternionEditorMode.Assign)
			{
				RotationProperty.Value = GetQuaternion();
			}
			else if (Mode == QuaternionEditorMode.Compose)
			{
				// The new turn goes on the left of the stored base. Quaternion products depend on
				// order, so swapping them would rotate about a different frame. For example, if
				// the base is 90° about Z and the turn is 90° about X, the result is X90·Z90.
				RotationProperty.Value = GetQuaternion() * PreviousRotation;
			}
		}

		#endregion

		#region Event Handlers

		private void HandleModeChanged(object sender, EventArgs e)
		{
			// Each Axis or Angle assignment below fires HandleAxisAngleChanged. The lock makes
			// those calls return early, so the rotation is written only once, at the end.
			LockPropertyUpdate = true;

			if (Mode == QuaternionEditorMode.Assign)
			{
				if (RotationProperty.Value.IsIdentity)
				{
					Axis = Real3.PositiveX1;
					Angle = 0;
				}
				else if (RotationProperty.Value.IsValid)
				{
					Axis = RotationProperty.Value.RotationAxis;
					Angle = RotationProperty.Value.RotationAngle * Constant.RadToDeg;
				}
				else
				{
					// An invalid rotation has no usable axis. The zero axis makes GetQuaternion
					// fall back to X with a zero angle.
					Axis = Real3.Zero;
					Angle = 0;
				}

				ApplyCommand.Enabled = false;
			}
			else if (Mode == QuaternionEditorMode.Compose)
			{
				// Entering Compose freezes the current rotation as the base. The zero angle then
				// adds no extra turn on top of it.
				PreviousRotation = RotationProperty.Value;

				Axis = Real3.PositiveX1;
				Angle = 0;

				ApplyCommand.Enabled = true;
			}

			LockPropertyUpdate = false;

			// This single recompute, run after unlocking, applies the new mode to the rotation
			// property.
			UpdateRotation();
		}

		private void HandleAxisAngleChanged(object sender, EventArgs e)
		{
			UpdateRotation();
		}

		#endregion
	}
}
