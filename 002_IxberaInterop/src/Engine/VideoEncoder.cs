/*
 * Video encoder entity whose settings and status are named features of the entity, exposed here as
 * typed properties and two commands. The handle constructor looks up each feature by name once;
 * after that, the CLR properties simply read or write those feature objects. Start and End run the
 * matching commands, AddFrame passes a texture handle to the encoder, and RetrieveData copies
 * bytes out into a caller's array. The attributed static Create, Serialize and Deserialize methods
 * plug the type into entity persistence.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Engine
{
    using System;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Main;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;

    public class VideoEncoder :
        Entity,
        IVideoEncoder
    {
        #region Data

        /// <summary>
        /// Only the library name is shared at class level; the symbol prefix lives in
        /// Native.TypePrefix.
        /// </summary>
        private const string NativeLibrary = "Ixbera.Engine.dll";

        #endregion

        #region Properties

        public IntPtr NativeHandle { get; }

        public ulong Framerate
        {
            get { return FramerateProperty.Value; }
            set { FramerateProperty.Value = value; }
        }

        public Natural2 Resolution
        {
            get { return ResolutionProperty.Value; }
            set { ResolutionProperty.Value = value; }
        }

        public ulong ThreadCount
        {
            get { return ThreadCountProperty.Value; }
            set { ThreadCountProperty.Value = value; }
        }

        /// <summary>
        /// Stored as a ulong in an enumeration property and cast both ways with no range check;
        /// Quality works the same way.
        /// </summary>
        public VideoCodecType Codec
        {
            get { return (VideoCodecType)CodecProperty.Value; }
            set { CodecProperty.Value = (ulong)value; }
        }

        public VideoEncoderQuality Quality
        {
            get { return (VideoEncoderQuality)QualityProperty.Value; }
            set { QualityProperty.Value = (ulong)value; }
        }

        public string Arguments
        {
            get { return ArgumentsProperty.Value; }
            set { ArgumentsProperty.Value = value; }
        }

        public ulong DataSize
        {
            get { return DataSizeProperty.Value; }
        }

        /// <summary>
        /// Reads the Boolean view of a Logical feature and has no setter here; ErrorFlag is read
        /// the same way.
        /// </summary>
        public bool Started
        {
            get { return StartedProperty.Boolean; }
        }

        public bool ErrorFlag
        {
            get { return ErrorFlagProperty.Boolean; }
        }

        public string LastError
        {
            get { return LastErrorProperty.Value; }
        }

        #endregion

        /// <summary>
        /// The [Out] attribute makes the marshaller copy native writes back into the array. Only
        /// the array itself is passed, not its length, so the caller chooses its size.
        /// </summary>
        public void RetrieveData(byte[] data)
        {
            Native.RetrieveData(NativeHandle, data);
        }

        /// <summary>
        /// The texture must implement ISharedObject for the cast; the pointer returned by the
        /// native call is discarded.
        /// </summary>
        public void AddFrame(ITexture2d texture)
        {
            Native
                .AddFrame(NativeHandle, ((ISharedObject)texture).NativeHandle);
        }

        /// <summary>
        /// Runs the command found under the feature name Start rather than calling a native export
        /// directly; End does the same with its own command.
        /// </summary>
        public void Start()
        {
            StartCommand.Execute();
        }

        public void End()
        {
            EndCommand.Execute();
        }

        #region IViewModel Members

        /// <summary>
        /// Each is set once in the handle constructor from a named feature and is get-only
        /// afterwards.
        /// </summary>
        public PropertyNatural FramerateProperty { get; }
        public PropertyNatural2 ResolutionProperty { get; }
        public PropertyNatural ThreadCountProperty { get; }
        public PropertyEnumeration CodecProperty { get; }
        public PropertyEnumeration QualityProperty { get; }
        public PropertyString ArgumentsProperty { get; }
        public PropertyNatural DataSizeProperty { get; }
        public PropertyLogical StartedProperty { get; }
        public PropertyLogical ErrorFlagProperty { get; }
        public PropertyString LastErrorProperty { get; }
        public Command StartCommand { get; }
        public Command EndCommand { get; }

        #endregion

        //-----------------------------------------------------------------------
        // PERSISTENCE
        //-----------------------------------------------------------------------
        #region Entity Facilities

        [EntityConstruction]
        public static void Create(
            IEntityConstructionContext context,
            out IEntity entity)
        {
            // The type check is exact, so a request for a subclass of VideoEncoder gets null. The
            // new object is created natively under the context's entity id.
            entity =
                context.EntityType == typeof(VideoEncoder)
                    ? new VideoEncoder(context.EntityId)
                    : null;
        }

        [EntityDeserialization]
        public static void Deserialize(
            IEntityDeserializationContext context,
            IEntity entity)
        {
            // Entities of any other type are ignored. Properties are read in the same order
            // Serialize writes them: framerate, resolution, codec, arguments, data size.
            if (entity is VideoEncoder manipulator)
            {
                context
                    .Deserialize(
                        (IPropertyNatural)
                        manipulator.FramerateProperty);
                context
                    .Deserialize(
                        (IPropertyNatural2)
                        manipulator.ResolutionProperty);
                context
                    .Deserialize(
                        (IPropertyEnumeration)
                        manipulator.CodecProperty);
                context
                    .Deserialize(
                        (IPropertyString)
                        manipulator.ArgumentsProperty);
                context
                    .Deserialize(
                        (IPropertyNatural)
                        manipulator.DataSizeProperty);
            }
        }

        [EntitySerialization]
        public static void Serialize(
            IEntitySerializationContext context,
            IEntity entity)
        {
            // Writes five properties, in the order Deserialize reads them; thread count, quality
            // and the status properties are not written.
            if (entity is VideoEncoder manipulator)
            {
                context
                    .Serialize(
                        (IPropertyNatural)
                        manipulator.FramerateProperty);
                context
                    .Serialize(
                        (IPropertyNatural2)
                        manipulator.ResolutionProperty);
                context
                    .Serialize(
                        (IPropertyEnumeration)
                        manipulator.CodecProperty);
                context
                    .Serialize(
                        (IPropertyString)
                        manipulator.ArgumentsProperty);
                context
                    .Serialize(
                        (IPropertyNatural)
                        manipulator.DataSizeProperty);
            }
        }

        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Creates a native encoder without an id.
        /// </summary>
        public VideoEncoder()
            : this(Native.Instantiate_A())
        {
        }

        /// <summary>
        /// Creates a native encoder bound to the given id; Create uses this path during
        /// persistence.
        /// </summary>
        public VideoEncoder(UniqueId id)
            : this(Native.Instantiate_B(id))
        {
        }

        /// <summary>
        /// The upcast handle goes to Entity first, so FindFeature runs on the fully constructed
        /// entity. Each string has to match the name of a feature the entity exposes.
        /// </summary>
        public VideoEncoder(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            FramerateProperty =
                this.FindFeature<PropertyNatural>(@"Framerate");
            ResolutionProperty =
                this.FindFeature<PropertyNatural2>(@"Resolution");
            ThreadCountProperty =
                this.FindFeature<PropertyNatural>(@"ThreadCount");
            CodecProperty =
                this.FindFeature<PropertyEnumeration>(@"Codec");
            QualityProperty =
                this.FindFeature<PropertyEnumeration>(@"Quality");
            ArgumentsProperty =
                this.FindFeature<PropertyString>(@"Arguments");
            DataSizeProperty =
                this.FindFeature<PropertyNatural>(@"DataSize");
            StartedProperty =
                this.FindFeature<PropertyLogical>(@"Started");
            ErrorFlagProperty =
                this.FindFeature<PropertyLogical>(@"ErrorFlag");
            LastErrorProperty =
                this.FindFeature<PropertyString>(@"LastError");
            StartCommand =
                this.FindFeature<Command>(@"Start");
            EndCommand =
                this.FindFeature<Command>(@"End");
        }

        #endregion

        #region Native Interface

        private static class Native
        {
            /// <summary>
            /// Prefix for every exported symbol in this class, such as
            /// Ixbera_Engine_VideoEncoder_AddFrame.
            /// </summary>
            public const string TypePrefix =
                @"Ixbera_Engine_VideoEncoder_";

            [DllImport(
                NativeLibrary,
                EntryPoint = TypePrefix + "RetrieveData")]
            public static extern void RetrieveData(
                IntPtr instance,
                [Out] byte[] data);

            /// <summary>
            /// Declared as returning IntPtr, but the managed AddFrame ignores the value.
            /// </summary>
            [DllImport(
                NativeLibrary,
                EntryPoint = TypePrefix + "AddFrame")]
            public static extern IntPtr AddFrame(
                IntPtr handleSelf,
                IntPtr handleTexture);

            [DllImport(
                NativeLibrary,
                EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();

            [DllImport(
                NativeLibrary,
                EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(
                UniqueId id);

            [DllImport(
                NativeLibrary,
                EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion
    }
}
