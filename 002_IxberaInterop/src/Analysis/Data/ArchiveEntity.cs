/*
 * Serves as the abstract base for entities backed by a native object that also carry a description
 * and a thumbnail. The constructor converts the native handle with the exported Upcast function
 * before passing it to HierarchicalEntity, keeps the original handle in NativeHandle, and looks up
 * the two property features by name. Serialize and Deserialize first run the HierarchicalEntity
 * step, then handle Description before Thumbnail, so the two orders must stay the same for stored
 * data to read back correctly.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Analysis.Data
{
    public abstract class ArchiveEntity : HierarchicalEntity, IArchiveEntity
    {
        private static class Native
        {
            /// <summary>
            /// EntryPoint joins this prefix with the function name at compile time, giving the
            /// exported symbol the DLL is searched for.
            /// </summary>
            public const string TypePrefix = "Ixbera_Analysis_Data_ArchiveEntity_";

            [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint handleSelf);
        }

        public nint NativeHandle { get; }

        public string Description
        {
            get
            {
                return DescriptionProperty.Value;
            }
            set
            {
                DescriptionProperty.Value = value;
            }
        }

        public ITexture2d Thumbnail
        {
            get
            {
                // A value that is not an ITexture2d reads back as null instead of throwing.
                return ThumbnailProperty.Value as ITexture2d;
            }
            set
            {
                ThumbnailProperty.Value = value as IEntity;
            }
        }

        public IPropertyString DescriptionProperty { get; }

        public IPropertyEntity ThumbnailProperty { get; }

        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            HierarchicalEntity.Deserialize(context, entity);

            // When the entity is not an ArchiveEntity, only the base hierarchy data is read.
            if (entity is ArchiveEntity instance)
            {
                context.Deserialize(instance.DescriptionProperty);
                context.Deserialize(instance.ThumbnailProperty);
            }
        }

        [EntitySerialization]
        public static new void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            HierarchicalEntity.Serialize(context, entity);

            if (entity is ArchiveEntity instance)
            {
                context.Serialize(instance.DescriptionProperty);
                context.Serialize(instance.ThumbnailProperty);
            }
        }

        /// <summary>
        /// The base class receives the upcast handle, while NativeHandle keeps the handle exactly
        /// as it was passed in.
        /// </summary>
        public ArchiveEntity(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            DescriptionProperty = FindFeature<PropertyString>("Description");
            ThumbnailProperty = FindFeature<PropertyEntity>("Thumbnail");

            // Thumbnail choices are limited by a material item selector, and Unlinking is enabled
            // on every new instance.
            ThumbnailProperty.Selector = new MaterialItemThumbnailSelector();
            ThumbnailProperty.Unlinking = true;
        }

        ~ArchiveEntity()
        {
            Log.Report("ArchiveEntity (" + Name + ") has been finalized.");
        }
    }
}
