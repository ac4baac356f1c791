namespace Ixbera.Main.Design.Extension
{
    using System;
    using System.Collections;
    using System.IO;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Text;
    using Ixbera.Main.Binding;
    using Ixbera.Main.Data;
    using Integer = System.Int32;
    using Text = System.String;

    /// <summary>
    /// Represents a base data structure for all user-defined asset entities.
    /// </summary>
    public abstract class ItemBase : Entity
    {
        #region ENTITY PROPERTIES

        /// <summary>
        /// Gets a description of this component.
        /// </summary>
        public Text Description
        {
            get => DescriptionProperty.Value;
            set => DescriptionProperty.Value = value;
        }

        /// <summary>
        /// Gets a preview image of the component.
        /// </summary>
        public ITexture2d Thumbnail
        {
            get => ThumbnailProperty.Value as ITexture2d;
            set => ThumbnailProperty.Value = value;
        }

        /// <summary>
        /// Provides access to the property representing <see cref="Description"/>.
        /// </summary>
        public IPropertyString DescriptionProperty { get; }

        /// <summary>
        /// Provides access to the property representing <see cref="Thumbnail"/>.
        /// </summary>
        public IPropertyEntity ThumbnailProperty { get; }

        /// <summary>
        /// Provides UI visualization of the <see cref="Thumbnail"/>.
        /// </summary>
        public PropertyTexture ThumbnailViewbox { get; }

        #endregion

        #region INTERACTION

        /// <summary>
        /// Imports a new <see cref="Thumbnail"/>.
        /// </summary>
        public ICommand ImportImageCommand { get; }

        /// <summary>
        /// Imports a new <see cref="Thumbnail"/>.
        /// </summary>
        public void ImportThumbnail()
        {
            Coroutine.Run(ImportThumbnailRoutine, nameof(ImportThumbnailRoutine));
        }

        /// <summary>
        /// Captures a new <see cref="Thumbnail"/> from the main window.
        /// </summary>
        public ICommand CaptureImageCommand { get; }

        /// <summary>
        /// Captures a new <see cref="Thumbnail"/> from the main window.
        /// </summary>
        public void CaptureThumbnail()
        {
            Coroutine.Run(CaptureThumbnailRoutine, nameof(CaptureThumbnailRoutine));
        }

        #endregion

        #region COPY/CLONE

        /// <summary>
        /// Copies the entity properties from the given <paramref name="source"/> entity.
        /// </summary>
        /// <exception cref="Exception" />
        public void CopyFrom(ItemBase source)
        {
            if (source == null)
                throw new Exception("The source reference cannot be null.");

            // Copying is delegated to CopyTo, so both directions share one rule about which
            // properties are copied.
            source.CopyTo(this);
        }

        /// <summary>
        /// Copies the entity properties to the given <paramref name="target"/> entity.
        /// </summary>
        /// <exception cref="Exception" />
        public void CopyTo(ItemBase target)
        {
            if (target == null)
                throw new Exception("The target reference cannot be null.");

            target.Description = Description;
            // The thumbnail reference is assigned as-is rather than duplicated, so both items end
            // up pointing at the same texture entity.
            target.Thumbnail = Thumbnail;
        }

        #endregion

        #region ENTITY MANAGEMENT

        /// <summary>
        /// Performs logic to initialize the current instance.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // The viewbox is synced once here, because a deserialized thumbnail does not raise the
            // change handler until events are subscribed.
            ThumbnailViewbox.Value = Thumbnail;
            SubscribeEvents();
        }
        /// <summary>
        /// Performs logic to destroy the current instance.
        /// </summary>
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            // The viewbox reference is released after the handler is detached, so a late change
            // cannot set it again.
            ThumbnailViewbox.Value = null;
            base.OnDestroy();
        }

        // Events are subscribed only after the entity completes deserialiation and initialization.
        private void SubscribeEvents()
        {
            ThumbnailProperty.ValueChanged += HandleThumbnailChanged;
        }
        // Events are unsubscribed before the entity starts destruction.
        private void UnsubscribeEvents()
        {
            ThumbnailProperty.ValueChanged -= HandleThumbnailChanged;
        }

        #endregion

        // Displays a dialog for selecting the file to import and reading the image data into memory.
        private IEnumerator ImportThumbnailRoutine(ICoroutineExecution execution)
        {
            var app = Application.Instance;
            var ui = app.UserInterface;

            var initialPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filepath = ui.ShowOpenFileDialog("Import Image", "PNG Images|*.png|JPEG Images|*.jpg;*.jpeg|Bitmaps|*.bmp", initialPath);
            // Yielding once after the dialog returns lets the UI process the closed dialog before
            // file checks and reading start.
            yield return null;

            // A null or empty path means the user cancelled the file dialog, and the routine ends
            // without changing the thumbnail.
            if (String.IsNullOrEmpty(filepath))
            {
                yield break;
            }
            if (!File.Exists(filepath))
            {
                var failure = new DialogFailure("The specified file does not exist.");
                failure.Open();
                yield break;
            }

            var status = new DialogStatus();
            status.Message = "Reading image data...";
            status.Open();
            // This waits 1000 ms so the status dialog gets a chance to appear before the blocking
            // file read starts.
            yield return Coroutine.Wait(1000ul);
            var sourceImage = TextureHelper.ReadFromFile(filepath);
            status.Close();

            if (sourceImage == null)
            {
                var failure = new DialogFailure("The specified file could not be read as an image.");
                failure.Open();
                yield break;
            }

            // The target size is fixed to the tile thumbnail size and cannot be unlocked. The user
            // can rescale the source, but only the target image is stored.
            var editor = new ImageEditor(sourceImage)
            {
                TargetWidth = ArchiveTile.ThumbnailSize.X,
                TargetHeight = ArchiveTile.ThumbnailSize.Y,
                TargetResolutionLocked = true,
                TargetResolutionUnlockable = false,
                TargetAspectRatioLocked = true,
                TargetAspectRatioUnlockable = false,
                SourceResolutionLocked = false,
                SourceResolutionUnlockable = true,
                SourceAspectRatioLocked = true,
                SourceAspectRatioUnlockable = true
            };
            var dialog = new DialogImageImportEditor(editor);
            yield return dialog.Begin();
            // On cancel the existing thumbnail is left unchanged.
            if (dialog.Cancelled)
            {
                yield break;
            }
            // Setting Thumbnail raises the property change, which updates the viewbox once events
            // are subscribed.
            Thumbnail = editor.TargetImage;
        }

        // Captures a new screenshot from the current main view.
        private IEnumerator CaptureThumbnailRoutine(ICoroutineExecution execution)
        {
            var app = Application.Instance;
            var ui = app.UserInterface;

            // The screenshot is taken before the first yield, so it shows the view as it is when
            // the command runs.
            var texture = ui.PrimaryView.RenderScreenshot();
            yield return null;

            // The editor settings match those in ImportThumbnailRoutine, so imported and captured
            // thumbnails end up the same size.
            var editor = new ImageEditor(texture)
            {
                TargetWidth = ArchiveTile.ThumbnailSize.X,
                TargetHeight = ArchiveTile.ThumbnailSize.Y,
                TargetResolutionLocked = true,
                TargetResolutionUnlockable = false,
                TargetAspectRatioLocked = true,
                TargetAspectRatioUnlockable = false,
                SourceResolutionLocked = false,
                SourceResolutionUnlockable = true,
                SourceAspectRatioLocked = true,
                SourceAspectRatioUnlockable = true
            };
            var dialog = new DialogImageImportEditor(editor);
            yield return dialog.Begin();
            if (dialog.Cancelled)
            {
                yield break;
            }
            Thumbnail = editor.TargetImage;
        }

        #region EVENT HANDLING

        private void HandleThumbnailChanged(Object sender, ValueChangedArgs<IEntity> e)
        {
            ThumbnailViewbox.Value = Thumbnail;
        }

        #endregion

        #region SERIALIZATION

        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is ItemBase item)
            {
                // Only the description and thumbnail are read. The viewbox is derived from the
                // thumbnail and is never persisted.
                context.Deserialize(item.DescriptionProperty);
                context.Deserialize(item.ThumbnailProperty);
            }
        }

        [EntitySerialization]
        public static new void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is ItemBase item)
            {
                context.Serialize(item.DescriptionProperty);
                context.Serialize(item.ThumbnailProperty);
            }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="ItemBase"/> class.
        /// </summary>
        protected ItemBase(UniqueId id) : base(id)
        {
            // Initialize the description property.
            var descriptionProperty = new PropertyString() { Caption = "Description".Caption() };
            descriptionProperty.Value = "No description available.";
            descriptionProperty.Multiline = true;
            DescriptionProperty = descriptionProperty;
            AddFeature(DescriptionProperty);

            // Initialize the thumbnail property.
            var thumbnailProperty = new PropertyEntity() { Caption = "Thumbnail".Caption(), Type = typeof(ITexture2d), Visible = false };
            ThumbnailProperty = thumbnailProperty;
            AddFeature(ThumbnailProperty);

            // Initialize the thumbnail viewbox.
            var thumbnailViewbox = new PropertyTexture() { Caption = "Thumbnail".Caption() };
            ThumbnailViewbox = thumbnailViewbox;
            AddFeature(ThumbnailViewbox);

            // Initialize the set-thumbnail command.
            var setThumbnailCommand = new Command()
            {
                Caption = "ImportThumbnail".Caption(),
                Glyph = GlyphType.EditorImport,
                Action = ImportThumbnail
            };
            ImportImageCommand = setThumbnailCommand;
            AddFeature(ImportImageCommand);

            // Initialize the capture-thumbnail command.
            var captureThumbnailCommand = new Command()
            {
                Caption = "CaptureThumbnail".Caption(),
                Glyph = GlyphType.ViewScreenshot,
                Action = CaptureThumbnail
            };
            CaptureImageCommand = captureThumbnailCommand;
            AddFeature(CaptureImageCommand);
        }
    }
}
