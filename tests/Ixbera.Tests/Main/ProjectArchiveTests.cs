using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Engine;
using Ixbera.Interop.Geometry;
using Ixbera.Main;
using Ixbera.Main.Binding;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// A project is created, saved and opened again through the archive manager, as the File menus
	/// drive it (their commands ask for no feature, so no licence session is needed); opening runs
	/// quietly, as batch processing does, so no confirmation dialog waits for an answer.
	/// </summary>
	[Collection(nameof(ApplicationTests))]
	public class ProjectArchiveTests
	{
		private static readonly Assembly[] Components = { Ixbera.Base.AssemblyMetadata.Reference, Ixbera.Main.AssemblyMetadata.Reference, Ixbera.Interop.AssemblyMetadata.Reference };

		[Fact]
		public void ProjectIsSavedAndOpenedAgainWithItsContent()
		{
			Run((application, screen, path) =>
			{
				var manager = application.ProjectManager;
				var created = manager.BeginNew(null, null, false);
				screen.Step(() => created.Status == TaskStatus.Terminated);
				Assert.Equal(TaskResult.Success, created.Result);

				var project = manager.CurrentData;
				project.Info.Title = "Pump housing";
				project.Annotations.Add();
				project.Data.Annotations.Cast<Annotation>().Single().Comment = "Gate here";
				// An image imported as thumbnail, so that saving captures none from a view.
				project.Info.Thumbnail = Ixbera.Main.Data.TextureHelper.CreateTexture(ProjectInfo.ThumbnailSize, Color.Black);
				project.Info.AutoCapture = false;

				// The File menu's Save asks for the path on the first save.
				screen.SavePath = path;
				project.FileMenu.SaveCommand.Execute();
				screen.Step(() => application.Tasks.CurrentTask == null);
				Assert.True(new FileInfo(path).Length > 0);

				var opened = manager.BeginOpen(path, null, false);
				screen.Step(() => opened.Status == TaskStatus.Terminated);
				Assert.Equal(TaskResult.Success, opened.Result);

				var reopened = manager.CurrentData;
				Assert.NotSame(project, reopened);
				Assert.True(project.Destroyed);
				Assert.Equal("Pump housing", reopened.Info.Title);
				Assert.Equal(path, reopened.Info.Filepath);
				Assert.Equal("Gate here", reopened.Data.Annotations.Cast<Annotation>().Single().Comment);
				Assert.Equal("Casting", reopened.Data.DefaultCastingDomain.Name);

				// A damaged file opens nothing.
				File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
				var failed = manager.BeginOpen(path, null, false);
				screen.Step(() => failed.Status == TaskStatus.Terminated);
				Assert.Equal(TaskResult.Failure, failed.Result);
				Assert.Null(manager.CurrentData);
			});
		}

		/// <summary>
		/// Initializes the application on the native stand-ins and a screen stand-in, as the start
		/// does, and puts the previous state back afterwards.
		/// </summary>
		private static void Run(Action<Application, Screen, string> test)
		{
			var application = Application.Instance;
			var fields = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vmp");
			var screen = new Screen();
			try
			{
				foreach (var exportedType in Ixbera.Interop.AssemblyMetadata.Reference.ExportedTypes)
					RuntimeHelpers.RunClassConstructor(exportedType.TypeHandle);
				foreach (var component in Components)
					if (!Ixbera.Base.Data.Persistence.TypeDatabase.TryGetId(component.GetTypes().First(type => typeof(IEntity).IsAssignableFrom(type)), out _))
						Ixbera.Base.Data.Persistence.TypeDatabase.LoadAssembly(component);

				application.Initialize(null, new Ixbera.Interop.Common.Protection.LicenseProviderAccessor(), new ComputationModule(), new DataProvider(), new GraphicsEngine(), new ModelingKernel(), (IUserInterface)screen.GetTransparentProxy());
				test(application, screen, path);

				var closed = application.ProjectManager.BeginClose(false);
				screen.Step(() => closed.Status == TaskStatus.Terminated);
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, previous[i]);
				File.Delete(path);
			}
		}

		/// <summary>
		/// Stands in for the View: one clock, ticked by the test, a dialog stack and a save dialog
		/// that answers with a given path; everything else as the StandIn answers.
		/// </summary>
		private sealed class Screen : RealProxy, ICoroutineClock
		{
			public event CoroutineClockTickHandler Tick;
			public TimeSpan Interval => TimeSpan.FromMilliseconds(10);
			public DialogStack Dialogs { get; } = new DialogStack();
			public string SavePath { get; set; }

			public Screen() : base(typeof(IUserInterface)) { }

			/// <summary>
			/// Ticks the clock in real time until the condition holds; fails after 30 seconds.
			/// </summary>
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
					: call.MethodName == nameof(IUserInterface.ShowSaveFileDialog) ? SavePath
					: type.IsInterface ? StandIn.Create(type) : (type.IsValueType && type != typeof(void)) ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
