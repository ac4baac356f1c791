/*
 * Forwards a face tree, a render mesh and a 4x4 transform to a native preprocessing routine
 * through a static call, and can also wrap an existing native handle. The static Create returns
 * nothing and builds no managed object. Any effect lands on the native objects behind the tree and
 * mesh handles.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;

using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class MeshPreprocessing : SharedObject
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			/// <summary>
			/// NativeType is a constant of the outer class, so this nested class can use it even
			/// though it is declared further down. The entry point resolves to
			/// Ixbera_Analysis_Algorithm_MeshPreprocessing_Create.
			/// </summary>
			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(Create))] public static extern void Create(IntPtr handleTree, IntPtr handleMesh, Real4x4 transform);

			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}
		
		private const string NativeType = "Ixbera_Analysis_Algorithm_MeshPreprocessing_";

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================

		private readonly IntPtr _nativeHandle;

		public new IntPtr NativeHandle { get => _nativeHandle; }

		//-----------------------------------------------------------------------------
		// Static Native Functions
		//-----------------------------------------------------------------------------

		public static void Create(IFaceTree tree, IRenderMesh mesh, Real4x4 transform)
		{
			// Neither tree nor mesh is null-checked, so a null one throws NullReferenceException
			// before the native call.
			Native.Create(tree.NativeHandle, mesh.NativeHandle, transform);
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------
		
		// Internal ===================================================================

		public MeshPreprocessing(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// The base gets the upcast handle, and this field keeps the original one returned by
			// NativeHandle.
			_nativeHandle = nativeHandle;
		}
	}
}
