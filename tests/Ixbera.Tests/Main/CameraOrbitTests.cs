using System;

using Ixbera.Base.Async;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Main;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class CameraOrbitTests
	{
		/// <summary>
		/// The primary view shows the project's workspace through its own camera, as the editor page
		/// binds them; the view's mouse events reach the workspace through its root. A middle press
		/// starts orbiting, and the orbit starts from the camera's rotation (a preset view here), not
		/// from a rotation locked earlier.
		/// </summary>
		[Fact]
		public void OrbitingAfterAMiddlePressStartsFromTheCameraRotation()
		{
			Screen.Start((application, screen) =>
			{
				var workspace = screen.NewProject().Workspace;
				var view = application.UserInterface.PrimaryView;
				view.Workspace = workspace;
				var camera = new CameraExperimental { Parent = workspace.Cameras };
				view.Camera = camera;
				var preset = Quaternion.FromAxisAngle(Real3.PositiveX3, Math.PI / 2);
				camera.Rotation = preset;

				var center = new Real2(0.5, 0.5);
				workspace.Root.ForwardMouseButtonPressedEvent(new MouseButtonEventArgs(view, MouseButtonState.Down, MouseButton.Middle, center, default(FragmentData), default(WorldRay)));
				workspace.Root.ForwardMouseCursorMovedEvent(new MouseCursorEventArgs(view, center, Real2.Zero, default(FragmentData), default(WorldRay)));

				Assert.Equal(preset.X, camera.Rotation.X, 9);
				Assert.Equal(preset.Y, camera.Rotation.Y, 9);
				Assert.Equal(preset.Z, camera.Rotation.Z, 9);
				Assert.Equal(preset.W, camera.Rotation.W, 9);
			});
		}

		/// <summary>
		/// A floating camera in the workspace, told to look at a point, turns toward it and keeps that
		/// direction; a rotation set on it is kept too.
		/// </summary>
		[Fact]
		public void FloatingCameraKeepsATargetOrRotationSetOnIt()
		{
			Screen.Start((application, screen) =>
			{
				var workspace = screen.NewProject().Workspace;
				var camera = new CameraFloating { Parent = workspace.Cameras };
				var direction = (workspace.Basis.Rightward + workspace.Basis.Forward).Normalized;
				camera.Target = camera.Position + direction * 5;

				Assert.Equal(direction.X, camera.Transform.Forward.X, 9);
				Assert.Equal(direction.Y, camera.Transform.Forward.Y, 9);
				Assert.Equal(direction.Z, camera.Transform.Forward.Z, 9);

				var preset = Quaternion.FromAxisAngle(Real3.PositiveX3, Math.PI / 2);
				camera.Rotation = preset;
				Assert.Equal(preset.X, camera.Rotation.X, 9);
				Assert.Equal(preset.Y, camera.Rotation.Y, 9);
				Assert.Equal(preset.Z, camera.Rotation.Z, 9);
				Assert.Equal(preset.W, camera.Rotation.W, 9);
			});
		}
	}
}
