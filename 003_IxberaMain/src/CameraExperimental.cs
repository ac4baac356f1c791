using System;
using Ixbera.Base;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
  /// <summary>
  /// The orbit is expressed as offsets from the rotation locked on a middle-button press, not as
  /// cumulative increments of the current rotation.
  /// </summary>
  public class CameraExperimental : CameraOrbiting
  {
    private double RelativeLongitude { get; set; }
    private double RelativeLatitude { get; set; }
    private double RelativeInclination { get; set; }
    private Quaternion LockedRotation { get; set; }

    public override void Rotate(Real2 screenDelta)
    {
      if (Workspace is not null && UpdateGuard.TryEnter())
      {
        if (Workspace.Basis.Handedness == Orientation.LeftHanded)
        {
          // Input is mirrored for a clockwise basis so drag direction feels the same in both
          // handednesses.
          screenDelta = -screenDelta;
        }

        RelativeLongitude -= screenDelta.X2 * RotatingSpeed * (2.0 * Math.PI);
        RelativeLatitude -= screenDelta.X1 * RotatingSpeed * (2.0 * Math.PI);

        // Latitude about Upward is applied before longitude about Rightward, both right of
        // LockedRotation, so the offsets act in the locked local frame.
        Rotation = LockedRotation
          * Quaternion.FromAxisAngle(Workspace.Basis.Upward, RelativeLatitude)
          * Quaternion.FromAxisAngle(Workspace.Basis.Rightward, RelativeLongitude);

        Position = Target + Transform.Backward * Elevation;

        UpdateGuard.Exit();
      }

      Update();
    }

    public override void Tilt(double deltaAngle)
    {
      if (Workspace is not null && UpdateGuard.TryEnter())
      {
        if (Workspace.Basis.Handedness == Orientation.LeftHanded)
        {
          deltaAngle = -deltaAngle;
        }

        RelativeInclination += deltaAngle;
        // Tilt rebuilds from LockedRotation alone, so any rotate offsets since the lock are
        // dropped here.
        Rotation = LockedRotation * Quaternion.FromAxisAngle(Workspace.Basis.Forward, RelativeInclination);

        Position = Target + Transform.Backward * Elevation;

        UpdateGuard.Exit();
      }

      Update();
    }

    protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
    {
      // The lock is taken on the middle press that starts rotating and tilting, over a view
      // showing this camera.
      if (e.HoveredView?.Camera == this && e.Button == MouseButton.Middle)
      {
        LockRotation();
      }

      base.OnMouseButtonPressed(e);
    }

    private void LockRotation()
    {
      RelativeLongitude = 0.0;
      RelativeLatitude = 0.0;
      RelativeInclination = 0.0;
      LockedRotation = Rotation;
    }
  }
}
