/*
 * An entity describing a regular grid through four named properties: resolution, cell count, cell
 * size and bounds. Each is backed by a property feature object that the constructor looks up on
 * the entity, and each C# property reads and writes through its feature object. Besides that
 * lookup, the only native calls are Instantiate and Upcast, so the values live in the feature
 * objects. A static constructor registers a factory so existing handles can be wrapped.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Common.Data
{
    public class RegularGridLayout : Entity, IRegularGridLayout
    {
        /// <summary>
        /// Public fields filled once in the constructor. The C# properties below read and write
        /// through them and hold no value of their own.
        /// </summary>
        public PropertyNatural3 _ResolutionProperty;
        public PropertyNatural _CellCountProperty;
        public PropertyReal3 _CellSizeProperty;
        public PropertyAlignedBox _BoundsProperty;

        public nint NativeHandle { get; }

        public Natural3 Resolution { 
            get
            {
                return _ResolutionProperty.Value;
            }
            set
            {
                _ResolutionProperty.Value = value;
            }
        }

        /// <summary>
        /// Backed by PropertyNatural on its own. Setting Resolution to (4,4,4) does not change
        /// CellCount to 64 here, because each setter writes only its own feature.
        /// </summary>
        public ulong CellCount
        {
            get
            {
                return _CellCountProperty.Value;
            }
            set
            {
                _CellCountProperty.Value = value;
            }
        }

        public Real3 CellSize
        {
            get
            {
                return _CellSizeProperty.Value;
            }
            set
            {
                _CellSizeProperty.Value = value;
            }
        }

        public AlignedBox Bounds
        {
            get
            {
                return _BoundsProperty.Value;
            }
            set
            {
                _BoundsProperty.Value = value;
            }
        }

        #region Native

        private static class Native
        {
            public const string NativeLibrary = NativeDependency.Common;
            public const string TypePrefix = "Ixbera_Common_Data_RegularGridLayout_";

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Instantiate")]
            public static extern nint Instantiate();

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint handleSelf);
        }

        #endregion

        private static SharedObject Create(nint nativeHandle)
        {
            return new RegularGridLayout(nativeHandle);
        }

        static RegularGridLayout()
        {
            SharedTypeRegistry.RegisterFactory(nameof(RegularGridLayout), Create);
        }

        public RegularGridLayout() : this(Native.Instantiate()) { }

        /// <summary>
        /// Stores the handle before upcasting and gives the upcast one to the base. The feature
        /// lookups come after, once the base entity exists.
        /// </summary>
        public RegularGridLayout(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            // The lookup keys come from nameof, so renaming a C# property also changes the name of
            // the feature looked up.
            _ResolutionProperty = FindFeature<PropertyNatural3>(nameof(Resolution));
            _CellCountProperty = FindFeature<PropertyNatural>(nameof(CellCount));
            _CellSizeProperty = FindFeature<PropertyReal3>(nameof(CellSize));
            _BoundsProperty = FindFeature<PropertyAlignedBox>(nameof(Bounds));
        }
    }
}
