using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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
			var application = Application.Instance;
			var fields = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			var step = Path.Combine(folder, "housing.step");
			var stl = Path.Combine(folder, "bracket.stl");
			Directory.CreateDirectory(folder);
			File.WriteAllText(step, "ISO-10303-21;\nEND-ISO-10303-21;\n");
			File.WriteAllText(stl, "solid bracket\n" + Facet("0 0 0", "1 0 0", "0 1 0") + Facet("0 0 0", "0 1 0", "0 0 1") + "endsolid bracket\n");
			var screen = new Screen { Paths = new[] { stl, step } };
			try
			{
				foreach (var exportedType in Ixbera.Interop.AssemblyMetadata.Reference.ExportedTypes)
					RuntimeHelpers.RunClassConstructor(exportedType.TypeHandle);
				foreach (var component in new[] { Ixbera.Base.AssemblyMetadata.Reference, Ixbera.Main.AssemblyMetadata.Reference, Ixbera.Interop.AssemblyMetadata.Reference })
					if (!Ixbera.Base.Data.Persistence.TypeDatabase.TryGetId(component.GetTypes().First(type => typeof(IEntity).IsAssignableFrom(type)), out _))
						Ixbera.Base.Data.Persistence.TypeDatabase.LoadAssembly(component);
				application.Initialize(null, new Ixbera.Interop.Common.Protection.LicenseProviderAccessor(), new ComputationModule(), new DataProvider(), new GraphicsEngine(), new ModelingKernel(), (IUserInterface)screen.GetTransparentProxy());

				var created = application.ProjectManager.BeginNew(null, null, false);
				screen.Step(() => created.Status == TaskStatus.Terminated);
				var project = application.ProjectManager.CurrentData;
				var import = (Command)project.Models.ImportCommand;
				Assert.Equal(0UL, import.Requirements);
				Assert.False(import.Excluded);

				import.Execute();
				screen.Step(() => application.Tasks.CurrentTask == null);

				var models = project.Data.Models.Cast<ImportModel>().ToArray();
				Assert.Equal(new[] { "housing 0", "bracket" }, models.Select(model => model.Name));
				Assert.Equal("ModelImporter STEP " + step, Encoding.ASCII.GetString(Shape(models[0])));
				Assert.Equal(6UL, models[1].Data.Mesh.VertexCount);
				Assert.Equal(2UL, models[1].Data.Mesh.SurfaceTriangleCount);
				Assert.All(models, model => Assert.Same(model.Data.Shape, model.Converter.Shape));

				var closed = application.ProjectManager.BeginClose(false);
				screen.Step(() => closed.Status == TaskStatus.Terminated);
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, previous[i]);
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

		/// <summary>
		/// Stands in for the View: one clock, ticked by the test, and a file dialog that answers
		/// with the given paths; everything else as the StandIn answers.
		/// </summary>
		private sealed class Screen : RealProxy, ICoroutineClock
		{
			public event CoroutineClockTickHandler Tick;
			public TimeSpan Interval => TimeSpan.FromMilliseconds(10);
			public DialogStack Dialogs { get; } = new DialogStack();
			public string[] Paths { get; set; }

			public Screen() : base(typeof(IUserInterface)) { }

			public void Step(Func<bool> condition)
			{
				var end = DateTime.Now.AddSeconds(30);
				while (!condition())
				{
					Assert.True(DateTime.Now < end, "timed out");
					Tick?.Invoke(this, new CoroutineClockTickArgs(DateTime.Now, Interval));
					System.Threading.Thread.Sleep(5);
				}
			}

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				var type = ((MethodInfo)call.MethodBase).ReturnType;
				object result = type == typeof(ICoroutineClock) ? this : type == typeof(DialogStack) ? Dialogs
					: call.MethodName == nameof(IUserInterface.OpenAnyFileDialog) ? Paths
					: type.IsInterface ? StandIn.Create(type) : (type.IsValueType && type != typeof(void)) ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
