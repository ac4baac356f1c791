/*
 * Holds a camera's settings as bindable properties and turns them into projection matrices, and
 * moves the camera to a target, position and up direction (a CameraAngle), either at once through
 * Adjust or over half a second through a coroutine. Each property is registered as a feature, and
 * the plain accessors only read or write its Value; Position and Rotation are bound to the
 * transform's global position and rotation. Adjust writes Target, Position and Rotation inside
 * UpdateGuard and then calls the abstract Update, while subclasses answer property changes through
 * the abstract handlers. GetAdjustmentAngle and GetAngleToLocator work out the angles that the
 * Adjust and BeginAdjust overloads move to.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
  public abstract class CameraEntity : WorkspaceEntity
  {
    /// <summary>
    /// Current camera angle as reported by the subclass; an animation starts from it and
    /// GetAngleToLocator takes its up direction.
    /// </summary>
    public abstract CameraAngle
      Angle
      {
        get;
      }
    public IPropertyEnumeration
      ProjectionModeProperty
      {
        get;
      }
    /// <summary>
    /// The enumeration property stores its value as UInt64, so the mode is cast both ways.
    /// </summary>
    public CameraProjectionMode
      ProjectionMode
      {
        get
        {
          return (CameraProjectionMode)ProjectionModeProperty.Value;
        }
        set
        {
          ProjectionModeProperty.Value = (UInt64)value;
        }
      }
    public IPropertyReal
      NearPlaneProperty
      {
        get;
      }
    public Double
      NearPlane
      {
        get
        {
          return NearPlaneProperty.Value;
        }
        set
        {
          NearPlaneProperty.Value = value;
        }
      }
    public IPropertyReal
      FarPlaneProperty
      {
        get;
      }
    public Double
      FarPlane
      {
        get
        {
          return FarPlaneProperty.Value;
        }
        set
        {
          FarPlaneProperty.Value = value;
        }
      }
    public IPropertyReal
      FieldOfViewProperty
      {
        get;
      }
    public Double
      FieldOfView
      {
        get
        {
          return FieldOfViewProperty.Value;
        }
        set
        {
          FieldOfViewProperty.Value = value;
        }
      }
    public IPropertyReal
      OrthographicSizeProperty
      {
        get;
      }
    public Double
      OrthographicSize
      {
        get
        {
          return OrthographicSizeProperty.Value;
        }
        set
        {
          OrthographicSizeProperty.Value = value;
        }
      }
    public IPropertyEntity
      OrientationGizmoProperty
      {
        get;
      }
    /// <summary>
    /// The `as` cast yields null when the stored entity is not a GizmoEntity.
    /// </summary>
    public GizmoEntity
      OrientationGizmo
      {
        get
        {
          return OrientationGizmoProperty.Value as GizmoEntity;
        }
        private set
        {
          OrientationGizmoProperty.Value = value;
        }
      }
    public IPropertyReal3
      TargetProperty
      {
        get;
      }
    public Real3
      Target
      {
        get
        {
          return TargetProperty.Value;
        }
        set
        {
          TargetProperty.Value = value;
        }
      }
    public IPropertyReal3
      PositionProperty
      {
        get;
      }
    public Real3
      Position
      {
        get
        {
          return PositionProperty.Value;
        }
        set
        {
          PositionProperty.Value = value;
        }
      }
    /// <summary>
    /// Read from the transform, so it follows whatever Rotation was last written.
    /// </summary>
    public Real3
      Upward
      {
        get
        {
          return Transform.Upward;
        }
      }
    public IPropertyQuaternion
      RotationProperty
      {
        get;
      }
    public Quaternion
      Rotation
      {
        get
        {
          return RotationProperty.Value;
        }
        set
        {
          RotationProperty.Value = value;
        }
      }
    public IPropertyReal2
      ScaleProperty
      {
        get;
      }
    public Real2
      Scale
      {
        get
        {
          return ScaleProperty.Value;
        }
        set
        {
          ScaleProperty.Value = value;
        }
      }

    /// <summary>
    /// Adjust writes the camera properties only when TryEnter succeeds and exits afterwards; a call
    /// made while the guard is held skips the writes but still reaches Update.
    /// </summary>
    protected FeedbackGuard
      UpdateGuard
      {
        get;
        set;
      }
    /// <summary>
    /// The one adjustment animation in flight, or null; BeginAdjust cancels it before starting
    /// another.
    /// </summary>
    protected ITask
      AnimationTask
      {
        get;
        set;
      }

    /// <summary>
    /// The running animation is cancelled first so two coroutines never drive the camera at once;
    /// the new one starts from the current Angle and runs on the user interface's animation clock.
    /// </summary>
    public void BeginAdjust(CameraAngle angle)
    {
      if (AnimationTask != null)
      {
        AnimationTask.Cancel();
        AnimationTask = null;
      }

      var animation = new AdjustAnimation(this, angle, TimeSpan.FromSeconds(0.5));
      AnimationTask = new CoroutineTask(animation.AdjustCoroutine, nameof(AdjustAnimation.AdjustCoroutine), Application.Instance.UserInterface.AnimationClock);
      AnimationTask.Execute();
    }

    /// <summary>
    /// When bounds.IsPositive is false the unit cube is framed instead, so the framing distance
    /// comes from a real diagonal.
    /// </summary>
    public void BeginAdjust(CameraViewDirection direction, AlignedBox bounds)
    {
      if (bounds.IsPositive)
      {
        BeginAdjust(GetAdjustmentAngle(direction, bounds));
      }
      else
      {
        BeginAdjust(GetAdjustmentAngle(direction, AlignedBox.UnitCube));
      }
    }

    public void BeginAdjust(Real3 direction, AlignedBox bounds)
    {
      if (bounds.IsPositive)
      {
        BeginAdjust(GetAdjustmentAngle(direction, bounds));
      }
      else
      {
        BeginAdjust(GetAdjustmentAngle(direction, AlignedBox.UnitCube));
      }
    }

    public void BeginAdjustToLocator()
    {
      BeginAdjust(GetAngleToLocator());
    }

    /// <summary>
    /// Position is written twice: once from the angle, then again after Rotation is set, because
    /// Transform.Backward only points along the new view axis after the rotation, so the camera
    /// ends exactly `distance` behind Target on its own axis.
    /// </summary>
    public void Adjust(CameraAngle angle)
    {
      if (Workspace != null && UpdateGuard.TryEnter())
      {
        var delta = angle.Target - angle.Position;
        var distance = delta.Magnitude;
        delta /= distance;

        Target = angle.Target;
        Position = angle.Position;
        // `delta` is now the unit view direction, which FromLookRotation uses as the forward
        // column.
        Rotation = FromLookRotation(delta, angle.Upward, Workspace.Basis);
        Position = Target + Transform.Backward * distance;
        UpdateGuard.Exit();
      }

      Update();
    }

    public void Adjust(CameraViewDirection direction, AlignedBox bounds)
    {
      if (bounds.IsPositive)
      {
        Adjust(GetAdjustmentAngle(direction, bounds));
      }
      else
      {
        Adjust(GetAdjustmentAngle(direction, AlignedBox.UnitCube));
      }
    }

    public void Adjust(Real3 direction, AlignedBox bounds)
    {
      if (bounds.IsPositive)
      {
        Adjust(GetAdjustmentAngle(direction, bounds));
      }
      else
      {
        Adjust(GetAdjustmentAngle(direction, AlignedBox.UnitCube));
      }
    }

    public void AdjustToLocator()
    {
      Adjust(GetAngleToLocator());
    }

    /// <summary>
    /// Any mode other than perspective or orthographic returns `new Real4x4()`.
    /// </summary>
    public virtual Real4x4 FindProjectionMatrix(double aspectRatio)
    {
      if (ProjectionMode == CameraProjectionMode.Perspective)
      {
        return CreatePerspectiveMatrix(aspectRatio);
      }
      else if (ProjectionMode == CameraProjectionMode.Orthographic)
      {
        return CreateOrthographicMatrix(aspectRatio);
      }
      else
      {
        return new Real4x4();
      }
    }

    /// <summary>
    /// Depth is reversed: with w' = -z, a point at z = -NearPlane maps to depth 1 and one at z =
    /// -FarPlane to 0. For example, FieldOfView 90 gives a cotangent of 1, and with aspect 2 and
    /// unit Scale the horizontal term is 0.5.
    /// </summary>
    public Real4x4 CreatePerspectiveMatrix(double aspectRatio)
    {
      var verticalAngle = 0.5 * FieldOfView * Constant.DegToRad;

      // Scale.X2 stretches the vertical axis and Scale.X1 the horizontal one, by multiplying the
      // cotangents.
      var cotVerticalAngle = Scale.X2 * Math.Cos(verticalAngle) / Math.Sin(verticalAngle);
      var cotHorizontalAngle = Scale.X1 * cotVerticalAngle / aspectRatio;
      var nearFar = -NearPlane / (NearPlane - FarPlane);

      return new Real4x4
      (
        cotHorizontalAngle, 0.0, 0.0, 0.0,
        0.0, cotVerticalAngle, 0.0, 0.0,
        0.0, 0.0, nearFar, FarPlane * nearFar,
        0.0, 0.0, -1.0, 0.0
      );
    }

    /// <summary>
    /// OrthographicSize is the full visible height: the default 5 gives scaleY 0.4, so y = 2.5 maps
    /// to 1, and the width is 5 times the aspect ratio. Depth maps z = -NearPlane to 1 and z =
    /// -FarPlane to -1.
    /// </summary>
    public Real4x4 CreateOrthographicMatrix(double aspectRatio)
    {
      var scaleX = Scale.X1 * 2.0 / (OrthographicSize * aspectRatio);
      var scaleY = Scale.X2 * 2.0 / OrthographicSize;
      var scaleZ = 2.0 / (FarPlane - NearPlane);
      var offsetZ = (FarPlane + NearPlane) / (FarPlane - NearPlane);

      return new Real4x4
      (
        scaleX, 0.0, 0.0, 0.0,
        0.0, scaleY, 0.0, 0.0,
        0.0, 0.0, scaleZ, offsetZ,
        0.0, 0.0, 0.0, 1.0
      );
    }

    /// <summary>
    /// Height of the perspective view at a distance, ignoring Scale: FieldOfView 90 and distance 10
    /// give 2 × 1 × 10 = 20.
    /// </summary>
    public double GetVerticalSizeAt(double distance)
    {
      return 2.0 * Function.Tan(0.5 * FieldOfView * Constant.DegToRad) * distance;
    }

    /// <summary>
    /// Position and Rotation take a Source rather than a Value, so they start from and follow the
    /// transform.
    /// </summary>
    public CameraEntity()
    {
      ProjectionModeProperty = new PropertyEnumeration()
      {
        Caption = Format.Caption("ProjectionMode"),
        Type = typeof(CameraProjectionMode),
        Value = (UInt64)CameraProjectionMode.Perspective,
      };
      AddFeature(ProjectionModeProperty);

      NearPlaneProperty = new PropertyReal()
      {
        Caption = Format.Caption("NearPlane"),
        Value = 1.0,
      };
      AddFeature(NearPlaneProperty);

      FarPlaneProperty = new PropertyReal()
      {
        Caption = Format.Caption("FarPlane"),
        Value = 100000.0,
      };
      AddFeature(FarPlaneProperty);

      FieldOfViewProperty = new PropertyReal()
      {
        Caption = Format.Caption("FieldOfView"),
        Value = 45.0,
      };
      AddFeature(FieldOfViewProperty);

      OrthographicSizeProperty = new PropertyReal()
      {
        Caption = Format.Caption("OrthographicSize"),
        Value = 5.0,
      };
      AddFeature(OrthographicSizeProperty);

      OrientationGizmoProperty = new PropertyEntity()
      {
        Caption = Format.Caption("OrientationGizmo"),
        Value = null
      };
      AddFeature(OrientationGizmoProperty);

      TargetProperty = new PropertyReal3()
      {
        Caption = "Target",
        Value = Real3.Zero,
      };
      AddFeature(TargetProperty);

      PositionProperty = new PropertyReal3()
      {
        Caption = "Position",
        Source = Transform.GlobalPositionProperty,
      };
      AddFeature(PositionProperty);

      RotationProperty = new PropertyQuaternion()
      {
        Caption = "Rotation",
        Source = Transform.GlobalRotationProperty,
      };
      AddFeature(RotationProperty);

      // The coercion takes the absolute value and clamps it to at least 1e-6, so -2 becomes 2 and
      // 0 becomes 1e-6.
      ScaleProperty = new PropertyReal2()
      {
        Caption = "Scale",
        Precision = 6,
        Value = Real2.One,
        Coercion = (x) => Function.Clamp(Function.Abs(x), 1e-6, Double.MaxValue),
      };
      AddFeature(ScaleProperty);

      UpdateGuard = new FeedbackGuard();

      // Handlers are attached only after every property has its initial value, so setting the
      // defaults raises none of the abstract handlers.
      OrthographicSizeProperty.ValueChanged += HandleOrthographicSizeChanged;
      PositionProperty.ValueChanged += HandlePositionChanged;
      RotationProperty.ValueChanged += HandleRotationChanged;
      ScaleProperty.ValueChanged += HandleScaleChanged;
      TargetProperty.ValueChanged += HandleTargetChanged;
    }

    protected abstract void Update();
    protected abstract void HandleOrthographicSizeChanged(object sender, ValueChangedArgs<double> e);
    protected abstract void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e);
    protected abstract void HandleRotationChanged(object sender, ValueChangedArgs<Quaternion> e);
    protected abstract void HandleScaleChanged(object sender, ValueChangedArgs<Real2> e);
    protected abstract void HandleTargetChanged(object sender, ValueChangedArgs<Real3> e);

    /// <summary>
    /// Without a workspace a default angle is returned. Each named direction is the way the camera
    /// looks, so the camera sits on the opposite side of the box centre: for Backward it is placed
    /// along Basis.Forward from the target.
    /// </summary>
    protected CameraAngle GetAdjustmentAngle(CameraViewDirection direction, AlignedBox bounds)
    {
      if (Workspace is null)
      {
        return new CameraAngle();
      }

      var angle = new CameraAngle();
      angle.Target = bounds.Center;
      angle.Position = Real3.Zero;
      angle.Upward = Workspace.Basis.Upward;

      // The box diagonal fills about two thirds of the view height: FieldOfView 45 gives tan 22.5°
      // ≈ 0.414, and a diagonal of 10 gives about 16.1.
      var distance = bounds.Diagonal / (1.5 * Function.Tan(0.5 * FieldOfView * Constant.DegToRad));

      switch (direction)
      {
        case CameraViewDirection.Backward:
          angle.Position = angle.Target - Workspace.Basis.Backward * distance;
          break;
        case CameraViewDirection.Downward:
          angle.Position = angle.Target - Workspace.Basis.Downward * distance;
          // Looking straight down or up makes world up parallel to the view, so Forward serves as
          // up instead.
          angle.Upward = Workspace.Basis.Forward;
          break;
        case CameraViewDirection.Forward:
          angle.Position = angle.Target - Workspace.Basis.Forward * distance;
          break;
        case CameraViewDirection.Leftward:
          angle.Position = angle.Target - Workspace.Basis.Leftward * distance;
          break;
        case CameraViewDirection.Oblique:
          // Places the camera up, right and behind the centre, so it looks down across the box
          // diagonally.
          angle.Position = angle.Target + (Workspace.Basis.Rightward + Workspace.Basis.Backward + Workspace.Basis.Upward).Normalized * distance;
          break;
        case CameraViewDirection.Rightward:
          angle.Position = angle.Target - Workspace.Basis.Rightward * distance;
          break;
        case CameraViewDirection.Upward:
          angle.Position = angle.Target - Workspace.Basis.Upward * distance;
          angle.Upward = Workspace.Basis.Forward;
          break;
        case CameraViewDirection.Current:
          // Keeps the current orientation and only backs the camera away from the new centre; enum
          // values not listed leave Position at zero.
          angle.Position = angle.Target + Transform.Backward * distance;
          angle.Upward = Transform.Upward;
          break;

      }

      return angle;
    }

    /// <summary>
    /// `direction` is the view direction and is not normalized here, so a longer vector puts the
    /// camera proportionally further away.
    /// </summary>
    protected CameraAngle GetAdjustmentAngle(Real3 direction, AlignedBox bounds)
    {
      if (Workspace is null)
      {
        return new CameraAngle();
      }

      var angle = new CameraAngle();

      var distance = bounds.Diagonal / (1.5 * Function.Tan(0.5 * FieldOfView * Constant.DegToRad));
      angle.Target = bounds.Center;
      angle.Position = bounds.Center - distance * direction;

      Real3 view = angle.Target - angle.Position;
      angle.Upward = Workspace.Basis.Upward;
      // A near-zero cross product means the view runs along world up, which cannot serve as up, so
      // Forward is used.
      if (Function.IsApproxZero(Function.ProductCross(angle.Upward, view), 1e-6))
      {
        angle.Upward = Workspace.Basis.Forward;
      }

      return angle;
    }

    /// <summary>
    /// Keeps the current distance from target to position, puts the camera that far out along the
    /// locator's normal, and aims it back at a point NearPlane off the locator surface.
    /// </summary>
    protected CameraAngle GetAngleToLocator()
    {
      var angle = new CameraAngle();
      var oldLocator = Workspace.Locator;

      var deltaX = Function.Distance(Target, Position);
      angle.Position = oldLocator.Position + oldLocator.Normal * deltaX;
      angle.Target = oldLocator.Position + oldLocator.Normal * NearPlane;
      angle.Upward = Angle.Upward;

      return angle;
    }

    /// <summary>
    /// Builds a frame whose columns are side, forward and up, re-deriving the up column so it is
    /// perpendicular to forward even when `upward` is not. It then multiplies by the basis inverse
    /// and converts the 3×3 part to a quaternion. The sign flips the cross-product order for left-
    /// and right-handed bases.
    /// </summary>
    protected static Quaternion FromLookRotation(Real3 forward, Real3 upward, WorkspaceBasis basis)
    {
      var sideSign = basis.Handedness == Orientation.LeftHanded ? 1.0 : -1.0;
      Real3 sideway = Function.ProductCross((sideSign * upward), forward).Normalized;
      Real3 trueUpward = Function.ProductCross((sideSign * forward), sideway).Normalized;

      var matrix = Function.ProductMatrix(Real4x4.FromColumns
      (
        new Real4(sideway, 0.0),
        new Real4(forward, 0.0),
        new Real4(trueUpward, 0.0),
        new Real4(0.0, 0.0, 0.0, 1.0)
      ), basis.InverseMatrix);

      return Quaternion.FromRotationMatrix(Real3x3.FromColumns
      (
        matrix.GetColumn(0).XYZ,
        matrix.GetColumn(1).XYZ,
        matrix.GetColumn(2).XYZ
      ));
    }

    public class AdjustAnimation
    {
      public CameraEntity
        Camera
        {
          get;
        }
      public CameraAngle
        StartAngle
        {
          get;
        }
      public CameraAngle
        EndAngle
        {
          get;
        }
      public TimeSpan
        Duration
        {
          get;
        }

      /// <summary>
      /// `t` runs from 0 to just below 1 in clock steps; with a 0.5 s duration and 0.1 s frames it
      /// takes 0, 0.2, 0.4, 0.6, 0.8. The final Adjust lands exactly on EndAngle.
      /// </summary>
      public System.Collections.IEnumerator AdjustCoroutine(ICoroutineExecution execution)
      {
        for (var time = new TimeSpan(); time < Duration; time += execution.DeltaTime)
        {
          var t = time.TotalSeconds / Duration.TotalSeconds;
          Camera.Adjust(CameraAngle.Interpolate(Camera.Workspace.Basis, StartAngle, EndAngle, t));
          // Yielding null waits for the next tick of the animation clock.
          yield return null;
        }

        Camera.Adjust(EndAngle);
      }

      public AdjustAnimation(CameraEntity camera, CameraAngle angle, TimeSpan duration)
      {
        Camera = camera;
        // Captured at construction, so a cancelled animation's midway angle becomes the new start.
        StartAngle = camera.Angle;
        EndAngle = angle;
        Duration = duration;
      }
    }
  }
}
