using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using Ixbera.Base.Scripting;
using Ixbera.Base.Scripting.Python;
using Ixbera.Main;
using Ixbera.Main.Protection;

using Xunit;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// Tests that reach Application.Instance run apart from the parallel ones: the instance is
	/// created on first access without locking, so that access must happen on one thread.
	/// </summary>
	[CollectionDefinition(nameof(ApplicationTests), DisableParallelization = true)]
	public class ApplicationCollection
	{
	}

	[Collection(nameof(ApplicationTests))]
	public class ApplicationTests
	{
		[Fact]
		public void FeatureCheckPassesEmptyMaskAndRefusesOthersWithoutLicenceSession()
		{
			StandIn.Run(() =>
			{
				var application = Application.Instance;

				Assert.Null(application.LicenseSession);
				Assert.True(application.CheckFeature(0));
				Assert.False(application.CheckFeature((ulong)ProductFeatureCode.SculptingToolkit));
				Assert.False(application.CheckFeature((ulong)(ProductFeatureCode.ModulusCalculation | ProductFeatureCode.PluginsAndScripting)));
				Assert.False(application.HasDevelopmentLicense());
			});
		}

		[Fact]
		public void LicensedCommandsOfAProjectStayExcludedWithoutLicenceSession()
		{
			StandIn.Run(() =>
			{
				var project = Project.CreateNew();
				var cube = (Ixbera.Base.Binding.Command)project.ModelingMenu.CubeCommand;
				var plugins = (Ixbera.Base.Binding.Command)project.Plugins.MenuToggle;
				var annotations = (Ixbera.Base.Binding.Command)project.Annotations.MenuToggle;

				Assert.Equal((ulong)ProductFeatureCode.ConstructiveSolidGeometry, cube.Requirements);
				Assert.Equal((ulong)ProductFeatureCode.PluginsAndScripting, plugins.Requirements);
				Assert.Equal((ulong)ProductFeatureCode.SculptingToolkit, project.Discretization.SculptingUpdateCommand.Requirements);
				Assert.Equal((ulong)ProductFeatureCode.GatingAndFeedingDesign, project.FeedingZones.MenuToggle.Requirements);
				Assert.True(cube.Excluded);
				Assert.True(plugins.Excluded);
				Assert.False(annotations.Excluded);

				var executed = false;
				cube.Executed += (sender, e) => executed = true;
				cube.Execute();
				Assert.False(executed);
			});
		}
	}

	/// <summary>
	/// Stands in for a service interface that a test does not exercise: every call returns nothing
	/// (a further stand-in for an interface, the default for a value).
	/// </summary>
	internal sealed class StandIn : RealProxy
	{
		// The Interop types register their native callbacks once, before a service is made.
		static StandIn() => new Ixbera.Tests.Interop.NativeStandIns();

		private StandIn(Type type) : base(type) { }

		public static object Create(Type type) => new StandIn(type).GetTransparentProxy();

		/// <summary>
		/// Runs a test with stand-ins for the services and the console manager that Initialize
		/// would set, with the program's licence accessor (no provider current), and takes them away
		/// afterwards.
		/// </summary>
		public static void Run(Action test)
		{
			var application = Application.Instance;
			var fields = new System.Collections.Generic.List<FieldInfo>();
			foreach (var field in typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (field.FieldType.IsInterface && field.GetValue(application) == null)
				{
					field.SetValue(application, Service(field.FieldType));
					fields.Add(field);
				}
			}
			// The project menu lists the console's toggle, so the console manager is made too.
			var console = typeof(Application).GetField("<ConsoleManager>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
			if (console.GetValue(application) == null)
			{
				console.SetValue(application, new ConsoleManager(new ConsoleBackend()));
				fields.Add(console);
			}
			try
			{
				test();
			}
			finally
			{
				foreach (var field in fields)
					field.SetValue(application, null);
			}
		}

		/// <summary>
		/// The program's own Interop service for an interface, over the native stand-ins (the licence
		/// accessor over the refusing licence stand-in), as the start creates them; a stand-in for the
		/// user interface and the platform service.
		/// </summary>
		public static object Service(Type type)
		{
			if (type == typeof(IGraphicsEngine))
			{
				var graphicsEngine = new Ixbera.Interop.Engine.GraphicsEngine();
				graphicsEngine.Initialize();
				return graphicsEngine;
			}
			return type == typeof(ILicenseProviderAccessor) ? new Ixbera.Interop.Common.Protection.LicenseProviderAccessor()
				: type == typeof(IDataProvider) ? new Ixbera.Interop.Common.DataProvider()
				: type == typeof(IComputationModule) ? new Ixbera.Interop.Analysis.ComputationModule()
				: type == typeof(IModelingKernel) ? new Ixbera.Interop.Geometry.ModelingKernel()
				: Create(type);
		}

		public override IMessage Invoke(IMessage message)
		{
			var call = (IMethodCallMessage)message;
			var type = ((MethodInfo)call.MethodBase).ReturnType;
			object result = type.IsInterface ? Create(type) : (type.IsValueType && type != typeof(void)) ? Activator.CreateInstance(type) : null;
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}
	}
}
