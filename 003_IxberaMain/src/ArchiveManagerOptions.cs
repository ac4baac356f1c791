/*
 * Holds the settings for browsing archives: how the list is sorted, which files and what text pass
 * the filter, whether matching is case sensitive, and which directories are scanned. Each setting
 * lives in a property object added as a feature, and the typed accessors read and write through
 * those objects, casting enums to and from ulong. Create builds an instance with default values,
 * Deserialize then loads the stored features into it, and Serialize writes the same features in
 * the same order.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    public sealed class ArchiveManagerOptions : PresentableEntity
    {
        /// <summary>
        /// The setter stores the enum's numeric value as ulong in the enumeration property and the
        /// getter casts it back, so this accessor and the property object always show the same
        /// value.
        /// </summary>
        public ArchiveSortingCriterion SortingCriterion
        {
            get
            {
                return (ArchiveSortingCriterion)this.SortingCriterionProperty.Value;
            }
            set
            {
                this.SortingCriterionProperty.Value = (ulong)value;
            }
        }
        public ArchiveSortingOrder SortingOrder
        {
            get
            {
                return (ArchiveSortingOrder)this.SortingOrderProperty.Value;
            }
            set
            {
                this.SortingOrderProperty.Value = (ulong)value;
            }
        }
        public ArchiveFileFilter IncludedFiles
        {
            get
            {
                return (ArchiveFileFilter)this.IncludedFilesProperty.Value;
            }
            set
            {
                this.IncludedFilesProperty.Value = (ulong)value;
            }
        }
        public string TextFilter
        {
            get
            {
                return this.TextFilterProperty.Value;
            }
            set
            {
                this.TextFilterProperty.Value = value;
            }
        }
        public bool CaseSensitive
        {
            get
            {
                return this.CaseSensitiveProperty.Boolean;
            }
            set
            {
                this.CaseSensitiveProperty.Boolean = value;
            }
        }
        public IPropertyEnumeration SortingCriterionProperty
        {
            get;
        }
        public IPropertyEnumeration SortingOrderProperty
        {
            get;
        }
        public IPropertyEnumeration IncludedFilesProperty
        {
            get;
        }
        public IPropertyString TextFilterProperty
        {
            get;
        }
        public IPropertyLogical CaseSensitiveProperty
        {
            get;
        }
        /// <summary>
        /// Get-only, so the list object is fixed after construction and only its contents can
        /// change; it starts with the examples and projects folders.
        /// </summary>
        public IEntityList DirectoryList
        {
            get;
        }
        
        /// <summary>
        /// Builds the instance with the id the context supplies, so a restored entity keeps its
        /// stored identity; for any other requested type entity is set to null.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            entity = context.EntityType == typeof(ArchiveManagerOptions)
                ? new ArchiveManagerOptions(context.EntityId)
                : null;
        }

        /// <summary>
        /// Runs on an instance built by Create, so every feature already holds its constructor
        /// default before the stored value is read into it; an entity of any other type is ignored.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is ArchiveManagerOptions archiveManagerOptions)
            {
                context.Deserialize(archiveManagerOptions.SortingCriterionProperty);
                context.Deserialize(archiveManagerOptions.SortingOrderProperty);
                context.Deserialize(archiveManagerOptions.IncludedFilesProperty);
                context.Deserialize(archiveManagerOptions.TextFilterProperty);
                context.Deserialize(archiveManagerOptions.CaseSensitiveProperty);
                context.Deserialize(archiveManagerOptions.DirectoryList);
            }
        }

        /// <summary>
        /// Left empty: nothing is set up after the features are loaded.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        { }

        /// <summary>
        /// Writes the six features in the order Deserialize reads them; adding, removing or
        /// reordering one means changing both methods together.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is ArchiveManagerOptions archiveManagerOptions)
            {
                context.Serialize(archiveManagerOptions.SortingCriterionProperty);
                context.Serialize(archiveManagerOptions.SortingOrderProperty);
                context.Serialize(archiveManagerOptions.IncludedFilesProperty);
                context.Serialize(archiveManagerOptions.TextFilterProperty);
                context.Serialize(archiveManagerOptions.CaseSensitiveProperty);
                context.Serialize(archiveManagerOptions.DirectoryList);
            }
        }

        /// <summary>
        /// Gives a fresh instance a random id; the id overload is for Create, which reuses a stored
        /// one.
        /// </summary>
        public ArchiveManagerOptions() : this(UniqueId.CreateFromPRNG())
        { }

        public ArchiveManagerOptions(UniqueId id) : base(id)
        {
            // Each caption is built by passing the member's name to Format.Caption, so renaming a
            // member changes its caption text.
            IPropertyEnumeration sortingCriterionProperty = new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(this.SortingCriterion)),
                Type = typeof(ArchiveSortingCriterion)
            };
            // Default sort is by file path, ascending, with all files included, so a fresh browser
            // shows everything.
            sortingCriterionProperty.Value = (ulong)ArchiveSortingCriterion.Filepath;
            this.AddFeature(this.SortingCriterionProperty = sortingCriterionProperty);

            IPropertyEnumeration sortingOrderProperty = new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(this.SortingOrder)),
                Type = typeof(ArchiveSortingOrder),
            };
            sortingOrderProperty.Value = (ulong)ArchiveSortingOrder.Ascending;
            this.AddFeature(this.SortingOrderProperty = sortingOrderProperty);

            IPropertyEnumeration includedFilesProperty = new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(this.IncludedFiles)),
                Type = typeof(ArchiveFileFilter)
            };
            includedFilesProperty.Value = (ulong)ArchiveFileFilter.Everything;
            this.AddFeature(this.IncludedFilesProperty = includedFilesProperty);

            // Editable, and starts as an empty string rather than null.
            IPropertyString textFilterProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.TextFilter)),
                Editable = true,
                Value = string.Empty
            };
            this.AddFeature(this.TextFilterProperty = textFilterProperty);

            IPropertyLogical caseSensitiveProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(this.CaseSensitive)),
                Boolean = false
            };
            this.AddFeature(this.CaseSensitiveProperty = caseSensitiveProperty);

            // Both default directories are searched recursively; their paths are taken from
            // ArchiveManager once, at construction, and stay as they are unless the list is
            // edited.
            this.DirectoryList = new EntityList();
            var examplesDirectoryItem = new DirectoryItem
            {
                Path = ArchiveManager.GetExamplesPath(),
                Recursive = true
            };
            var projectsDirectoryItem = new DirectoryItem
            {
                Path = ArchiveManager.GetProjectsPath(),
                Recursive = true
            };
            this.DirectoryList.Add(examplesDirectoryItem);
            this.DirectoryList.Add(projectsDirectoryItem);
        }
    }
}
