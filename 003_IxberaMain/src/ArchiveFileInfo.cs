/*
 * Holds an archive file's editable metadata as property features of an Entity: author, title,
 * description, path, format, password, creation time, compression and encryption flags, and a
 * thumbnail. The constructor fills these from an optional manifest. Each public accessor reads and
 * writes its backing property object, so those objects hold all of the state. Two commands start
 * coroutines that replace the thumbnail with an image from a file or from a screenshot, fitted to
 * a fixed size in an image-editor dialog. While the entity is between OnInitialize and OnDestroy,
 * turning encryption on asks for a password, and turning it off clears the password.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;


namespace Ixbera.Main
{
    public sealed class ArchiveFileInfo : Entity
    {
        #region Fields

        #endregion





        #region Properties

        /// <summary>
        /// Size of the blank texture the constructor creates to receive a thumbnail copied from a
        /// manifest; the import and capture editors take their target size from
        /// ArchiveTile.ThumbnailSize instead.
        /// </summary>
        public static Natural2 ThumbnailSize => new Natural2(512, 512);

        public string Author
        {
            get => AuthorProperty.Value;
            set => AuthorProperty.Value = value;
        }

        public string Title
        {
            get => TitleProperty.Value;
            set => TitleProperty.Value = value;
        }

        public string Description
        {
            get => DescriptionProperty.Value;
            set => DescriptionProperty.Value = value;
        }

        public string Filepath
        {
            get => FilepathProperty.Value;
            set => FilepathProperty.Value = value;
        }

        public string Format
        {
            get => FormatProperty.Value;
            set => FormatProperty.Value = value;
        }

        public string Password
        {
            get => PasswordProperty.Value;
            set => PasswordProperty.Value = value;
        }

        public Timestamp Creation
        {
            get => CreationProperty.Value;
            set => CreationProperty.Value = value;
        }

        public bool Compression
        {
            // Goes through the Boolean view of the logical property, while change handlers receive
            // the Logical value.
            get => CompressionProperty.Boolean;
            set => CompressionProperty.Boolean = value;
        }

        public bool Encryption
        {
            // A write that changes this value can raise EncryptionProperty.ValueChanged, which
            // starts the password prompt or clears Password.
            get => EncryptionProperty.Boolean;
            set => EncryptionProperty.Boolean = value;
        }

        public ITexture2d Thumbnail
        {
            // Returns null when the stored entity is not an ITexture2d.
            get => ThumbnailProperty.Value as ITexture2d;
            set => ThumbnailProperty.Value = value;
        }

        public IPropertyString AuthorProperty { get; }

        public IPropertyString TitleProperty { get; }

        public IPropertyString DescriptionProperty { get; }

        public IPropertyString FilepathProperty { get; }

        public IPropertyString FormatProperty { get; }

        public IPropertyPassword PasswordProperty { get; }

        public IPropertyTimestamp CreationProperty { get; }

        public IPropertyLogical CompressionProperty { get; }

        public IPropertyLogical EncryptionProperty { get; }

        public IPropertyEntity ThumbnailProperty { get; }

        public ICommand ImportImageCommand { get; }

        public ICommand CaptureImageCommand { get; }

        #endregion





        #region Methods

        public void CopyFrom(ArchiveFileInfo source)
        {
            // Hands the work to the source's CopyTo with this as the target, so both directions
            // use one list of assignments.
            if (source == null) throw new Exception("The source reference cannot be null.");
            source.CopyTo(this);
        }

        public void CopyTo(ArchiveFileInfo target)
        {
            if (target == null) throw new Exception("The target reference cannot be null.");

            // Encryption is assigned after Password, so a change on an initialized target runs
            // that target's handler: turning encryption off clears the Password just copied, and
            // turning it on opens the password prompt.
            target.Author = Author;
            target.Title = Title;
            target.Description = Description;
            target.Filepath = Filepath;
            target.Format = Format;
            target.Password = Password;
            target.Creation = Creation;
            target.Compression = Compression;
            target.Encryption = Encryption;
            target.Thumbnail = Thumbnail;
        }

        public void ImportImage()
        {
            // Returns as soon as the coroutine starts; the thumbnail changes later, and only if
            // the user completes the editor dialog.
            Coroutine.Run(ImportImageRoutine, "ImportImageRoutine");
        }

        public void CaptureImage()
        {
            Coroutine.Run(CaptureImageRoutine, "CaptureImageRoutine");
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // The encryption handler is attached only here and detached in OnDestroy, so
            // encryption changes outside that span do not touch Password.
            EncryptionProperty.ValueChanged += HandleEncryptionValueChanged;
        }

        protected override void OnDestroy()
        {
            EncryptionProperty.ValueChanged -= HandleEncryptionValueChanged;
            base.OnDestroy();
        }

        #endregion





        #region Helpers

        private IEnumerator ImportImageRoutine(ICoroutineExecution execution)
        {
            var userInterface = Application.Instance.UserInterface;
            // The file dialog opens in the user's personal folder and offers PNG, JPEG and bitmap
            // filters.
            var specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filepath = userInterface.ShowOpenFileDialog("Import Image", "PNG Images|*.png|JPEG Images|*.jpg;*.jpeg|Bitmaps|*.bmp", specialFolder);
            yield return null;

            // A null or empty path means the dialog was dismissed, and the routine ends without a
            // message.
            if (string.IsNullOrEmpty(filepath))
                yield break;

            if (!File.Exists(filepath))
            {
                var dialog = new DialogFailure("The specified file does not exist.");
                dialog.Open();
                yield break;
            }

            // The status dialog stays open across Coroutine.Wait(1000) and the read, and is closed
            // before the null check, so the failure dialog below never opens on top of it.
            var status = new DialogStatus();
            status.Message = "Reading image data...";
            status.Open();
            yield return Coroutine.Wait(1000);

            var image = TextureHelper.ReadFromFile(filepath);
            status.Close();

            if (image == null)
            {
                var failure = new DialogFailure("The specified file could not be read as an image.");
                failure.Open();
                yield break;
            }

            // The target size and aspect ratio are locked and cannot be unlocked, so the output
            // always has the thumbnail size. The source resolution is free, and its aspect ratio
            // starts locked but the user can unlock it to crop or stretch.
            var editor = new ImageEditor(image)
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

            var dialog2 = new DialogImageImportEditor(editor);
            // Suspends the routine until the editor dialog finishes.
            yield return dialog2.Begin(null);

            if (dialog2.Cancelled)
                yield break;

            // Only a completed dialog replaces the thumbnail; cancelling keeps the previous one.
            Thumbnail = editor.TargetImage;
        }

        private IEnumerator CaptureImageRoutine(ICoroutineExecution execution)
        {
            var userInterface = Application.Instance.UserInterface;
            // Renders the primary view and passes the result straight to the editor, with no file
            // or read step.
            var texture = userInterface.PrimaryView.RenderScreenshot();
            yield return null;

            // Uses the same editor settings as the import, so a screenshot of any size ends at the
            // same locked target size.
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
            yield return dialog.Begin(null);

            if (dialog.Cancelled)
                yield break;

            Thumbnail = editor.TargetImage;
        }

        private IEnumerator SetPasswordRoutine(ICoroutineExecution execution)
        {
            // Opened by the encryption handler when encryption turns on; it cannot be triggered
            // directly.
            var dialog = new DialogPassword("Encryption Password", "In order for this project to be encrypted, you need to enter a password. Please note that the password will be required to decrypt the project file when being opened later.");
            yield return dialog.Begin(null);

            // An empty entry undoes the request: setting Encryption to false raises the handler
            // again with false, which sets Password to null, so a flag without a password is never
            // left set.
            if (string.IsNullOrEmpty(dialog.Password))
            {
                Encryption = false;
                yield break;
            }

            Password = dialog.Password;
        }

        private void HandleEncryptionValueChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // True starts the prompt and leaves the old password in place until a new one is
            // entered; any other value clears the password at once.
            if (e.CurrentValue == Logical.True)
            {
                Coroutine.Run(SetPasswordRoutine, "SetPasswordRoutine");
                return;
            }

            Password = null;
        }

        #endregion





        #region Constructors

        /// <summary>
        /// The manifest is typed as object and is used only when it implements IArchiveManifest.
        /// Otherwise the defaults stay: "Unknown Author", "Untitled archive", "No description
        /// available.", an empty format, Creation set to Timestamp.Now, both flags false and no
        /// thumbnail value.
        /// </summary>
        public ArchiveFileInfo(object manifest = null, string filepath = null, string password = null) : base(UniqueId.CreateFromPRNG())
        {
            // Sets the entity's Name to empty, so the Title property carries the display name.
            Name = String.Empty;

            var authorProperty = new PropertyString() { Caption = "Author".Caption() };
            authorProperty.Value = "Unknown Author";

            // A manifest value replaces the default even when it is null or empty.
            if (manifest is IArchiveManifest manifestData)
            {
                authorProperty.Value = manifestData.Author;
            }

            AuthorProperty = authorProperty;
            AddFeature(AuthorProperty);

            var titleProperty = new PropertyString() { Caption = "Title".Caption() };
            titleProperty.Value = "Untitled archive";

            if (manifest is IArchiveManifest manifestData2)
            {
                titleProperty.Value = manifestData2.Title;
            }

            TitleProperty = titleProperty;
            AddFeature(TitleProperty);

            var descriptionProperty = new PropertyString() { Caption = "Description".Caption() };
            descriptionProperty.Value = "No description available.";
            descriptionProperty.Multiline = true;

            if (manifest is IArchiveManifest manifestData3)
                descriptionProperty.Value = manifestData3.Description;

            DescriptionProperty = descriptionProperty;
            AddFeature(DescriptionProperty);

            var filepathProperty = new PropertyString() { Caption = "Filepath".Caption() };
            // Filepath and Format are read-only in the editor and are set only by code, from the
            // constructor arguments or the manifest.
            filepathProperty.Editable = false;
            filepathProperty.Value = string.Empty;
            FilepathProperty = filepathProperty;
            AddFeature(FilepathProperty);

            var formatProperty = new PropertyString() { Caption = "Format".Caption() };
            formatProperty.Editable = false;
            formatProperty.Value = string.Empty;

            if (manifest is IArchiveManifest manifestData4)
                formatProperty.Value = manifestData4.Format;

            FormatProperty = formatProperty;
            AddFeature(FormatProperty);

            var passwordProperty = new PropertyPassword() { Caption = "Password".Caption() };
            passwordProperty.Value = string.Empty;
            PasswordProperty = passwordProperty;
            AddFeature(PasswordProperty);

            var creationProperty = new PropertyTimestamp() { Caption = "Creation".Caption() };
            creationProperty.Value = Timestamp.Now;

            if (manifest is IArchiveManifest manifestData5)
                creationProperty.Value = manifestData5.Creation;

            CreationProperty = creationProperty;
            AddFeature(CreationProperty);

            var compressionProperty = new PropertyLogical() { Caption = "Compression".Caption(), Boolean = false };
            CompressionProperty = compressionProperty;
            AddFeature(CompressionProperty);

            var encryptionProperty = new PropertyLogical() { Caption = "Encryption".Caption(), Boolean = false };
            EncryptionProperty = encryptionProperty;
            AddFeature(EncryptionProperty);

            // Type limits the entity this property accepts to ITexture2d, which matches the cast
            // in the Thumbnail getter.
            var thumbnailProperty = new PropertyEntity() { Caption = "Thumbnail".Caption(), Type = typeof(ITexture2d) };

            if (manifest is IArchiveManifest manifestData6)
            {
                // A manifest thumbnail is copied into a new texture of ThumbnailSize cleared to
                // transparent, so this entity does not hold the manifest's texture object.
                if (manifestData6.Thumbnail == null)
                    thumbnailProperty.Value = null;
                else
                {
                    var thumbnail = TextureHelper.CreateTexture(ThumbnailSize, Color.Clear);
                    thumbnail.CopyFrom(manifestData6.Thumbnail);

                    thumbnailProperty.Value = thumbnail;
                }
            }

            ThumbnailProperty = thumbnailProperty;
            AddFeature(ThumbnailProperty);

            var importImageCommand = new Command() { Caption = "ImportImage".Caption(), Glyph = GlyphType.EditorImport, Action = ImportImage };
            ImportImageCommand = importImageCommand;
            AddFeature(ImportImageCommand);

            var captureImageCommand = new Command() { Caption = "CaptureImage".Caption(), Glyph = GlyphType.ViewScreenshot, Action = CaptureImage };
            CaptureImageCommand = captureImageCommand;
            AddFeature(CaptureImageCommand);

            // Format is set again here through the public setter. Compression and Encryption are
            // applied last, after every property exists. Because the handler is attached only in
            // OnInitialize, this assignment to Encryption does not prompt for a password if
            // initialization comes later.
            if (manifest is IArchiveManifest manifestData7)
            {
                Format = manifestData7.Format;
                Compression = manifestData7.Compression;
                Encryption = manifestData7.Encryption;
            }

            // Both arguments are assigned without a check, so a call that leaves them out writes
            // null over the empty-string defaults set above.
            Filepath = filepath;
            Password = password;
        }

        #endregion
    }
}
