using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using Ixbera.Base.Math;
using Ixbera.Base.Scripting;
using Ixbera.Main;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class MenuAnnotationsTests
	{
		[Fact]
		public void AnnotationsAreAddedDuplicatedAndRemoved()
		{
			var standIns = new List<FieldInfo>();
			foreach (var field in typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (field.FieldType.IsInterface && field.GetValue(Application.Instance) == null)
				{
					field.SetValue(Application.Instance, StandIn.Create(field.FieldType));
					standIns.Add(field);
				}
			}
			// The project menu lists the console's toggle, so the console manager that Initialize
			// makes is made here too.
			var console = typeof(Application).GetField("<ConsoleManager>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
			if (console.GetValue(Application.Instance) == null)
			{
				console.SetValue(Application.Instance, new ConsoleManager((IConsoleBackend)StandIn.Create(typeof(IConsoleBackend))));
				standIns.Add(console);
			}
			try
			{
				var project = Project.CreateNew();
				var menu = project.Annotations;

				menu.Add();
				menu.Add();
				var annotations = project.Data.Annotations.Cast<Annotation>().ToList();
				Assert.Equal(2, annotations.Count);
				Assert.Equal(new[] { "Annotation 1", "Annotation 2" }, annotations.Select(a => a.Name));

				annotations[0].Comment = "Gate";
				annotations[0].Position = new Real3(1, 2, 3);
				annotations[0].Gizmo.Selected = true;
				menu.Duplicate();

				var copy = project.Data.Annotations.Cast<Annotation>().Last();
				Assert.Equal(3, project.Data.Annotations.Count());
				Assert.Equal("Annotation 3", copy.Name);
				Assert.Equal("Gate", copy.Comment);
				Assert.Equal(new Real3(1, 2, 3), copy.Position);
				Assert.True(copy.Gizmo.Selected);
				Assert.False(annotations[0].Gizmo.Selected);

				menu.Remove();
				Assert.Equal(annotations, project.Data.Annotations.Cast<Annotation>());
				Assert.True(copy.Destroyed);

				menu.Clear();
				Assert.Empty(project.Data.Annotations);
			}
			finally
			{
				foreach (var field in standIns)
					field.SetValue(Application.Instance, null);
			}
		}

		private sealed class StandIn : RealProxy
		{
			private StandIn(Type type) : base(type) { }

			public static object Create(Type type) => new StandIn(type).GetTransparentProxy();

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				var type = ((MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsInterface ? Create(type) : (type.IsValueType && type != typeof(void)) ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
