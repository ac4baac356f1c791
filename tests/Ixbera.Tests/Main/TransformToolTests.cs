using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Main;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class TransformToolTests
	{
		/// <summary>
		/// The project's workspace creates its transform tool; the tool's mode attaches exactly one
		/// of its gizmos to the pivot gizmo, which sits among the workspace's gizmos.
		/// </summary>
		[Fact]
		public void TransformToolGizmoFollowsItsMode()
		{
			Screen.Start((application, screen) =>
			{
				var workspace = screen.NewProject().Workspace;
				var tool = workspace.TransformTool;
				Assert.Same(workspace.Gizmos, tool.PivotGizmo.Parent);
				Assert.Equal(TransformAxis.None, tool.Axis);
				Assert.Equal(TransformOrientation.Global, tool.Orientation);
				Assert.Null(tool.TranslationGizmo.Parent);

				tool.Mode = TransformMode.Rotation;
				Assert.Same(tool.PivotGizmo, tool.RotationGizmo.Parent);
				Assert.Null(tool.TranslationGizmo.Parent);
				Assert.Null(tool.ScaleGizmo.Parent);

				tool.Mode = TransformMode.Translation;
				Assert.Same(tool.PivotGizmo, tool.TranslationGizmo.Parent);
				Assert.Null(tool.RotationGizmo.Parent);
			});
		}

		/// <summary>
		/// With the bounding box centre as pivot, the pivot gizmo sits at the centre of the selection,
		/// here an annotation away from the origin.
		/// </summary>
		[Fact]
		public void BoundingBoxCenterPivotSitsAtTheSelection()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				var tool = project.Workspace.TransformTool;
				project.Annotations.Add();
				var annotation = project.Data.Annotations.Cast<Annotation>().Single();
				annotation.Position = new Real3(10, 20, 30);
				annotation.Gizmo.Selected = true;

				tool.Pivot = TransformPivot.BoundingBoxCenter;
				Assert.Equal(new Real3(10, 20, 30), tool.PivotGizmo.Transform.GlobalPosition);
			});
		}
	}
}
