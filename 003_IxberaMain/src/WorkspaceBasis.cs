/*
 * Keeps a workspace's axis convention (which axis direction points up, which points forward, and
 * the handedness) as bound properties, and derives from them a rotation, a per-axis scale and a
 * 4x4 matrix with its inverse. Changing up or forward runs a handler that marks the pair valid
 * only when they lie on different axes, then recomputes the transform; a handedness change
 * recomputes directly. Each recomputation ends by refreshing the orientation gizmo. The
 * constructor creates that gizmo before it subscribes the handlers and runs the first computation.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

using Ixbera.Main.Binding;

using UID = System.UInt64;


namespace Ixbera.Main
{
	/// <summary>
	/// Represents a 3D coordinate system.
	/// </summary>
	public sealed class WorkspaceBasis : PresentableEntity
	{
		public ProjectWorkspace Workspace { get; }


		public Real3.Direction UpwardDirection
		{
			// The enumeration property stores its value as a UID, so the enum passes through that
			// cast both ways; Handedness and GizmoLabeling use the same pattern.
			get { return (Real3.Direction)(UID)UpwardDirectionProperty.Value; }
			set { UpwardDirectionProperty.Value = (UID)value; }
		}


		public Real3.Direction ForwardDirection
		{
			get { return (Real3.Direction)(UID)ForwardDirectionProperty.Value; }
			set { ForwardDirectionProperty.Value = (UID)value; }
		}


		public Orientation Handedness
		{
			get { return (Orientation)(UID)HandednessProperty.Value; }
			set { HandednessProperty.Value = (UID)value; }
		}


		/// <summary>
		/// Written only by the two direction-change handlers; UpdateTransformation reads it to
		/// choose between the derived basis and identity.
		/// </summary>
		public bool ValidConfiguration
		{
			get { return ValidConfigurationProperty.Boolean; }
			private set { ValidConfigurationProperty.Boolean = value; }
		}


		public Quaternion Rotation
		{
			get { return RotationProperty.Value; }
			private set { RotationProperty.Value = value; }
		}


		public Real3 Scale
		{
			get { return ScaleProperty.Value; }
			private set { ScaleProperty.Value = value; }
		}


		public Real4x4 Matrix
		{
			get { return MatrixProperty.Value; }
			private set { MatrixProperty.Value = value; }
		}


		public Real4x4 InverseMatrix
		{
			get { return InverseMatrixProperty.Value; }
			private set { InverseMatrixProperty.Value = value; }
		}


		public GizmoOrientation Gizmo
		{
			// Returns null when the stored entity is not a GizmoOrientation, including before the
			// constructor assigns it.
			get { return GizmoProperty.Value as GizmoOrientation; }
			private set { GizmoProperty.Value = value; }
		}


		public GizmoBasisLabeling GizmoLabeling
		{
			get { return (GizmoBasisLabeling)(UID)GizmoLabelingProperty.Value; }
			set { GizmoLabelingProperty.Value = (UID)value; }
		}


		#region Derived

		/// <summary>
		/// Matrix never carries a translation, so transforming these unit vectors as positions
		/// gives the same result as transforming them as directions.
		/// </summary>
		public Real3 Leftward => Function.TransformPosition(Matrix, Real3.NegativeX1);

		public Real3 Rightward => Function.TransformPosition(Matrix, Real3.PositiveX1);

		public Real3 Backward => Function.TransformPosition(Matrix, Real3.NegativeX2);

		public Real3 Forward => Function.TransformPosition(Matrix, Real3.PositiveX2);

		public Real3 Downward => Function.TransformPosition(Matrix, Real3.NegativeX3);

		public Real3 Upward => Function.TransformPosition(Matrix, Real3.PositiveX3);

		#endregion


		#region Properties

		public IPropertyEnumeration UpwardDirectionProperty { get; }

		public IPropertyEnumeration ForwardDirectionProperty { get; }

		public IPropertyEnumeration HandednessProperty { get; }

		public IPropertyLogical ValidConfigurationProperty { get; }

		public IPropertyQuaternion RotationProperty { get; }

		public IPropertyReal3 ScaleProperty { get; }

		public IPropertyReal4x4 MatrixProperty { get; }

		public IPropertyReal4x4 InverseMatrixProperty { get; }

		public IPropertyEntity GizmoProperty { get; }

		public IPropertyEnumeration GizmoLabelingProperty { get; }

		#endregion


		#region Methods

		/// <summary>
		/// Reads ValidConfiguration but never sets it, so callers must update the flag before
		/// calling this.
		/// </summary>
		private void UpdateTransformation()
		{
			if (ValidConfiguration == true)
			{
				var up   = Real3.FromDirection(UpwardDirection);
				var fwd  = Real3.FromDirection(ForwardDirection);
				// Crossing forward with up gives the axis perpendicular to both; with up = -X2 and
				// forward = +X1 the standard cross product gives -X3. Parallel inputs would give
				// zero, which is why invalid pairs skip this branch.
				var left = Function.ProductCross(fwd, up);

				Rotation = Quaternion.FromRotationMatrix(Real3x3.FromRows(left, fwd, up));
				Scale    = Real3.One;

				if (Handedness == Orientation.LeftHanded)
				{
					// For axis directions, left is a unit axis vector, so Abs(left) has a single 1
					// and only that axis flips: left = -X3 gives Abs (0,0,1) and Scale (1,1,-1).
					Scale = Real3.One - 2 * Function.Abs(left);
				}

				InverseMatrix = Real4x4.AffineTransformation(Scale, Rotation, Real3.Zero);
				// The matrix is a rotation combined with a diagonal of ±1 and no translation, so
				// it is orthogonal and its transpose is its inverse.
				Matrix        = InverseMatrix.Transposed;
			}
			else
			{
				// Parallel up and forward give no usable basis, so both matrices fall back to
				// identity while Rotation and Scale keep their previous values.
				InverseMatrix = Real4x4.Identity;
				Matrix        = Real4x4.Identity;
			}

			// Runs in both branches, so Gizmo must already exist; the constructor creates it
			// before subscribing handlers or calling this method.
			Gizmo.Update();
		}

		#endregion


		#region Event handling

		/// <summary>
		/// Marks the configuration invalid when forward lies on the same axis as up, whatever the
		/// signs: up +X3 with forward -X3 is invalid, up +X3 with forward +X1 is valid. An up value
		/// outside these six leaves the flag unchanged.
		/// </summary>
		private void HandleUpwardDirectionChanged(object sender, ValueChangedArgs<UID> e)
		{
			if (UpwardDirection == Real3.Direction.PositiveX1 || UpwardDirection == Real3.Direction.NegativeX1)
			{
				if (ForwardDirection == Real3.Direction.PositiveX1 || ForwardDirection == Real3.Direction.NegativeX1)
				{
					ValidConfiguration = false;
				}
				else
				{
					ValidConfiguration = true;
				}
			}
			else if (UpwardDirection == Real3.Direction.PositiveX2 || UpwardDirection == Real3.Direction.NegativeX2)
			{
				if (ForwardDirection == Real3.Direction.PositiveX2 || ForwardDirection == Real3.Direction.NegativeX2)
				{
					ValidConfiguration = false;
				}
				else
				{
					ValidConfiguration = true;
				}
			}
			else if (UpwardDirection == Real3.Direction.PositiveX3 || UpwardDirection == Real3.Direction.NegativeX3)
			{
				if (ForwardDirection == Real3.Direction.PositiveX3 || ForwardDirection == Real3.Direction.NegativeX3)
				{
					ValidConfiguration = false;
				}
				else
				{
					ValidConfiguration = true;
				}
			}

			UpdateTransformation();
		}


		/// <summary>
		/// Mirrors the upward handler with the roles swapped, so the same pair yields the same
		/// flag.
		/// </summary>
		private void HandleForwardDirectionChanged(object sender, ValueChangedArgs<UID> e)
		{
			if (ForwardDirection == Real3.Direction.PositiveX1 || ForwardDirection == Real3.Direction.NegativeX1)
			{
				if (UpwardDirection == Real3.Direction.PositiveX1 || UpwardDirection == Real3.Direction.NegativeX1)
				{
					ValidConfiguration = false;
				}
				else
				{
					ValidConfiguration = true;
				}
			}
			else if (ForwardDirection == Real3.Direction.PositiveX2 || ForwardDirection == Real3.Direction.NegativeX2)
			{
				if (UpwardDirection == Real3.Direction.PositiveX2 || UpwardDirection == Real3.Direction.NegativeX2)
				{
					ValidConfiguration = false;
				}
				else
				{
					ValidConfiguration = true;
				}
			}
			else if (ForwardDirection == Real3.Direction.PositiveX3 || ForwardDirection == Real3.Direction.NegativeX3)
			{
				if (UpwardDirection == Real3.Direction.PositiveX3 || UpwardDirection == Real3.Direction.NegativeX3)
				{
					ValidConfiguration = false;
				}
				else
				{
					ValidConfiguration = true;
				}
			}

			UpdateTransformation();
		}


		/// <summary>
		/// Handedness does not affect validity, so only the transform is rebuilt.
		/// </summary>
		private void HandleHandednessChanged(object sender, ValueChangedArgs<UID> e)
		{
			UpdateTransformation();
		}


		/// <summary>
		/// Labeling affects only the gizmo, so the matrices stay as they are.
		/// </summary>
		private void HandleGizmoLabelingChanged(object sender, ValueChangedArgs<UID> e)
		{
			Gizmo.Update();
		}

		#endregion


		#region Lifecycle

		public WorkspaceBasis(ProjectWorkspace workspace) :
			base(UniqueId.CreateFromPRNG())
		{
			// The workspace is required because the gizmo created below is parented under its
			// Gizmos.
			Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));


			// Property initialization

			UpwardDirectionProperty = new PropertyEnumeration()
			{
				Caption = Format.Caption(nameof(UpwardDirection)),
				Type    = typeof(Real3.Direction),
				Value   = (UID)Real3.Direction.NegativeX2
			};
			// Defaults are up = -X2, forward = +X1 and right-handed. These lie on different axes,
			// so ValidConfiguration starts true. Matrix is derived at the end of the constructor
			// and again whenever a direction or handedness change fires a handler.
			AddFeature(UpwardDirectionProperty);

			ForwardDirectionProperty = new PropertyEnumeration()
			{
				Caption = Format.Caption(nameof(ForwardDirection)),
				Type    = typeof(Real3.Direction),
				Value   = (UID)Real3.Direction.PositiveX1
			};
			AddFeature(ForwardDirectionProperty);

			HandednessProperty = new PropertyEnumeration()
			{
				Caption = Format.Caption(nameof(Handedness)),
				Type    = typeof(Orientation),
				Value   = (UID)Orientation.RightHanded
			};
			AddFeature(HandednessProperty);

			// Set directly because the validity handlers are not yet subscribed; if the default
			// directions ever share an axis, this initial value must change with them.
			ValidConfigurationProperty = new PropertyLogical()
			{
				Caption  = Format.Caption(nameof(ValidConfiguration)),
				Editable = false,
				Boolean  = true
			};
			AddFeature(ValidConfigurationProperty);

			RotationProperty = new PropertyQuaternion()
			{
				Caption  = Format.Caption(nameof(Rotation)),
				Value    = Quaternion.Identity,
				Editable = false
			};
			AddFeature(RotationProperty);

			ScaleProperty = new PropertyReal3()
			{
				Caption  = Format.Caption(nameof(Scale)),
				Value    = Real3.One,
				Editable = false
			};
			AddFeature(ScaleProperty);

			MatrixProperty = new PropertyReal4x4()
			{
				Caption  = Format.Caption(nameof(Matrix)),
				Value    = Real4x4.Identity,
				Editable = false
			};
			AddFeature(MatrixProperty);

			InverseMatrixProperty = new PropertyReal4x4()
			{
				Caption  = Format.Caption(nameof(InverseMatrix)),
				Value    = Real4x4.Identity,
				Editable = false
			};
			AddFeature(InverseMatrixProperty);

			GizmoProperty = new PropertyEntity()
			{
				Caption = Format.Caption(nameof(Gizmo)),
				Type    = typeof(GizmoOrientation),
				Value   = null
			};
			// Starts null, and Gizmo reads null until the child is created below, so
			// UpdateTransformation must not run before then.
			AddFeature(GizmoProperty);

			GizmoLabelingProperty = new PropertyEnumeration()
			{
				Caption = Format.Caption(nameof(GizmoLabeling)),
				Type    = typeof(GizmoBasisLabeling),
				Value   = (UID)GizmoBasisLabeling.Technical
			};
			AddFeature(GizmoLabelingProperty);


			// Child entities

			Gizmo = new GizmoOrientation(this);
			Gizmo.Parent = Workspace.Gizmos;


			// Property event subscription

			UpwardDirectionProperty.ValueChanged   += HandleUpwardDirectionChanged;
			// Subscribing after all initial values are set means those assignments reach no
			// handler.
			ForwardDirectionProperty.ValueChanged  += HandleForwardDirectionChanged;
			HandednessProperty.ValueChanged        += HandleHandednessChanged;
			GizmoLabelingProperty.ValueChanged     += HandleGizmoLabelingChanged;

			// Computes Rotation, Scale and both matrices once from the defaults, since no change
			// event has run; for these defaults left is -X3 and Scale stays (1,1,1) because the
			// basis is right-handed.
			UpdateTransformation();
		}

		#endregion
	}
}
