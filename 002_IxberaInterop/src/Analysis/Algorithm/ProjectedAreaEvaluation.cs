/*
 * Wraps a native projected-area evaluator whose values are exposed as bindable property objects,
 * not constructor arguments: a texture, a pixel size and the projected area. The parameterless
 * constructor creates the native object with no arguments. The handle constructor looks up the
 * three property features by name once, and the plain properties forward reads and writes to them.
 * Execute runs the native evaluation as a parallel task. A static constructor registers a factory
 * under the key ProjectedAreaEvaluation.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public class ProjectedAreaEvaluation : Entity, IProjectedAreaEvaluation
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			public const string TypePrefix = NativeNamespace.AnalysisAlgorithm + "_ProjectedAreaEvaluation_";

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Execute))] public static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Instantiate))] public static extern IntPtr Instantiate();

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================

		public new IntPtr NativeHandle { get; }

		#region Binding Properties ------------------------------------------------------

		// Texture Property ===========================================================

		public IPropertyEntity TextureProperty { get; }
		
		public ITexture2d Texture
		{
			// The cast throws InvalidCastException if the stored entity is not an ITexture2d. A
			// null value passes through as null.
			get => (ITexture2d) TextureProperty.Value;
			// The texture is stored as IEntity on the property object; this class keeps no copy of
			// its own.
			set => TextureProperty.Value = (IEntity) value;
		}

		// Pixel Size Property ========================================================

		public IPropertyReal PixelSizeProperty { get; }
		
		public double PixelSize
		{
			get => PixelSizeProperty.Value;
			set => PixelSizeProperty.Value = value;
		}

		// Projected Area Property ====================================================

		public IPropertyReal ProjectedAreaProperty { get; }
		
		/// <summary>
		/// Reads and writes forward to the property object found in the constructor, so this value
		/// always equals ProjectedAreaProperty.Value.
		/// </summary>
		public double ProjectedArea
		{
			get => ProjectedAreaProperty.Value;
			set => ProjectedAreaProperty.Value = value;
		}

		#endregion // Binding Properties -------------------------------------------------

		//-----------------------------------------------------------------------------
		// Public Methods
		//-----------------------------------------------------------------------------
		
		// Execution ==================================================================

		public ITask Execute()
		{
			var taskInfo = new TaskInfo();

			// The caption is a fixed string. The lambda passes the captured taskInfo handle rather
			// than its info parameter.
			return new ParallelTask("Projected Area Evaluation", taskInfo,
				info => Native.Execute(this.NativeHandle, taskInfo.NativeHandle));
		}
		
		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Custom Initialization ======================================================

		private static SharedObject Create(IntPtr nativeHandle)
		{
			return new ProjectedAreaEvaluation(nativeHandle);
		}

		// Constructor ================================================================

		public ProjectedAreaEvaluation() : this(Native.Instantiate())
		{
		}

		// Internal ===================================================================

		public ProjectedAreaEvaluation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			this.NativeHandle = nativeHandle;

			// Feature names come from nameof, giving the strings Texture, PixelSize and
			// ProjectedArea, so renaming a C# property changes which feature is looked up. The
			// lookups run once, after the handle is stored, and their results are kept for the
			// object's lifetime.
			this.TextureProperty = this.FindFeature<PropertyEntity>(nameof(ProjectedAreaEvaluation.Texture));
			this.PixelSizeProperty = this.FindFeature<PropertyReal>(nameof(ProjectedAreaEvaluation.PixelSize));
			this.ProjectedAreaProperty = this.FindFeature<PropertyReal>(nameof(ProjectedAreaEvaluation.ProjectedArea));
		}

		//-----------------------------------------------------------------------------
		// Integrated Functions
		//-----------------------------------------------------------------------------

		static ProjectedAreaEvaluation()
		{
			// Runs once, before the first instance is created or a static member is used, so the
			// factory is registered only after the type is first touched.
			SharedTypeRegistry.RegisterFactory("ProjectedAreaEvaluation", ProjectedAreaEvaluation.Create);
		}
	}
}
