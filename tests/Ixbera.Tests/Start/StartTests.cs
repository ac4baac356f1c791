using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Protection;
using Ixbera.Interop.Engine;
using Ixbera.Interop.Geometry;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Input;
using Ixbera.Main.Protection;
using Ixbera.Main.Protection.Frontend;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Start
{
	/// <summary>
	/// The start of the program in the order of the View's AssemblyEntry.Main, up to the point
	/// where the WPF window would run, on the native stand-ins, whose licence entry points refuse.
	/// </summary>
	[Collection(nameof(Ixbera.Tests.Main.ApplicationTests))]
	public class StartTests
	{
		private static readonly Assembly[] Components = { Ixbera.Base.AssemblyMetadata.Reference, Ixbera.Main.AssemblyMetadata.Reference, Ixbera.Interop.AssemblyMetadata.Reference };

		[Fact]
		public void StartShowsLoginPageAndProviderDialogAndGrantsNothing()
		{
			var application = Application.Instance;
			var fields = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			var registryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Ixbera", "Common", "LicenseProviders.dat");
			var registry = File.Exists(registryPath) ? File.ReadAllBytes(registryPath) : null;
			var project = Path.GetTempFileName();
			// The earlier tests' garbage is finalized first: writing the licence registry below forces a
			// full collection, which would otherwise wait on it within a step.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			try
			{
				foreach (var exportedType in Ixbera.Interop.AssemblyMetadata.Reference.ExportedTypes)
					RuntimeHelpers.RunClassConstructor(exportedType.TypeHandle);

				var logPath = Path.Combine(Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Ixbera")).FullName, "App.log");
				var logFileWriter = new LogFileWriter(logPath);
				Log.RegisterWriter(logFileWriter);

				LogHelper.InstallPipes();
				Ixbera.Interop.AssemblyResources.SetNativeCallbacks();

				// The type database is process-wide: an assembly already loaded by another test
				// would throw on its duplicate ids.
				foreach (var component in Components)
					if (!TypeDatabase.TryGetId(component.GetTypes().First(type => typeof(IEntity).IsAssignableFrom(type)), out _))
						TypeDatabase.LoadAssembly(component);

				var dataProvider = new DataProvider();
				var graphicsEngine = new GraphicsEngine();
				var computationModule = new ComputationModule();
				var modelingKernel = new ModelingKernel();
				var userInterface = new RecordingUserInterface();
				var licenseProviderAccessor = new LicenseProviderAccessor();
				var platformService = new RecordingUserInterface.Platform();

				application.Initialize(platformService, licenseProviderAccessor, computationModule, dataProvider, graphicsEngine, modelingKernel, userInterface);

				var consoleBackend = application.ConsoleManager.Backend;
				foreach (var component in Components)
					consoleBackend.LoadAssembly(component);

				Assert.NotNull(application.ProjectManager);
				Assert.NotNull(application.DefaultMaterials);
				Assert.Same(application.DefaultMaterials.Root, application.MaterialDatabaseRoot);
				Assert.NotNull(application.StartApp);
				Assert.NotNull(application.StartFile);

				application.Startup();
				Assert.True(application.Running);

				// A project named on the command line waits for a licence session before it opens.
				var openProject = typeof(Application).GetMethod("OpenProjectOnStartupRoutine", BindingFlags.NonPublic | BindingFlags.Instance);
				var opening = Coroutine.Run(execution => (IEnumerator)openProject.Invoke(application, new object[] { execution, project }), "OpenProjectOnStartupRoutine");

				AuthenticationProcedure.Start(licenseProviderAccessor);

				// First the login page, with the provider dialog over it.
				var providers = userInterface.Until<DialogLicenseProviders>();
				Assert.Equal(new[] { nameof(IUserInterface.ShowLoginPage) }, userInterface.Shown);
				Assert.True(providers.Visible);

				// The dialog reads the registry and probes each provider, its commands locked
				// meanwhile; then the editor adds one.
				userInterface.Step(() => !providers.OkCommand.Enabled);
				userInterface.Step(() => providers.OkCommand.Enabled);
				providers.AddUplinkCommand.Execute();
				var edit = userInterface.Until<DialogEditUplinkInfo>();
				edit.UserEmailProperty.Value = "user@ixbera.example";
				edit.Ok();
				userInterface.Step(() => providers.Visible);
				providers.RefreshCommand.Execute();
				userInterface.Step(() => !providers.OkCommand.Enabled);
				userInterface.Step(() => providers.OkCommand.Enabled);

				// The refusing stand-in is unreachable, so it can't be chosen from the list.
				var uplinkInfo = providers.RegistryProperty.Value is LicenseProviderRegistry listed ? listed.Providers.OfType<ILicenseUplinkInfo>().Last() : null;
				Assert.False(uplinkInfo.Available);
				uplinkInfo.Selected = true;
				providers.OkCommand.Execute();
				Assert.True(providers.Active);
				Assert.Null(providers.SelectedProvider);

				// Had it answered the probe, the session still fails: it is reported unavailable
				// and selection starts again.
				uplinkInfo.Available = true;
				providers.OkCommand.Execute();
				Assert.False(providers.Active);
				Assert.IsAssignableFrom<ILicenseUplink>(providers.SelectedProvider);

				var failure = userInterface.Until<DialogFailure>();
				Assert.Equal("The license provider is not available.", failure.MessageProperty.Value);
				Assert.Null(application.LicenseSession);
				failure.ButtonBar.CenterButtonCommand.Execute();

				var again = userInterface.Until<DialogLicenseProviders>();
				Assert.NotSame(providers, again);
				Assert.Equal(new[] { nameof(IUserInterface.ShowLoginPage), nameof(IUserInterface.ShowLoginPage) }, userInterface.Shown);
				Assert.Null(licenseProviderAccessor.Current);

				// No command that asks for a feature runs without a session.
				var console = application.ConsoleManager.MenuToggle;
				Assert.NotEqual(0ul, console.Requirements);
				Assert.True(console.Excluded);
				console.Execute();
				Assert.DoesNotContain(nameof(IUserInterface.ShowMenuDialog), userInterface.Shown);
				Assert.DoesNotContain(nameof(IUserInterface.ShowMainMenu), userInterface.Shown);

				// The window loads: the editor page creates its three views, each on its own entity
				// list, over the graphics engine's viewports.
				for (int i = 0; i < userInterface.Views.Length; i++)
				{
					userInterface.Views[i] = new WorkspaceView(userInterface.Keyboard, userInterface.Mouse);
					userInterface.Views[i].Initialize(new EntityList());
					Assert.True(userInterface.Views[i].Initialized);
				}

				// Meanwhile the archive manager has restored its options and refreshed the project
				// tiles, but the project named on the command line has not been opened.
				userInterface.Step(() => application.Tasks.CurrentTask == null);
				Assert.Equal(TaskStatus.Executing, opening.Status);
				Assert.Null(application.ProjectManager.CurrentData);

				// Teardown, as after the window closes.
				AuthenticationProcedure.End();
				opening.Cancel();
				application.Shutdown();
				Assert.False(application.Running);

				// Finalizers run while the log and the native callbacks are installed (Mono lacks
				// GC.WaitForFullGCComplete, the third call there).
				GC.Collect();
				GC.WaitForPendingFinalizers();

				Log.UnregisterWriter(logFileWriter);
				LogHelper.UninstallPipes();
				Ixbera.Interop.AssemblyResources.UnsetNativeCallbacks();

				// The file log holds what the native stand-in reported through the pipes, and
				// nothing after its writer is unregistered.
				Log.Report("After the log file writer is unregistered.");
				using (var reader = new StreamReader(new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					var log = reader.ReadToEnd();
					Assert.Contains("no session was opened", log);
					Assert.DoesNotContain("After the log file writer", log);
				}
			}
			finally
			{
				// Application.Instance lives on for the other tests: its services are put back and
				// its task queue, which Shutdown stopped, is renewed.
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, fields[i].FieldType == typeof(TaskQueue) ? new TaskQueue(128) : previous[i]);
				File.Delete(project);
				if (registry != null)
					File.WriteAllBytes(registryPath, registry);
				else
					File.Delete(registryPath);
			}
		}

		[Fact]
		public void StartLogsOnWhenTheLogFileCannotBeOpened()
		{
			var logFileWriter = new LogFileWriter(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "App.log"));
			Log.RegisterWriter(logFileWriter);
			try
			{
				Log.Report("The log file could not be opened.");
			}
			finally
			{
				Log.UnregisterWriter(logFileWriter);
			}
		}

		/// <summary>
		/// Stands in for the View's WPF user interface: one clock, ticked by the test, a dialog
		/// stack, and a record of the pages and menus shown.
		/// </summary>
		private sealed class RecordingUserInterface : IUserInterface, ICoroutineClock
		{
			public sealed class Platform : IPlatformService
			{
				public void CopyToClipboard(string text) { }
			}

			public List<string> Shown { get; } = new List<string>();

			public event CoroutineClockTickHandler Tick;
			public TimeSpan Interval => TimeSpan.FromMilliseconds(10);

			/// <summary>
			/// Ticks the clock in real time (the coroutines wait on the wall clock) until the
			/// condition holds; fails after 30 seconds. A registry file that is missing is reported
			/// in a failure dialog, which is closed as a user would.
			/// </summary>
			public void Step(Func<bool> condition)
			{
				var end = DateTime.Now.AddSeconds(30);
				while (!condition())
				{
					Assert.True(DateTime.Now < end, "timed out");
					if (Dialogs.Peek() is DialogFailure failure && failure.MessageProperty.Value.Contains("registry file"))
						failure.ButtonBar.CenterButtonCommand.Execute();
					Tick?.Invoke(this, new CoroutineClockTickArgs(DateTime.Now, Interval));
					System.Threading.Thread.Sleep(5);
				}
			}

			public T Until<T>() where T : Dialog
			{
				T dialog = null;
				Step(() => (dialog = Dialogs.Peek() as T) != null);
				return dialog;
			}

			public InputListener InputListener => null;
			public IKeyboardAdapter Keyboard { get; } = (IKeyboardAdapter)Ixbera.Tests.Main.StandIn.Create(typeof(IKeyboardAdapter));
			public IMouseAdapter Mouse { get; } = (IMouseAdapter)Ixbera.Tests.Main.StandIn.Create(typeof(IMouseAdapter));
			public WorkspaceView[] Views { get; } = new WorkspaceView[3];
			IEnumerable<WorkspaceView> IUserInterface.Views => Views.Where(view => view != null);
			public WorkspaceView PrimaryView => Views[0];
			public WorkspaceView SecondaryView => Views[1];
			public WorkspaceView TertiaryView => Views[2];
			public IVisualTheme CurrentTheme => null;
			public DialogStack Dialogs { get; } = new DialogStack();
			public ICoroutineClock DefaultClock => this;
			public ICoroutineClock AnimationClock => this;
			public ICoroutineClock HighSpeedClock => this;
			public ICoroutineClock LowSpeedClock => this;

			public object TextureToImageSource(ITexture2d texture) => null;
			public void CopyToClipboard(string text) { }
			public ICoroutineClock CreateClock(TimeSpan interval) => this;
			public void ShowQuickMenu(object context) => Shown.Add(nameof(ShowQuickMenu));
			public void ShowMenuDialog(IMenuContext context) => Shown.Add(nameof(ShowMenuDialog));
			public void ShowEntityDialog(IEntity entity) => Shown.Add(nameof(ShowEntityDialog));
			public void CloseEntityDialog() { }
			public void RestoreEntityDialog() { }
			public void ShowLoginPage() => Shown.Add(nameof(ShowLoginPage));
			public void ShowMainMenu() => Shown.Add(nameof(ShowMainMenu));
			public void ShowEditorPage() => Shown.Add(nameof(ShowEditorPage));
			public void OpenCompanyWebsite() { }
			public void CloseApplication() { }
			public string OpenModelFileDialog() => null;
			public string OpenExportDialog() => null;
			public string OpenExportFileDialog() => null;
			public string ShowOpenProjectDialog() => null;
			public string ShowOpenFileDialog(string title, string filter, string path) => null;
			public string ShowSaveFileDialog(string title, string filter, string path) => null;
			public string ShowSaveProjectDialog() => null;
			public string[] OpenAnyFileDialog() => null;
			public string[] FolderBrowserDialog(string title, string initialPath, bool multiSelect) => null;
			public void CloseDialogs() { }
			public void SaveTexture(ITexture2d texture, string filepath) { }
		}
	}
}
