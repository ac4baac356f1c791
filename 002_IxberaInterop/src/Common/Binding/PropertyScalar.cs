/*
 * Provides the shared managed layer for native scalar properties: a text label, a raw input string
 * with a parse flag, and stepping up or down. Every member forwards to the native object through
 * the stored handle, and no state is kept on the managed side. The constructor keeps the handle it
 * is given and passes the base class a handle upcast to the numeric base type.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public abstract class PropertyScalar : PropertyNumeric, IPropertyScalar
    {
        #region Properties
        public new nint NativeHandle { get; }

        public string Label
        {
            // StringHelper receives the native getter or setter together with this handle, and
            // converts between the native UTF-8 text and a managed string.
            get => StringHelper.GetNativeUTF8(Native.GetLabel, NativeHandle);
            set => StringHelper.SetNativeUTF8(Native.SetLabel, NativeHandle, value);
        }

        public string Input
        {
            get => StringHelper.GetNativeUTF8(Native.GetInput, NativeHandle);
            // Setting Input hands the text to the native side; Parsed then reports what the native
            // side concluded about it.
            set => StringHelper.SetNativeUTF8(Native.SetInput, NativeHandle, value);
        }

        /// <summary>
        /// The native Logical result is turned into a bool by Conversion.ToBoolean.
        /// </summary>
        public bool Parsed => Conversion.ToBoolean(Native.GetParsed(NativeHandle));
        #endregion Properties

        #region IPropertyScalar
        /// <summary>
        /// The step size and any limits are applied on the native side; the managed call only
        /// forwards the request.
        /// </summary>
        public void Increase()
        {
            Native.Increase(NativeHandle);
        }

        public void Decrease()
        {
            Native.Decrease(NativeHandle);
        }
        #endregion IPropertyScalar
        #region Native

        #region Methods

        static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyScalar_";

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetLabel")]
            public static extern nint GetLabel(nint handleSelf);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetLabel")]
            public static extern void SetLabel(nint handleSelf, nint stringPointer);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetInput")]
            public static extern nint GetInput(nint handleSelf);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetInput")]
            public static extern void SetInput(nint handleSelf, nint stringPointer);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetParsed")]
            public static extern Logical GetParsed(nint handleSelf);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Increase")]
            public static extern void Increase(nint handleSelf);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Decrease")]
            public static extern void Decrease(nint handleSelf);

            [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint handleSelf);
        }
        #endregion Methods

        /// <summary>
        /// The handle received is kept as this class's own NativeHandle. Only its upcast form goes
        /// to PropertyNumeric, so each level of the hierarchy holds a handle for its own native
        /// type.
        /// </summary>
        public PropertyScalar(nint nativeHandle) : base (Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }
        #endregion Native
    }
}
