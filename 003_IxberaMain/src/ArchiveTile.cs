/*
 * Describes one archive entry for display: author, title, description, path, formatted size,
 * flags, timestamps, version text and thumbnail, each wrapped in a property object and added as a
 * feature. All values are set once in the constructor from the caller's arguments, and the typed
 * accessors offer setters only for Loaded and Visible. The tile's interact command calls Interact,
 * which raises Interacted so a listener can respond to the chosen tile. Size and version are
 * turned into text up front, so the tile keeps no raw byte count or version object.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public sealed class ArchiveTile : Entity
    {
        /// <summary>
        /// Raised by Interact, whether reached through InteractCommand or called directly; the
        /// sender is the tile.
        /// </summary>
        public event EventHandler Interacted;

        /// <summary>
        /// Builds a new 512 by 512 value on each read; being static, it is the same for every tile.
        /// </summary>
        public static Natural2 ThumbnailSize
        {
            get
            {
                return new Natural2(512, 512);
            }
        }
        public string Author
        {
            get
            {
                return this.AuthorProperty.Value;
            }
        }
        public string Title
        {
            get
            {
                return this.TitleProperty.Value;
            }
        }
        public string Description
        {
            get
            {
                return this.DescriptionProperty.Value;
            }
        }
        public string Filepath
        {
            get
            {
                return this.FilepathProperty.Value;
            }
        }
        /// <summary>
        /// Already formatted text from BytesToString, not a byte count; ordering tiles by size
        /// would need the original number, which the tile does not keep.
        /// </summary>
        public string Size
        {
            get
            {
                return this.SizeProperty.Value;
            }
        }
        /// <summary>
        /// Starts false whatever the arguments are, and nothing in the tile itself changes it
        /// afterwards.
        /// </summary>
        public bool Loaded
        {
            get
            {
                return this.LoadedProperty.Boolean;
            }
            set
            {
                this.LoadedProperty.Boolean = value;
            }
        }
        public bool Template
        {
            get
            {
                return this.TemplateProperty.Boolean;
            }
        }
        public bool Compression
        {
            get
            {
                return this.CompressionProperty.Boolean;
            }
        }
        public bool Encryption
        {
            get
            {
                return this.EncryptionProperty.Boolean;
            }
        }
        public Timestamp Creation
        {
            get
            {
                return this.CreationProperty.Value;
            }
        }
        public Timestamp Modification
        {
            get
            {
                return this.ModificationProperty.Value;
            }
        }
        public string Version
        {
            get
            {
                return this.VersionProperty.Value;
            }
        }
        /// <summary>
        /// Uses as, so the result is null when the property holds nothing or an entity that is not
        /// an ITexture2d.
        /// </summary>
        public ITexture2d Thumbnail
        {
            get
            {
                return this.ThumbnailProperty.Value as ITexture2d;
            }
        }
        /// <summary>
        /// Starts true and has a setter, so a tile can be hidden while all its other data stays in
        /// place.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.VisibleProperty.Boolean;
            }
            set
            {
                this.VisibleProperty.Boolean = value;
            }
        }
        public IPropertyString AuthorProperty
        {
            get;
        }
        public IPropertyString TitleProperty
        {
            get;
        }
        public IPropertyString DescriptionProperty
        {
            get;
        }
        public IPropertyString FilepathProperty
        {
            get;
        }
        public IPropertyString SizeProperty
        {
            get;
        }
        public IPropertyLogical LoadedProperty
        {
            get;
        }
        public IPropertyLogical TemplateProperty
        {
            get;
        }
        public IPropertyLogical CompressionProperty
        {
            get;
        }
        public IPropertyLogical EncryptionProperty
        {
            get;
        }
        public IPropertyTimestamp CreationProperty
        {
            get;
        }
        public IPropertyTimestamp ModificationProperty
        {
            get;
        }
        public IPropertyString VersionProperty
        {
            get;
        }
        public IPropertyEntity ThumbnailProperty
        {
            get;
        }
        public ICommand InteractCommand
        {
            get;
        }
        public IPropertyLogical VisibleProperty
        {
            get;
        }

        /// <summary>
        /// Null-conditional invoke: with no subscriber the call does nothing; subscribers receive
        /// EventArgs.Empty.
        /// </summary>
        public void Interact()
        {
            this.Interacted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses decimal units (1000, not 1024) and strict greater-than tests, so exactly 1000 bytes
        /// prints as "1000 byte(s)". The "0.#" format keeps at most one decimal and drops a
        /// trailing zero: 1500 gives 1500 / 1e3 = 1.5, "1.5 kilobyte(s)"; 2,345,678 gives "2.3
        /// megabyte(s)"; 2,000,001 gives "2 megabyte(s)". Rounding can reach the next unit: 999,990
        /// bytes gives 999.99, shown as "1000 kilobyte(s)". Zero and negative values fall through
        /// to the byte case, and the decimal separator follows the current culture.
        /// </summary>
        private string BytesToString(long bytes)
        {
            if (bytes > 1e+9)
            {
                return string.Format("{0:0.#} gigabyte(s)", bytes / 1e+9);
            }
            if (bytes > 1e+6)
            {
                return string.Format("{0:0.#} megabyte(s)", bytes / 1e+6);
            }
            if (bytes > 1e+3)
            {
                return string.Format("{0:0.#} kilobyte(s)", bytes / 1e+3);
            }
            return string.Format("{0} byte(s)", bytes);
        }

        /// <summary>
        /// Every tile gets a new random id, so two tiles built from the same file are still
        /// distinct entities.
        /// </summary>
        public ArchiveTile(string author, string title, string description, string filepath, long size, bool template, bool compression, bool encryption, Timestamp creation, Timestamp modification, ProductVersion version, ITexture2d thumbnail) : base(UniqueId.CreateFromPRNG())
        {
            IPropertyString authorProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Author)),
                Value = author
            };
            this.AddFeature(this.AuthorProperty = authorProperty);

            IPropertyString titleProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Title)),
                Value = title
            };
            this.AddFeature(this.TitleProperty = titleProperty);

            IPropertyString descriptionProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Description)),
                Value = description
            };
            this.AddFeature(this.DescriptionProperty = descriptionProperty);

            IPropertyString filepathProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Filepath)),
                Value = filepath
            };
            this.AddFeature(this.FilepathProperty = filepathProperty);

            // The size is formatted once here, so the text does not follow later changes to the
            // file; the property is marked not editable.
            IPropertyString sizeProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Size)),
                Editable = false,
                Value = this.BytesToString(size)
            };
            this.AddFeature(this.SizeProperty = sizeProperty);

            IPropertyLogical loadedProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(this.Loaded)),
                Boolean = false
            };
            this.AddFeature(this.LoadedProperty = loadedProperty);

            IPropertyLogical templateProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(this.Template)),
                Boolean = template
            };
            this.AddFeature(this.TemplateProperty = templateProperty);

            IPropertyLogical compressionProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(this.Compression)),
                Boolean = compression
            };
            this.AddFeature(this.CompressionProperty = compressionProperty);

            IPropertyLogical encryptionProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(this.Encryption)),
                Boolean = encryption
            };
            this.AddFeature(this.EncryptionProperty = encryptionProperty);

            IPropertyTimestamp creationProperty = new PropertyTimestamp
            {
                Caption = Format.Caption(nameof(this.Creation)),
                Value = creation
            };
            this.AddFeature(this.CreationProperty = creationProperty);

            IPropertyTimestamp modificationProperty = new PropertyTimestamp
            {
                Caption = Format.Caption(nameof(this.Modification)),
                Value = modification
            };
            this.AddFeature(this.ModificationProperty = modificationProperty);

            // The version is kept only as its ToNumericString text and is marked not editable.
            IPropertyString versionProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Version)),
                Editable = false,
                Value = version.ToNumericString()
            };
            this.AddFeature(this.VersionProperty = versionProperty);

            IPropertyEntity thumbnailProperty = new PropertyEntity
            {
                Caption = Format.Caption(nameof(this.Thumbnail)),
                Type = typeof(ITexture2d),
                Value = thumbnail
            };
            this.AddFeature(this.ThumbnailProperty = thumbnailProperty);

            // The caption is the raw title rather than a Format.Caption of a member name, so the
            // command is labelled with the archive's own title; its action is Interact, which
            // links the command to the Interacted event.
            ICommand interactCommand = new Command
            {
                Caption = title,
                Action = this.Interact
            };
            this.AddFeature(this.InteractCommand = interactCommand);

            IPropertyLogical visibleProperty = new PropertyLogical
            {
                Caption = Format.Caption(nameof(this.Visible)),
                Boolean = true
            };
            this.AddFeature(this.VisibleProperty = visibleProperty);
        }
    }
}
