/*
 * Wraps a native difference operation from Ixbera.Geometry.dll. The operands live in a
 * native-backed entity list that is found by name. Operands exposes the model entries of that list
 * in their stored order, and this order decides which operand is subtracted from which. A static
 * constructor registers "DifferenceBuilder" as the factory for wrapping native handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Ixbera.Main.Cascade;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Modeling.Operations
{
    /// <summary>
    /// This operation subtracts subsequently the following operands from the first.
    /// </summary>
    public sealed class DifferenceBuilder : OperationBuilder, Ixbera.Main.Modeling.Operations.DifferenceBuilder
    {
        public nint NativeHandle { get; }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Geometry_Modeling_Operations_DifferenceBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// Walks OperandsList again on each enumeration and yields only IModelData entries, so null
        /// and other entities are skipped. For example, a list of model A, a non-model entity and
        /// model B yields A, then B.
        /// </summary>
        public IEnumerable<Ixbera.Main.Cascade.IModelData> Operands
        {
            get
            {
                foreach (var item in OperandsList)
                {
                    if (item is Ixbera.Main.Cascade.IModelData) yield return (Ixbera.Main.Cascade.IModelData)item;
                }
            }
        }

        public Ixbera.Base.Binding.IEntityList OperandsList { get; }

        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new DifferenceBuilder(nativeHandle);
        }

        public DifferenceBuilder()
          : this(Native.Instantiate())
        {
        }

        public DifferenceBuilder(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            OperandsList = FindFeature<EntityList>("Operands");
        }

        /// <summary>
        /// Runs once before the type is first used, so registration waits until the class is
        /// touched.
        /// </summary>
        static DifferenceBuilder()
        {
            SharedTypeRegistry.RegisterFactory("DifferenceBuilder", Create);
        }
    }
}
