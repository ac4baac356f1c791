/*
 * Represents one entry in a directory list: a path, a flag for whether subdirectories are
 * included, and a selection flag used when editing the list. Create, Serialize and Deserialize are
 * the entity persistence hooks. Only Recursive and Path are written and read, in that order, so
 * Selected starts as false for every loaded item.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class DirectoryItem : Entity
    {
        #region Interface.
        public bool Selected { get { return SelectedProperty.Boolean; } set { SelectedProperty.Boolean = value; } }
        public bool Recursive { get { return RecursiveProperty.Boolean; } set { RecursiveProperty.Boolean = value; } }
        public string Path { get { return PathProperty.Value; } set { PathProperty.Value = value; } }
        public IPropertyLogical SelectedProperty { get; }
        public IPropertyLogical RecursiveProperty { get; }
        public IPropertyString PathProperty { get; }
        #endregion

        #region Initialization.
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Builds only its own type and returns null for any other.
            entity = (context.EntityType == typeof(DirectoryItem)) ? new DirectoryItem(context.EntityId) : null;
        }
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            var s = entity as DirectoryItem;
            if (s != null)
            {
                // Must match Serialize: Recursive first, then Path.
                context.Deserialize(s.RecursiveProperty);
                context.Deserialize(s.PathProperty);
            }
        }
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            var s = entity as DirectoryItem;
            if (s != null)
            {
                context.Serialize(s.RecursiveProperty);
                context.Serialize(s.PathProperty);
            }
        }
        public DirectoryItem() : this(UniqueId.CreateFromPRNG()) { }
        public DirectoryItem(UniqueId id) : base(id)
        {
            // Selected is not persisted; the directory dialog's Remove uses it to pick the items
            // to delete.
            AddFeature(SelectedProperty = new PropertyLogical()
            {
                Caption = "Selected",
                Value = Logical.False
            });
            // Recursive shows a different glyph for each of its two states.
            AddFeature(RecursiveProperty = new PropertyLogical()
            {
                Caption = "Recursive",
                Value = Logical.False,
                GlyphFalse = GlyphType.DirectoryRecursiveFalse,
                GlyphTrue = GlyphType.DirectoryRecursiveTrue
            });
            // Path gets no initial value here.
            AddFeature(PathProperty = new PropertyString()
            {
                Caption = Format.Caption("Path"),
            });
        }
        #endregion
    }
}
