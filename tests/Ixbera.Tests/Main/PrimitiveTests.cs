using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Primitives;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class PrimitiveTests
	{
		[Fact]
		public void CubeOfGivenSizeBuildsPreviewMeshAndMeasures()
		{
			var cube = Create<Cube>();

			cube.Diameter = 10.0;

			Assert.Equal(1000.0, cube.SolidVolume, 9);
			Assert.Equal(600.0, cube.SurfaceArea, 9);
			Assert.Equal(1000.0 / 600.0 * 0.1, cube.Modulus, 9);

			var mesh = Mesh(cube);
			Assert.Equal(24, mesh.Positions.Length);
			Assert.Equal(12, mesh.Triangles.Length);
			Assert.Equal(12, mesh.Edges.Length);
			Assert.Equal(1000.0, mesh.EnclosedVolume, 6);
		}

		[Fact]
		public void ZeroSizeGivesZeroModulusAndClearsMesh()
		{
			var cube = Create<Cube>();

			cube.Diameter = 0.0;

			Assert.Equal(0.0, cube.Modulus);
			Assert.Equal("Clear", Recorder.Of(cube.Data.Mesh).LastOf("SetData", "Clear"));
		}

		[Fact]
		public void OpenCylinderSectorCountsSweepAndCutFaces()
		{
			var cylinder = Create<Cylinder>();
			cylinder.Radius = 10.0;
			cylinder.Height = 20.0;
			cylinder.Closed = false;
			cylinder.Angle = new Real2(300.0, 60.0);

			Assert.Equal(Math.PI * 100.0 * 20.0 / 3.0, cylinder.SolidVolume, 6);
			Assert.Equal((2.0 * Math.PI * 100.0 + 2.0 * Math.PI * 10.0 * 20.0) / 3.0 + 2.0 * 10.0 * 20.0, cylinder.SurfaceArea, 6);

			cylinder.Inverted = true;

			Assert.Equal(Math.PI * 100.0 * 20.0 * 2.0 / 3.0, cylinder.SolidVolume, 6);
		}

		[Fact]
		public void ConeFrustumMeshEnclosesItsVolume()
		{
			var cone = Create<Cone>();
			cone.Radius = new Real2(10.0, 5.0);
			cone.Height = 30.0;
			cone.Closed = true;

			Assert.Equal(Math.PI * 30.0 * (100.0 + 50.0 + 25.0) / 3.0, cone.SolidVolume, 6);
			Assert.Equal(cone.SolidVolume, Mesh(cone).EnclosedVolume, cone.SolidVolume * 0.02);
		}

		[Fact]
		public void OpenTorusAddsBothEndDiscs()
		{
			var torus = Create<Torus>();
			torus.Radius = 15.0;
			torus.Thickness = 5.0;
			torus.Closed = false;
			torus.Angle = new Real2(0.0, 180.0);

			Assert.Equal(Math.PI * Math.PI * 15.0 * 25.0, torus.SolidVolume, 6);
			Assert.Equal(2.0 * Math.PI * Math.PI * 15.0 * 5.0 + 2.0 * Math.PI * 25.0, torus.SurfaceArea, 6);
		}

		[Fact]
		public void SphericalEllipsoidIntegratesAreaAndCutFaces()
		{
			var ellipsoid = Create<Ellipsoid>();
			ellipsoid.Semidiameter = new Real3(2.0, 2.0, 2.0);
			ellipsoid.Closed = true;

			Assert.Equal(32.0 * Math.PI / 3.0, ellipsoid.SolidVolume, 6);
			Assert.Equal(16.0 * Math.PI, ellipsoid.SurfaceArea, 4);

			ellipsoid.Closed = false;
			ellipsoid.Angle = new Real2(0.0, 180.0);

			Assert.Equal(16.0 * Math.PI / 3.0, ellipsoid.SolidVolume, 6);
			Assert.Equal(8.0 * Math.PI + 4.0 * Math.PI, ellipsoid.SurfaceArea, 4);
		}

		#region Helpers

		/// <summary>
		/// Builds a primitive through its private builder constructor, with a modeling kernel whose
		/// builders, model data, data provider and user interface record what they are given.
		/// </summary>
		private static T Create<T>() where T : Primitive
		{
			foreach (var name in new[] { "_modelingKernel", "_dataProvider", "_userInterface" })
			{
				var field = typeof(Application).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field.GetValue(Application.Instance) == null)
					field.SetValue(Application.Instance, Recorder.Create(field.FieldType));
			}

			foreach (var constructor in typeof(T).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance))
			{
				var parameters = constructor.GetParameters();
				if (parameters.Length == 1)
					return (T)constructor.Invoke(new[] { Recorder.Create(parameters[0].ParameterType) });
			}

			throw new InvalidOperationException(typeof(T).Name);
		}

		private static MeshData Mesh(Primitive primitive)
		{
			var call = Recorder.Of(primitive.Data.Mesh).Find("SetData");
			return new MeshData((Real3[])call[3], (Natural2[])call[5], (Natural3[])call[6]);
		}

		private sealed class MeshData
		{
			public Real3[] Positions { get; }
			public Natural2[] Edges { get; }
			public Natural3[] Triangles { get; }

			public double EnclosedVolume
			{
				get
				{
					double volume = 0.0;
					foreach (var t in Triangles)
						volume += Function.ProductDot(Positions[t.N1], Function.ProductCross(Positions[t.N2], Positions[t.N3])) / 6.0;
					return volume;
				}
			}

			public MeshData(Real3[] positions, Natural2[] edges, Natural3[] triangles)
			{
				Positions = positions;
				Edges = edges;
				Triangles = triangles;
			}
		}

		/// <summary>
		/// Stands in for any interface: setters store, getters return what was stored (a nested
		/// recorder for interfaces), and other calls are recorded.
		/// </summary>
		private sealed class Recorder : RealProxy
		{
			private readonly Dictionary<string, object> values = new Dictionary<string, object>();
			private readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

			public string LastOf(params string[] methods)
			{
				for (int i = calls.Count - 1; i >= 0; i--)
					if (Array.IndexOf(methods, calls[i].Key) >= 0)
						return calls[i].Key;
				return null;
			}

			private Recorder(Type type) : base(type) { }

			public static object Create(Type type) => new Recorder(type).GetTransparentProxy();

			public static Recorder Of(object proxy) => (Recorder)RemotingServices.GetRealProxy(proxy);

			public object[] Find(string method)
			{
				for (int i = calls.Count - 1; i >= 0; i--)
					if (calls[i].Key == method)
						return calls[i].Value;
				throw new InvalidOperationException(method);
			}

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				var method = (MethodInfo)call.MethodBase;
				object result = null;

				if (method.Name.StartsWith("set_") && call.ArgCount == 1)
					values[method.Name.Substring(4)] = call.Args[0];
				else if (method.Name.StartsWith("get_") && call.ArgCount == 0)
				{
					if (!values.TryGetValue(method.Name.Substring(4), out result))
						result = values[method.Name.Substring(4)] = Default(method.ReturnType);
				}
				else if (!method.Name.StartsWith("add_") && !method.Name.StartsWith("remove_"))
				{
					calls.Add(new KeyValuePair<string, object[]>(method.Name, call.Args));
					result = Default(method.ReturnType);
				}

				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}

			private static object Default(Type type)
			{
				if (type == typeof(void)) return null;
				if (type.IsInterface) return Create(type);
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
		}

		#endregion
	}
}
