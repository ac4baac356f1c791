using System.Linq;
using System.Reflection;
using System.Threading;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Geometry;
using Ixbera.Main.Data;
using Ixbera.Main.Plotting;
using Ixbera.Tests.Interop;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class CurveEditingTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The material's "show thermal conductivity" command asks for a licensed feature, so the
		/// test takes the path below that gate: the spline editor opened on a casting material's
		/// curve with the solidus and liquidus lines, a knot inserted by the editor's command and
		/// moved through its gizmo, the knots sorted, and the curve sampled again for the plot.
		/// </summary>
		[Fact]
		public void SplineEditorEditsTheThermalConductivityOfACastingMaterial()
		{
			var application = Application.Instance;
			var fields = new[] { "_dataProvider", "_modelingKernel", "_dataEvents" }.Select(name => typeof(Application).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)).ToArray();
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			fields[0].SetValue(application, new DataProvider());
			fields[1].SetValue(application, new ModelingKernel());
			// The viewport's frame makes its thread the owner of the data events.
			fields[2].SetValue(application, new EventQueue { OwningThread = Thread.CurrentThread });
			try
			{
				StandIn.Run(() =>
				{
					var material = new ComputationModule().CreateCastingMaterial();
					material.SolidusTemperature = 555.0;
					material.LiquidusTemperature = 616.0;
					var curve = material.ThermalConductivity;
					curve.Append(25.0, 182.0);
					curve.Append(555.0, 169.0);

					var dialog = new DialogSplineEditor(curve, new[] {
						new GizmoConstant(material.SolidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(64, 160, 255)),
						new GizmoConstant(material.LiquidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(255, 64, 64)) });
					var editor = dialog.Editor;
					var plot = editor.Plot;
					var mesh = plot.Mesh;

					Assert.Same(curve, plot.Spline);
					Assert.Equal(CurveAxis.ValueX, plot.VerticalAxis);
					Assert.Equal(2, plot.KnotGizmos.Count);
					Assert.Equal(new Real3(25.0, 182.0, 0), plot.KnotGizmos[0].Position);
					Assert.Equal(mesh.Bounds.Min.X, editor.View.HorizontalRangeMin + 0.1 * mesh.Bounds.Size.X, 9);
					Assert.Equal(mesh.Bounds.Max.Y, editor.View.VerticalRangeMax - 0.1 * mesh.Bounds.Size.Y, 9);
					Assert.Equal(182.0, mesh.Bounds.Max.Y, 9);
					Assert.Equal(169.0, mesh.Bounds.Min.Y, 9);
					Assert.Equal(25.0, mesh.Bounds.Min.X, 9);

					editor.InsertKnotCommand.Execute();
					Assert.Equal(3, plot.KnotGizmos.Count);
					// A drag sets the knot gizmo's position, which writes the knot; the new knot stays last.
					plot.KnotGizmos[2].Position = new Real3(290.0, 150.0, 0);
					Assert.Equal(new[] { 25.0, 555.0, 290.0 }, curve.Knots.Select(knot => knot.Parameter));
					editor.SortKnotsAscendingCommand.Execute();
					plot.UpdateMesh();

					Assert.Equal(new[] { 25.0, 290.0, 555.0 }, curve.Knots.Select(knot => knot.Parameter));
					Assert.Equal(new[] { 182.0, 150.0, 169.0 }, curve.Knots.Cast<ISplineKnotReal>().Select(knot => knot.Value));
					Assert.Equal(3, plot.KnotGizmos.Count);
					// 500 samples over four segments (before, between and after the knots) and the end point.
					Assert.Equal(4ul * 125 + 1, mesh.VertexCount);
					Assert.Equal(new Real3(290.0, 150.0, 0), mesh.GetVertexPosition(250));
					var between = mesh.GetVertexPosition(187);
					Assert.InRange(between.X, 25.0, 290.0);
					Assert.Equal(182.0 - 32.0 * (between.X - 25.0) / 265.0, between.Y, 9);
					Assert.Equal(150.0, mesh.Bounds.Min.Y, 9);
				});
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, previous[i]);
			}
		}
	}
}
