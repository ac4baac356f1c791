using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Protection;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// Stands in for the View's WPF user interface: one clock, ticked by the test, a dialog stack,
	/// the answers of the file dialogs by method name, and a record of the calls made.
	/// </summary>
	internal sealed class Screen : RealProxy, ICoroutineClock
	{
		public event CoroutineClockTickHandler Tick;
		public TimeSpan Interval => TimeSpan.FromMilliseconds(10);
		public DialogStack Dialogs { get; } = new DialogStack();
		public Dictionary<string, object> Answers { get; } = new Dictionary<string, object>();
		public List<string> Calls { get; } = new List<string>();

		public Screen() : base(typeof(IUserInterface)) { }

		public IUserInterface Interface => (IUserInterface)GetTransparentProxy();

		/// <summary>
		/// Initializes the application as the start does (the Interop types and the persisted types
		/// loaded, the program's Interop services over the native stand-ins, this screen for the
		/// WPF user interface), opens the editor page's three views and runs the test; then closes
		/// the project and puts the previous state back.
		/// </summary>
		public static void Start(Action<Application, Screen> test)
		{
			var application = Application.Instance;
			var fields = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			var screen = new Screen();
			// The earlier tests' garbage is finalized first: saving an archive forces a full
			// collection, which would otherwise wait on it within a step.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			try
			{
				new Ixbera.Tests.Interop.NativeStandIns();
				foreach (var component in new[] { Ixbera.Base.AssemblyMetadata.Reference, Ixbera.Main.AssemblyMetadata.Reference, Ixbera.Interop.AssemblyMetadata.Reference })
					if (!TypeDatabase.TryGetId(component.GetTypes().First(type => typeof(IEntity).IsAssignableFrom(type)), out _))
						TypeDatabase.LoadAssembly(component);
				application.Initialize((IPlatformService)StandIn.Service(typeof(IPlatformService)), (ILicenseProviderAccessor)StandIn.Service(typeof(ILicenseProviderAccessor)),
					(IComputationModule)StandIn.Service(typeof(IComputationModule)), (IDataProvider)StandIn.Service(typeof(IDataProvider)),
					(IGraphicsEngine)StandIn.Service(typeof(IGraphicsEngine)), (IModelingKernel)StandIn.Service(typeof(IModelingKernel)), screen.Interface);
				screen.OpenEditorViews();
				test(application, screen);

				var closed = application.ProjectManager.BeginClose(false);
				screen.Step(() => closed.Status == TaskStatus.Terminated);
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, previous[i]);
			}
		}

		/// <summary>
		/// Creates a new project through the archive manager, as the start page's New does, and gives
		/// it once that task has succeeded.
		/// </summary>
		public Project NewProject()
		{
			var created = Application.Instance.ProjectManager.BeginNew(null, null, false);
			Step(() => created.Status == TaskStatus.Terminated);
			Assert.Equal(TaskResult.Success, created.Result);
			return Application.Instance.ProjectManager.CurrentData;
		}

		/// <summary>
		/// Creates the editor page's three views as its Initialize does, each on its own entity list,
		/// and answers them as the primary, secondary and tertiary view.
		/// </summary>
		public WorkspaceView[] OpenEditorViews()
		{
			var views = new WorkspaceView[3];
			for (int i = 0; i < views.Length; i++)
			{
				views[i] = new WorkspaceView(Interface.Keyboard, Interface.Mouse);
				views[i].Initialize(new EntityList());
			}
			Answers["get_PrimaryView"] = views[0];
			Answers["get_SecondaryView"] = views[1];
			Answers["get_TertiaryView"] = views[2];
			Answers["get_Views"] = views;
			return views;
		}

		/// <summary>
		/// Shows the project on the editor page's views as its data context binding does: all views
		/// on the project's workspace, each with a new camera in the workspace's cameras.
		/// </summary>
		private static void ShowProject(WorkspaceView[] views, Project project)
		{
			if (project == null || views[0].Workspace == project.Workspace)
				return;
			for (int i = 0; i < views.Length; i++)
			{
				views[i].Workspace = project.Workspace;
				views[i].Camera = new CameraExperimental { Parent = project.Workspace.Cameras, Name = "Camera " + (i + 1) };
			}
		}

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

		/// <summary>
		/// Ticks until a dialog of the type is on top of the stack and gives it.
		/// </summary>
		public T Until<T>() where T : class
		{
			Step(() => Dialogs.Peek() is T);
			return (T)(object)Dialogs.Peek();
		}

		public override IMessage Invoke(IMessage message)
		{
			var call = (IMethodCallMessage)message;
			var type = ((MethodInfo)call.MethodBase).ReturnType;
			Calls.Add(call.MethodName);
			if (call.MethodName == nameof(IUserInterface.ShowEditorPage) && Answers.TryGetValue("get_Views", out var views))
				ShowProject((WorkspaceView[])views, Application.Instance.ProjectManager.CurrentData);
			object result = type == typeof(ICoroutineClock) ? this : type == typeof(DialogStack) ? Dialogs
				: Answers.TryGetValue(call.MethodName, out var answer) ? answer
				: type.IsInterface ? StandIn.Create(type) : (type.IsValueType && type != typeof(void)) ? Activator.CreateInstance(type) : null;
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}
	}
}
