/*
 * Wraps a native shape-simplification object from Ixbera.Geometry.dll as a managed entity whose
 * seven settings are exposed as typed properties. Every constructor ends in the handle-taking one,
 * which gives the upcast handle to the Entity base, binds each setting to a feature looked up by
 * name and adds a Start command. Start builds a parallel task that calls native Start with this
 * object's handle and a new task-info handle. StartAsync opens a dialog on that task and then runs
 * it. Static hooks handle entity construction and persistence, and the static constructor
 * registers a factory that wraps a native handle as this type.
 */
using Ixbera.Base;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Threading;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Command = Ixbera.Base.Binding.Command;

namespace Ixbera.Interop.Geometry.Cascade {
    public class ShapeSimplifier : Entity, IShapeSimplifier {
        private static class Native {
            /// <summary>
            /// Each import's EntryPoint is this prefix plus a suffix, so "Start" binds to the
            /// export named TypePrefix followed by Start.
            /// </summary>
            public const string TypePrefix = "Ixbera_Geometry_Cascade_ShapeSimplifier_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Start")]
            public static extern void Start(
                IntPtr handleSelf,
                IntPtr handleTaskInfo);

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(
                UniqueId id);

            /// <summary>
            /// The upcast handle goes to the Entity base constructor. The original handle is kept
            /// in NativeHandle, and Start passes that one to the native code.
            /// </summary>
            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(
                IntPtr handleSelf);
        }

        public IntPtr NativeHandle { get; }

        public bool Automatic {
            get { return AutomaticProperty.Boolean; }
            set { AutomaticProperty.Boolean = value; }
        }

        public IDesignShape Shape {
            // The "as" cast yields null when the stored entity is not an IDesignShape. The
            // setter's cast throws InvalidCastException for a non-null value that is not an
            // IEntity.
            get { return ShapeProperty.Value as IDesignShape; }
            set { ShapeProperty.Value = (IEntity)value; }
        }

        public bool ExperimentalMethod {
            get { return ExperimentalMethodProperty.Boolean; }
            set { ExperimentalMethodProperty.Boolean = value; }
        }

        public bool UnifyEdges {
            get { return UnifyEdgesProperty.Boolean; }
            set { UnifyEdgesProperty.Boolean = value; }
        }

        public bool UnifyFaces {
            get { return UnifyFacesProperty.Boolean; }
            set { UnifyFacesProperty.Boolean = value; }
        }

        public bool ConcatenateSplines {
            get { return ConcatenateSplinesProperty.Boolean; }
            set { ConcatenateSplinesProperty.Boolean = value; }
        }

        public bool AllowInternalEdges {
            get { return AllowInternalEdgesProperty.Boolean; }
            set { AllowInternalEdgesProperty.Boolean = value; }
        }

        public IPropertyLogical AutomaticProperty { get; }
        public IPropertyEntity ShapeProperty { get; }
        public IPropertyLogical ExperimentalMethodProperty { get; }
        public IPropertyLogical UnifyEdgesProperty { get; }
        public IPropertyLogical UnifyFacesProperty { get; }
        public IPropertyLogical ConcatenateSplinesProperty { get; }
        public IPropertyLogical AllowInternalEdgesProperty { get; }
        public ICommand StartCommand { get; }

        public ITask Start() {
            // Each call makes its own TaskInfo. The lambda passes that object's handle to native
            // code rather than using its own info argument.
            var taskInfo = new TaskInfo();
            return new ParallelTask(
                "Executing Shape Simplifier",
                taskInfo,
                info => Native.Start(this.NativeHandle, taskInfo.NativeHandle));
        }

        /// <summary>
        /// This is the Start command's action: the dialog is opened on the task before Execute is
        /// called.
        /// </summary>
        public void StartAsync() {
            var es = Start();
            new DialogTask(es).Open();
            es.Execute();
        }

        [EntityConstruction]
        public static void Create(
                IEntityConstructionContext context,
                out IEntity entity) {
            // The type check is exact, so a subclass of ShapeSimplifier also gets null here.
            entity = context.EntityType == typeof(ShapeSimplifier) ? new ShapeSimplifier(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(
                IEntityDeserializationContext context,
                IEntity entity) {
            // Entities of any other type are skipped silently. The properties are read in the same
            // order that Serialize writes them, so reorder both together.
            if(entity is ShapeSimplifier t) {
                context.Deserialize(t.AutomaticProperty);
                context.Deserialize(t.ShapeProperty);
                context.Deserialize(t.ExperimentalMethodProperty);
                context.Deserialize(t.UnifyEdgesProperty);
                context.Deserialize(t.UnifyFacesProperty);
                context.Deserialize(t.ConcatenateSplinesProperty);
                context.Deserialize(t.AllowInternalEdgesProperty);
            }
        }

        [EntitySerialization]
        public static void Serialize(
                IEntitySerializationContext context,
                IEntity entity) {
            // This write order matches the read order in Deserialize.
            if(entity is ShapeSimplifier t) {
                context.Serialize(t.AutomaticProperty);
                context.Serialize(t.ShapeProperty);
                context.Serialize(t.ExperimentalMethodProperty);
                context.Serialize(t.UnifyEdgesProperty);
                context.Serialize(t.UnifyFacesProperty);
                context.Serialize(t.ConcatenateSplinesProperty);
                context.Serialize(t.AllowInternalEdgesProperty);
            }
        }

        public ShapeSimplifier()
            : this(Native.Instantiate_A()) { }

        public ShapeSimplifier(
                UniqueId id)
            : this(Native.Instantiate_B(id)) { }

        /// <summary>
        /// The registered factory and both other constructors create instances through this one.
        /// </summary>
        public ShapeSimplifier(
                IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {
            NativeHandle = nativeHandle;

            // The strings must match feature names on the native object, because each typed
            // property is found by that name.
            AutomaticProperty = FindFeature<PropertyLogical>("Automatic");
            ShapeProperty = FindFeature<PropertyEntity>("Shape");
            ExperimentalMethodProperty = FindFeature<PropertyLogical>("ExperimentalMethod");
            UnifyEdgesProperty = FindFeature<PropertyLogical>("UnifyEdges");
            UnifyFacesProperty = FindFeature<PropertyLogical>("UnifyFaces");
            ConcatenateSplinesProperty = FindFeature<PropertyLogical>("ConcatenateSplines");
            AllowInternalEdgesProperty = FindFeature<PropertyLogical>("AllowInternalEdges");

            // The command is added to Features next to the native features found above, so it
            // appears with the settings.
            StartCommand = new Command() { Caption = "Start", Action = this.StartAsync };
            Features.Add((IFeature)StartCommand);
        }

        static ShapeSimplifier() {
            // This runs once, before the type is first used. The factory it registers is the
            // private Create(IntPtr), which is told apart from the public Create by its signature.
            SharedTypeRegistry.RegisterFactory("ShapeSimplifier", ShapeSimplifier.Create);
        }

        /// <summary>
        /// Wraps an existing native handle without creating a new native object.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
            => new ShapeSimplifier(nativeHandle);
    }
}
