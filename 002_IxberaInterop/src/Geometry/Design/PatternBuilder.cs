using System;
using System.Runtime.InteropServices;
using Ixbera.Main.Design;
using Ixbera.Main.Cascade;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Operations;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Command = Ixbera.Interop.Common.Binding.Command;

namespace Ixbera.Interop.Geometry.Design
{
    /// <summary>
    /// This builder is the common base of all pattern builders.
    /// </summary>
    public abstract class PatternBuilder : Entity, Ixbera.Main.Design.IPatternBuilder
    {
        /// <summary>
        /// Handle of the concrete builder as passed in; the Entity base receives the upcast one.
        /// </summary>
        public nint NativeHandle { get; }

        /// <summary>
        /// No Instantiate here: the class is abstract and is created only through a subclass
        /// handle.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Geometry_Design_PatternBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// This property defines the compound.
        /// </summary>
        public Ixbera.Main.Cascade.IModelData Model { get => ModelProperty.Value as Ixbera.Main.Cascade.IModelData; set => ModelProperty.Value = value; }

        /// <summary>
        /// This property defines the sketch (sprue and overflow).
        /// </summary>
        public Ixbera.Main.Cascade.IModelData Sketch { get => SketchProperty.Value as Ixbera.Main.Cascade.IModelData; set => SketchProperty.Value = value; }

        /// <summary>
        /// This message informs about problems during the pattern construction.
        /// </summary>
        public Ixbera.Main.Design.IMessage Message { get => MessageProperty.Value as Ixbera.Main.Design.IMessage; }

        /// <summary>
        /// This property defines the compound.
        /// </summary>
        public Ixbera.Base.Binding.IPropertyEntity ModelProperty { get; }

        /// <summary>
        /// This property defines the sketch (sprue and overflow).
        /// </summary>
        public Ixbera.Base.Binding.IPropertyEntity SketchProperty { get; }

        /// <summary>
        /// This message informs about problems during the pattern construction.
        /// </summary>
        public Ixbera.Base.Binding.IPropertyEntity MessageProperty { get; }

        /// <summary>
        /// This command updates local entities (like profiles).
        /// </summary>
        public Ixbera.Base.Binding.ICommand UpdatePropertiesCommand { get; }

        /// <summary>
        /// This command calculates the model.
        /// </summary>
        public Ixbera.Base.Binding.ICommand UpdateModelCommand { get; }

        /// <summary>
        /// This command calculates the sketch.
        /// </summary>
        public Ixbera.Base.Binding.ICommand UpdateSketchCommand { get; }

        /// <summary>
        /// This command updates local entities (like profiles).
        /// </summary>
        public void UpdateProperties()
        {
            // Null-conditional: does nothing if the native object exposes no such command.
            UpdatePropertiesCommand?.Execute();
        }
        /// <summary>
        /// This command calculates the model.
        /// </summary>
        public void UpdateModel()
        {
            // Does nothing if the native object exposes no UpdateModel command.
            UpdateModelCommand?.Execute();
        }
        /// <summary>
        /// This command calculates the sketch.
        /// </summary>
        public void UpdateSketch()
        {
            // Does nothing if the native object exposes no UpdateSketch command.
            UpdateSketchCommand?.Execute();
        }
        /// <summary>
        /// Receives an already upcast subclass handle and upcasts it again to Entity.
        /// </summary>
        public PatternBuilder(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            // These lookups run before the subclass constructor body, so subclasses can rely on
            // them.
            ModelProperty = FindFeature<PropertyEntity>("Model");
            SketchProperty = FindFeature<PropertyEntity>("Sketch");
            // Message has no setter; it is only read back after construction.
            MessageProperty = FindFeature<PropertyEntity>("Message");
            // Commands may be null if not found, which the Update methods tolerate.
            UpdatePropertiesCommand = FindFeature<Command>("UpdateProperties");
            UpdateModelCommand = FindFeature<Command>("UpdateModel");
            UpdateSketchCommand = FindFeature<Command>("UpdateSketch");
        }
    }
}
