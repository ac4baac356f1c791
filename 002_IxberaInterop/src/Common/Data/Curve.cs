/*
 * Exposes a native curve object as an Entity whose nine descriptive values are read and written
 * through property objects: the parameter range, the parameter and value symbol, name and unit,
 * and a tint colour. The constructor upcasts the native handle for the Entity base and keeps the
 * original handle. It then resolves each property object once by name with FindFeature, and the
 * plain properties forward to those objects. The static constructor registers a factory under
 * "Curve" so the shared type registry can wrap native handles of this type.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Data
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Main.Data;

    /// <summary>
    /// Representation of a curve.
    /// </summary>
    public class Curve : Entity, ICurve
    {
        /// <inheritdoc/>
        public nint NativeHandle { get; }

        /// <inheritdoc/>
        public double ParameterMin
        {
            // Reads and writes go through the property object resolved in the constructor, not
            // through a field of this class, so the value lives wherever that feature keeps it.
            get => ParameterMinProperty.Value;
            set => ParameterMinProperty.Value = value;
        }

        /// <inheritdoc/>
        public double ParameterMax
        {
            get => ParameterMaxProperty.Value;
            set => ParameterMaxProperty.Value = value;
        }

        /// <inheritdoc/>
        public string ParameterSymbol
        {
            get => ParameterSymbolProperty.Value;
            set => ParameterSymbolProperty.Value = value;
        }

        /// <inheritdoc/>
        public string ParameterName
        {
            get => ParameterNameProperty.Value;
            set => ParameterNameProperty.Value = value;
        }

        /// <inheritdoc/>
        public string ParameterUnit
        {
            get => ParameterUnitProperty.Value;
            set => ParameterUnitProperty.Value = value;
        }

        /// <inheritdoc/>
        public string ValueSymbol
        {
            get => ValueSymbolProperty.Value;
            set => ValueSymbolProperty.Value = value;
        }

        /// <inheritdoc/>
        public string ValueName
        {
            get => ValueNameProperty.Value;
            set => ValueNameProperty.Value = value;
        }

        /// <inheritdoc/>
        public string ValueUnit
        {
            get => ValueUnitProperty.Value;
            set => ValueUnitProperty.Value = value;
        }

        /// <inheritdoc/>
        public Color Tint
        {
            // Tint works like the other forwarding properties but goes through a colour property
            // object rather than a real or string one.
            get => TintProperty.Value;
            set => TintProperty.Value = value;
        }

        /// <inheritdoc/>
        public IPropertyReal ParameterMinProperty { get; }

        /// <inheritdoc/>
        public IPropertyReal ParameterMaxProperty { get; }

        /// <inheritdoc/>
        public IPropertyString ParameterSymbolProperty { get; }

        /// <inheritdoc/>
        public IPropertyString ParameterNameProperty { get; }

        /// <inheritdoc/>
        public IPropertyString ParameterUnitProperty { get; }

        /// <inheritdoc/>
        public IPropertyString ValueSymbolProperty { get; }

        /// <inheritdoc/>
        public IPropertyString ValueNameProperty { get; }

        /// <inheritdoc/>
        public IPropertyString ValueUnitProperty { get; }

        /// <inheritdoc/>
        public IPropertyColor TintProperty { get; }

        /// <summary>
        /// Factory handed to the registry: it wraps an existing native handle in a new Curve, which
        /// runs the upcast and the feature lookups below.
        /// </summary>
        private static SharedObject Create(nint nativeHandle)
        {
            return new Curve(nativeHandle);
        }

        /// <summary>
        /// Initializes a new instance with the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">Handle to the native instance.</param>
        public Curve(nint nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Kept exactly as given, unlike the handle passed to the base, which is the result of
            // the native upcast.
            NativeHandle = nativeHandle;

            // Each string must match the feature name on the native side. The lookups run only
            // here, so the properties above keep these objects for the life of the instance.
            ParameterMinProperty = FindFeature<PropertyReal>("ParameterMin");
            ParameterMaxProperty = FindFeature<PropertyReal>("ParameterMax");
            ParameterSymbolProperty = FindFeature<PropertyString>("ParameterSymbol");
            ParameterNameProperty = FindFeature<PropertyString>("ParameterName");
            ParameterUnitProperty = FindFeature<PropertyString>("ParameterUnit");
            ValueSymbolProperty = FindFeature<PropertyString>("ValueSymbol");
            ValueNameProperty = FindFeature<PropertyString>("ValueName");
            ValueUnitProperty = FindFeature<PropertyString>("ValueUnit");
            TintProperty = FindFeature<PropertyColor>("Tint");
        }

        /// <summary>
        /// Performs native interop.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Prepended to each entry point name, so Upcast binds to the export named with this
            /// prefix followed by Upcast in Ixbera.Common.dll.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Data_Curve_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint handleSelf);
        }

        static Curve()
        {
            // Runs once, on first use of Curve in the process; until then no factory is registered
            // under this name.
            SharedTypeRegistry.RegisterFactory("Curve", Create);
        }
    }
}
