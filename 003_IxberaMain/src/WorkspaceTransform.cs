/*
 * Keeps an entity's position, rotation and scale in two synchronized forms, parent-relative
 * (local) and world (global), as bindable properties, and caches the resulting transformation
 * matrix and its inverse. Writing any local or global property raises its ValueChanged handler.
 * That handler recomputes the other form from the parent's transform, rebuilds both matrices, then
 * pushes the change down by re-running each child's local updates. Each update runs inside
 * LegacyFeedbackGuard on a per-instance object, because its own setters raise change notifications
 * that call back into the update methods. The point, vector and conversion helpers read the cached
 * matrices and global values, so they reflect the last completed update.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main
{
	public sealed class WorkspaceTransform
		:
		Binding.PresentableEntity
	{
		private readonly WorkspaceEntity _entity;

		/// <summary>
		/// Guard key passed to LegacyFeedbackGuard by every update method of this instance; each
		/// child has its own object, and the cascades below call the child's update methods
		/// directly.
		/// </summary>
		private object _sync;

		public WorkspaceEntity Entity
		{
			get { return _entity; }
		}

		/// <summary>
		/// Values are mutually exclusive display modes, not bit flags:
		/// HandleVisibleComponentsChanged compares for equality and shows one group of properties
		/// per value. The default 0, GlobalComponents, matches the visibility set in the
		/// constructor.
		/// </summary>
		public enum Components : UInt64
		{
			GlobalComponents = 0,
			LocalComponents = 1,
			Matrix = 2,
			InverseMatrix = 3
		}

		public Components VisibleComponents
		{
			get { return (Components)VisibleComponentsProperty.Value; }
			set { VisibleComponentsProperty.Value = (UInt64)value; }
		}
		public Real3 LocalPosition
		{
			get { return LocalPositionProperty.Value; }
			set { LocalPositionProperty.Value = value; }
		}
		public Quaternion LocalRotation
		{
			get { return LocalRotationProperty.Value; }
			set { LocalRotationProperty.Value = value; }
		}
		public Real3 LocalScale
		{
			get { return LocalScaleProperty.Value; }
			set { LocalScaleProperty.Value = value; }
		}
		public Real3 GlobalPosition
		{
			get { return GlobalPositionProperty.Value; }
			set { GlobalPositionProperty.Value = value; }
		}
		public Quaternion GlobalRotation
		{
			get { return GlobalRotationProperty.Value; }
			set { GlobalRotationProperty.Value = value; }
		}
		public Real3 GlobalScale
		{
			get { return GlobalScaleProperty.Value; }
			set { GlobalScaleProperty.Value = value; }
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

		/// <summary>
		/// The six direction properties rotate the workspace's basis vector by GlobalRotation; when
		/// the entity has no workspace they fall back to fixed signed unit axes, such as negative
		/// X1 for left and positive X3 for up. They are computed on each read, not cached.
		/// </summary>
		public Real3 Leftward
		{
			get { return Quaternion.Apply(GlobalRotation, Entity.Workspace?.Basis.Leftward ?? Real3.NegativeX1); }
		}
		public Real3 Rightward
		{
			get { return Quaternion.Apply(GlobalRotation, Entity.Workspace?.Basis.Rightward ?? Real3.PositiveX1); }
		}
		public Real3 Backward
		{
			get { return Quaternion.Apply(GlobalRotation, Entity.Workspace?.Basis.Backward ?? Real3.NegativeX2); }
		}
		public Real3 Forward
		{
			get { return Quaternion.Apply(GlobalRotation, Entity.Workspace?.Basis.Forward ?? Real3.PositiveX2); }
		}
		public Real3 Downward
		{
			get { return Quaternion.Apply(GlobalRotation, Entity.Workspace?.Basis.Downward ?? Real3.NegativeX3); }
		}
		public Real3 Upward
		{
			get { return Quaternion.Apply(GlobalRotation, Entity.Workspace?.Basis.Upward ?? Real3.PositiveX3); }
		}

		public PropertyEnumeration VisibleComponentsProperty { get; }
		public PropertyReal3 LocalPositionProperty { get; }
		public PropertyQuaternion LocalRotationProperty { get; }
		public PropertyReal3 LocalScaleProperty { get; }
		public PropertyReal3 GlobalPositionProperty { get; }
		public PropertyQuaternion GlobalRotationProperty { get; }
		public PropertyReal3 GlobalScaleProperty { get; }
		public PropertyReal4x4 MatrixProperty { get; }
		public PropertyReal4x4 InverseMatrixProperty { get; }

		/// <summary>
		/// Initial values describe the identity transform: zero position, identity rotation and
		/// unit scale. These agree with the identity Matrix and InverseMatrix, so no update has to
		/// run at construction.
		/// </summary>
		public WorkspaceTransform(WorkspaceEntity entity) : base(UniqueId.CreateFromPRNG())
		{
			_entity = entity ?? throw new ArgumentNullException(nameof(entity));

			_sync = new object();

			VisibleComponentsProperty = new PropertyEnumeration() { Caption = "Visible Components", Type = typeof(Components), Value = 0UL };
			AddFeature(VisibleComponentsProperty);
			LocalPositionProperty = new PropertyReal3() { Caption = "Local Position", Value = Real3.Zero, Visible = false };
			AddFeature(LocalPositionProperty);
			LocalRotationProperty = new PropertyQuaternion() { Caption = "Local Rotation", Value = Quaternion.Identity, Visible = false };
			AddFeature(LocalRotationProperty);
			LocalScaleProperty = new PropertyReal3() { Caption = "Local Scale", Value = Real3.One, Visible = false };
			AddFeature(LocalScaleProperty);
			GlobalPositionProperty = new PropertyReal3() { Caption = "Global Position", Value = Real3.Zero, Visible = true };
			AddFeature(GlobalPositionProperty);
			GlobalRotationProperty = new PropertyQuaternion() { Caption = "Global Rotation", Value = Quaternion.Identity, Visible = true };
			AddFeature(GlobalRotationProperty);
			GlobalScaleProperty = new PropertyReal3() { Caption = "Global Scale", Value = Real3.One, Visible = true };
			AddFeature(GlobalScaleProperty);
			MatrixProperty = new PropertyReal4x4() { Caption = "Transformation Matrix", Value = Real4x4.Identity, Visible = false };
			AddFeature(MatrixProperty);
			InverseMatrixProperty = new PropertyReal4x4() { Caption = "Inverse Transformation Matrix", Value = Real4x4.Identity, Visible = false };
			AddFeature(InverseMatrixProperty);

			// Handlers are attached only after every initial Value has been assigned, so the
			// object initializers above do not trigger updates against a half-built transform.
			// Matrix and InverseMatrix get no handler; they are outputs written by UpdateMatrices.
			VisibleComponentsProperty.ValueChanged += HandleVisibleComponentsChanged;
			
			LocalPositionProperty.ValueChanged += 
				(object s, ValueChangedArgs<Real3> e) => { UpdateLocalPosition(e.CurrentValue); };

			LocalRotationProperty.ValueChanged += 
				(object s, ValueChangedArgs<Quaternion> e) => { UpdateLocalRotation(e.CurrentValue); };

			LocalScaleProperty.ValueChanged += 
				(object s, ValueChangedArgs<Real3> e) => { UpdateLocalScale(e.CurrentValue); };

			GlobalPositionProperty.ValueChanged += 
				(object s, ValueChangedArgs<Real3> e) => { UpdateGlobalPosition(e.CurrentValue); };

			GlobalRotationProperty.ValueChanged += 
				(object s, ValueChangedArgs<Quaternion> e) => { UpdateGlobalRotation(e.CurrentValue); };

			GlobalScaleProperty.ValueChanged += 
				(object s, ValueChangedArgs<Real3> e) => { UpdateGlobalScale(e.CurrentValue); };
		}

		/// <summary>
		/// Takes a global matrix apart and assigns scale, rotation and position through their
		/// properties, so each assignment runs the matching global update, recomputes the local
		/// value and cascades to children. Matrix is then rebuilt from the three parts by
		/// UpdateMatrices rather than stored as given.
		/// </summary>
		public void ParseMatrix(Real4x4 matrix)
		{
			Real3 scale;
			Quaternion rotation;
			Real3 position;

			matrix.DecomposeTransformation(out scale, out rotation, out position);

			GlobalScale = scale;
			GlobalRotation = rotation;
			GlobalPosition = position;
		}

		/// <summary>
		/// Re-runs the three global updates with the current global values, which recomputes the
		/// local values against the parent's current transform, rebuilds the matrices and cascades
		/// to children.
		/// </summary>
		public void Update()
		{
			UpdateGlobalScale(GlobalScale);
			UpdateGlobalRotation(GlobalRotation);
			UpdateGlobalPosition(GlobalPosition);
		}

		public Real3 ApplyToPoint(Real3 point)
		{
			return Function.TransformPosition(Matrix, point);
		}

		/// <summary>
		/// Unlike ApplyToPoint, no translation is applied: the vector is scaled by GlobalScale and
		/// then rotated by GlobalRotation.
		/// </summary>
		public Real3 ApplyToVector(Real3 vector)
		{
			return GlobalRotation * (GlobalScale * vector);
		}

		public Real3 ApplyToDirection(Real3 direction)
		{
			return Function.Normalization(GlobalRotation * (GlobalScale * direction));
		}

		/// <summary>
		/// Uses the inverted scale because a normal must stay perpendicular to its surface; under a
		/// non-uniform scale, stretching one axis tilts the surface toward it, so the normal must
		/// shrink along that axis. The result is normalized, since the inverted scale changes its
		/// length.
		/// </summary>
		public Real3 ApplyToNormal(Real3 direction)
		{
			return Function.Normalization(GlobalRotation * (GlobalScale.Inverted * direction));
		}

		/// <summary>
		/// Reads InverseMatrix, so it is only current after UpdateMatrices has run for the latest
		/// global values; a parent's call to this method is how a child turns its global position
		/// into a local one.
		/// </summary>
		public Real3 GlobalToLocal(Real3 position)
		{
			return Function.TransformPosition(InverseMatrix, position);
		}

		public Real3 LocalToGlobal(Real3 position)
		{
			return Function.TransformPosition(Matrix, position);
		}

		private void UpdateLocalPosition(Real3 localValue)
		{
			// Each setter below raises a ValueChanged that calls back into an update method of
			// this same transform with the same _sync. The guard decides whether that nested call
			// proceeds; when Lock returns false, the method exits without changing anything. Lock
			// and Unlock must stay paired on every path that passes this check.
			if (!LegacyFeedbackGuard.Lock(_sync)) return;

			if (Entity.Parent != null)
				GlobalPosition = Entity.Parent.Transform.LocalToGlobal(localValue);
			else
				GlobalPosition = localValue;

			// Must run before the child loop, because each child's UpdateLocalPosition calls this
			// transform's LocalToGlobal, which reads Matrix.
			UpdateMatrices();

			foreach (var child in Entity.Children)
				child.Transform.UpdateLocalPosition(child.Transform.LocalPosition);

			LegacyFeedbackGuard.Unlock(_sync);
		}

		private void UpdateLocalRotation(Quaternion localValue)
		{
			if (!LegacyFeedbackGuard.Lock(_sync)) return;

			if (Entity.Parent != null)
				GlobalRotation = Entity.Parent.Transform.GlobalRotation * localValue;
			else
				GlobalRotation = localValue;

			UpdateMatrices();

			// A parent rotation also swings the child's position around the parent, so each child
			// refreshes its global rotation first and then its global position.
			foreach (var child in Entity.Children)
			{
				child.Transform.UpdateLocalRotation(child.Transform.LocalRotation);
				child.Transform.UpdateLocalPosition(child.Transform.LocalPosition);
			}

			LegacyFeedbackGuard.Unlock(_sync);
		}

		private void UpdateLocalScale(Real3 localValue)
		{
			if (!LegacyFeedbackGuard.Lock(_sync)) return;

			if (Entity.Parent != null)
				GlobalScale = Entity.Parent.Transform.GlobalScale * localValue;
			else
				GlobalScale = localValue;

			UpdateMatrices();

			// Each child redoes scale, rotation and position in that order. Each call rebuilds the
			// child's own matrix, and with position last that matrix ends up with all three global
			// parts current.
			foreach (var child in Entity.Children)
			{
				child.Transform.UpdateLocalScale(child.Transform.LocalScale);
				child.Transform.UpdateLocalRotation(child.Transform.LocalRotation);
				child.Transform.UpdateLocalPosition(child.Transform.LocalPosition);
			}

			LegacyFeedbackGuard.Unlock(_sync);
		}

		private void UpdateGlobalPosition(Real3 globalValue)
		{
			if (!LegacyFeedbackGuard.Lock(_sync)) return;

			// Converts with the parent's InverseMatrix; with no parent, the local and global
			// values are the same.
			if (Entity.Parent != null)
				LocalPosition = Entity.Parent.Transform.GlobalToLocal(globalValue);
			else
				LocalPosition = globalValue;

			UpdateMatrices();

			foreach (var child in Entity.Children)
				child.Transform.UpdateLocalPosition(child.Transform.LocalPosition);

			LegacyFeedbackGuard.Unlock(_sync);
		}

		private void UpdateGlobalRotation(Quaternion globalValue)
		{
			if (!LegacyFeedbackGuard.Lock(_sync)) return;

			if (Entity.Parent != null)
				LocalRotation = Entity.Parent.Transform.GlobalRotation.Inverted * globalValue;
			else
				LocalRotation = globalValue;

			UpdateMatrices();

			foreach (var child in Entity.Children)
			{
				child.Transform.UpdateLocalRotation(child.Transform.LocalRotation);
				child.Transform.UpdateLocalPosition(child.Transform.LocalPosition);
			}

			LegacyFeedbackGuard.Unlock(_sync);
		}

		/// <summary>
		/// For example, setting GlobalScale on a root entity copies the value to LocalScale and
		/// rebuilds both matrices. Each child then rebuilds its global scale from its own unchanged
		/// LocalScale, followed by rotation and position, and repeats the same for its own
		/// children.
		/// </summary>
		private void UpdateGlobalScale(Real3 globalValue)
		{
			if (!LegacyFeedbackGuard.Lock(_sync)) return;

			// The parent's inverted scale undoes the multiplication that UpdateLocalScale applies,
			// so the two directions stay consistent.
			if (Entity.Parent != null)
				LocalScale = Entity.Parent.Transform.GlobalScale.Inverted * globalValue;
			else
				LocalScale = globalValue;

			UpdateMatrices();

			foreach (var child in Entity.Children)
			{
				child.Transform.UpdateLocalScale(child.Transform.LocalScale);
				child.Transform.UpdateLocalRotation(child.Transform.LocalRotation);
				child.Transform.UpdateLocalPosition(child.Transform.LocalPosition);
			}

			LegacyFeedbackGuard.Unlock(_sync);
		}

		/// <summary>
		/// The only writer of Matrix and InverseMatrix. Both are built from the global parts, so
		/// Matrix maps a position expressed relative to this entity to a global one, which is how
		/// children use it through LocalToGlobal.
		/// </summary>
		private void UpdateMatrices()
		{
			Matrix = Real4x4.AffineTransformation(GlobalScale, GlobalRotation, GlobalPosition);
			InverseMatrix = Matrix.Inverted;
		}

		/// <summary>
		/// Shows exactly one group per mode and hides the rest; a value outside the four members
		/// matches no branch and leaves visibility as it was.
		/// </summary>
		private void HandleVisibleComponentsChanged(object sender, ValueChangedArgs<UInt64> e)
		{
			if (VisibleComponents is Components.GlobalComponents)
			{
				LocalPositionProperty.Visible = false;
				LocalRotationProperty.Visible = false;
				LocalScaleProperty.Visible = false;
				GlobalPositionProperty.Visible = true;
				GlobalRotationProperty.Visible = true;
				GlobalScaleProperty.Visible = true;
				MatrixProperty.Visible = false;
				InverseMatrixProperty.Visible = false;
			}
			else if (VisibleComponents is Components.LocalComponents)
			{
				LocalPositionProperty.Visible = true;
				LocalRotationProperty.Visible = true;
				LocalScaleProperty.Visible = true;
				GlobalPositionProperty.Visible = false;
				GlobalRotationProperty.Visible = false;
				GlobalScaleProperty.Visible = false;
				MatrixProperty.Visible = false;
				InverseMatrixProperty.Visible = false;
			}
			else if (VisibleComponents is Components.Matrix)
			{
				LocalPositionProperty.Visible = false;
				LocalRotationProperty.Visible = false;
				LocalScaleProperty.Visible = false;
				GlobalPositionProperty.Visible = false;
				GlobalRotationProperty.Visible = false;
				GlobalScaleProperty.Visible = false;
				MatrixProperty.Visible = true;
				InverseMatrixProperty.Visible = false;
			}
			else if (VisibleComponents is Components.InverseMatrix)
			{
				LocalPositionProperty.Visible = false;
				LocalRotationProperty.Visible = false;
				LocalScaleProperty.Visible = false;
				GlobalPositionProperty.Visible = false;
				GlobalRotationProperty.Visible = false;
				GlobalScaleProperty.Visible = false;
				MatrixProperty.Visible = false;
				InverseMatrixProperty.Visible = true;
			}
		}
	}
}
