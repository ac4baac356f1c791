using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Engine;
using Ixbera.Interop.Geometry;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;

using Xunit;

using Application = Ixbera.Main.Application;
using IMessage = System.Runtime.Remoting.Messaging.IMessage;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// The Models editor's Import command (it asks for no feature) reads a STEP file through the
	/// modeling kernel's importer, whose stand-in reads nothing and gives one unnamed model, and a
	/// small STL file through the project's own STL reader; each becomes an import model of the
	/// project.
	/// </summary>
	[Collection(nameof(ApplicationTests))]
	public class CadImportTests
	{
		[Fact]
		public void StepAndStlFilesBecomeImportModelsOfTheProject()
		{
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			var step = Path.Combine(folder, "housing.step");
			var stl = Path.Combine(folder, "bracket.stl");
			Directory.CreateDirectory(folder);
			File.WriteAllText(step, "ISO-10303-21;\nEND-ISO-10303-21;\n");
			File.WriteAllText(stl, "solid bracket\n" + Facet("0 0 0", "1 0 0", "0 1 0") + Facet("0 0 0", "0 1 0", "0 0 1") + "endsolid bracket\n");
			try
			{
				Screen.Start((application, screen) =>
				{
					screen.Answers[nameof(IUserInterface.OpenAnyFileDialog)] = new[] { stl, step };
					var project = screen.NewProject();
					var import = (Command)project.Models.ImportCommand;
					Assert.Equal(0UL, import.Requirements);
					Assert.False(import.Excluded);

					import.Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);

					var models = project.Data.Models.Cast<ImportModel>().ToArray();
					Assert.Equal(new[] { "housing 0", "bracket" }, models.Select(model => model.Name));
					Assert.Equal("ModelImporter STEP " + step, Encoding.ASCII.GetString(Shape(models[0])).TrimEnd('\0'));
					Assert.Equal(6UL, models[1].Data.Mesh.VertexCount);
					Assert.Equal(2UL, models[1].Data.Mesh.SurfaceTriangleCount);
					Assert.All(models, model => Assert.Same(model.Data.Shape, model.Converter.Shape));
				});
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Coordinates written with an uppercase exponent marker or without a digit before the point
		/// are read as the numbers they are.
		/// </summary>
		[Fact]
		public void StlCoordinatesWithUppercaseExponentOrLeadingPointAreRead()
		{
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			var stl = Path.Combine(folder, "plate.stl");
			Directory.CreateDirectory(folder);
			File.WriteAllText(stl, "solid plate\n" + Facet("0 0 0", "1.5E+1 0 0", "0 .5 0") + "endsolid plate\n");
			try
			{
				Screen.Start((application, screen) =>
				{
					screen.Answers[nameof(IUserInterface.OpenAnyFileDialog)] = new[] { stl };
					var project = screen.NewProject();
					((Command)project.Models.ImportCommand).Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);

					var bounds = project.Data.Models.Cast<ImportModel>().Single().Data.Mesh.Bounds;
					Assert.Equal(15.0, bounds.Max.X1, 9);
					Assert.Equal(0.5, bounds.Max.X2, 9);
				});
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		private static string Facet(string a, string b, string c) =>
			"facet normal 0 0 0\nouter loop\nvertex " + a + "\nvertex " + b + "\nvertex " + c + "\nendloop\nendfacet\n";

		private static byte[] Shape(ImportModel model)
		{
			var shape = (Ixbera.Interop.Geometry.Cascade.DesignShape)model.Data.Shape;
			var bytes = new byte[shape.DataSize];
			shape.Serialize(bytes, shape.DataSize);
			return bytes;
		}
	}
}
