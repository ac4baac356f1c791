/*
 * Holds a project's descriptive metadata, storage flags and thumbnail as bindable properties. Each
 * is reachable through a plain getter and setter pair that reads and writes the binding property.
 * The constructor fills in defaults. One of the two Initialize overloads then either keeps those
 * defaults or copies values from an archive manifest, and only afterwards attaches the encryption
 * handler. From then on, switching Encryption on starts a coroutine that asks for a password, and
 * switching it off clears the password. The thumbnail comes from the manifest, from an automatic
 * render of the primary view while AutoCapture is on, or from an image the user imports or
 * captures through an editor dialog.
 */
using System;
using System.Collections;
using System.Drawing;
using Ixbera.Main.Binding;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Color = Ixbera.Base.Color;

namespace Ixbera.Main
{
    public sealed class ProjectInfo : PresentableEntity
    {
        #region Static

        /// <summary>
        /// Creates a new 512 by 512 value on each read. It sizes the blank textures made for a
        /// manifest thumbnail copy and for an automatic capture.
        /// </summary>
        public static Natural2 ThumbnailSize => new Natural2(512, 512);

        #endregion

        #region Helpers

        /// <summary>
        /// Each plain property below reads and writes through its binding property, so values set
        /// in code and edits made through the bound properties land in the same place.
        /// </summary>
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

        public string Password
        {
            get => PasswordProperty.Value;
            set => PasswordProperty.Value = value;
        }

        public Base.Timestamp Creation
        {
            get => CreationProperty.Value;
            set => CreationProperty.Value = value;
        }

        /// <summary>
        /// Compression, Encryption and AutoCapture go through the Boolean view of a logical
        /// property, while the change event on EncryptionProperty reports a Base.Logical value.
        /// </summary>
        public bool Compression
        {
            get => CompressionProperty.Boolean;
            set => CompressionProperty.Boolean = value;
        }

        public bool Encryption
        {
            get => EncryptionProperty.Boolean;
            set => EncryptionProperty.Boolean = value;
        }

        public bool AutoCapture
        {
            get => AutoCaptureProperty.Boolean;
            set => AutoCaptureProperty.Boolean = value;
        }

        /// <summary>
        /// Reads with as, so a stored value that is not an ITexture2d comes back as null rather
        /// than throwing.
        /// </summary>
        public ITexture2d Thumbnail
        {
            get => ThumbnailProperty.Value as ITexture2d;
            set => ThumbnailProperty.Value = value;
        }

        #endregion

        #region Binding

        public IPropertyString AuthorProperty { get; }

        public IPropertyString TitleProperty { get; }

        public IPropertyString DescriptionProperty { get; }

        public IPropertyString FilepathProperty { get; }

        public IPropertyPassword PasswordProperty { get; }

        public IPropertyTimestamp CreationProperty { get; }

        public IPropertyLogical CompressionProperty { get; }

        public IPropertyLogical EncryptionProperty { get; }

        public IPropertyLogical AutoCaptureProperty { get; }

        public IPropertyEntity ThumbnailProperty { get; }

        public ICommand ImportImageCommand { get; }

        public ICommand CaptureImageCommand { get; }

        #endregion

        #region Actions

        /// <summary>
        /// Attaches the encryption handler with the constructor defaults still in place. From here
        /// on, switching Encryption on prompts for a password.
        /// </summary>
        public void Initialize()
        {
            // This is used when creating a new project from scratch.

            EncryptionProperty.ValueChanged += HandleEncryptionValueChanged;
        }

        /// <summary>
        /// The handler is attached only after every field is set. As a result, loading a manifest
        /// with Encryption on does not open the password dialog, and loading one with it off does
        /// not clear the password just passed in.
        /// </summary>
        public void Initialize(IArchiveManifest manifest, string filepath, string password, bool template)
        {
            // This is used when initalizing from existing metadata.

            Author = manifest.Author;
            Title = manifest.Title;
            Description = manifest.Description;
            Creation = manifest.Creation;

            ITexture2d texture = null;
            // A manifest thumbnail is copied into a fresh 512 by 512 texture. Without one,
            // Thumbnail becomes null and AutoCapture turns on, so UpdateThumbnail will render a
            // thumbnail later.
            if (manifest.Thumbnail != null)
            {
                texture = TextureHelper.CreateTexture(ThumbnailSize, Color.Clear);
                texture.CopyFrom(manifest.Thumbnail);
            }

            Thumbnail = texture;
            AutoCapture = texture == null;

            // A template keeps its text, creation time and thumbnail but drops path, password and
            // both storage flags. The new project therefore starts with no file path and with
            // encryption off. These assignments run before the handler is attached, so they raise
            // no password prompt.
            if (template)
            {
                Filepath = null;
                Password = null;
                Compression = false;  // Don't take over compression setting from the template.
                Encryption = false;  // Don't take over encryption setting from the template.
            }
            else
            {
                Filepath = filepath;
                Password = password;
                Compression = manifest.Compression;
                Encryption = manifest.Encryption;
            }

            EncryptionProperty.ValueChanged += HandleEncryptionValueChanged;
        }

        /// <summary>
        /// Does nothing once an imported or captured image has set AutoCapture to false. Otherwise
        /// it replaces Thumbnail with a fresh frame rendered from the primary view into a 512 by
        /// 512 texture.
        /// </summary>
        public void UpdateThumbnail()
        {
            if (AutoCapture)
            {
                ITexture2d texture = TextureHelper.CreateTexture(ThumbnailSize, Color.Clear);
                Application.Instance.UserInterface.PrimaryView.RenderFrame(texture);
                Thumbnail = texture;
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Starts the routine and returns at once. The thumbnail changes later, and only if the
        /// user completes the editor dialog.
        /// </summary>
        public void ImportImage()
        {
            Coroutine.Run(ImportImageRoutine, nameof(ImportImageRoutine));
        }

        public void CaptureImage()
        {
            Coroutine.Run(CaptureImageRoutine, nameof(CaptureImageRoutine));
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Runs the import step by step: file dialog, existence check, read under a status dialog,
        /// then the editor. Each cancel or failure ends the routine with Thumbnail and AutoCapture
        /// unchanged.
        /// </summary>
        private IEnumerator ImportImageRoutine(ICoroutineExecution execution)
        {
            var userInterface = Application.Instance.UserInterface;

            string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string filepath = userInterface.ShowOpenFileDialog(
                "Import Image",
                "PNG Images|*.png|JPEG Images|*.jpg;*.jpeg|Bitmaps|*.bmp",
                initialDirectory);

            // Yields once after the dialog returns, before acting on its result.
            yield return null;

            // Skip if the user cancelled the dialog.
            if (string.IsNullOrEmpty(filepath))
            {
                yield break;
            }

            // Stop if the file does not exist.
            if (!System.IO.File.Exists(filepath))
            {
                var dialogFailure = new DialogFailure("The specified file does not exist.");
                dialogFailure.Open();
                yield break;
            }

            // Create a status dialog while loading the image.
            var status = new DialogStatus();
            status.Message = "Reading image data...";
            status.Open();

            // Pauses with the status dialog shown before the read starts. The dialog is then
            // closed whether the read returns an image or null.
            yield return Coroutine.Wait(1000);

            // Load the source image.
            ITexture2d sourceImage = TextureHelper.ReadFromFile(filepath);

            // Close the status dialog.
            status.Close();

            // Stop if the file could not be read as an image.
            if (sourceImage == null)
            {
                var readFailure = new DialogFailure("The specified file could not be read as an image.");
                readFailure.Open();
                yield break;
            }

            // Create and open an image editor.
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

            // The editor configured above fixes the output to ArchiveTile.ThumbnailSize, with the
            // target size and aspect ratio locked and not unlockable. The source crop may be
            // resized, and its aspect lock can be released.
            DialogImageImportEditor dialog = new DialogImageImportEditor(editor);
            yield return dialog.Begin();

            // Stop if the user cancelled the import.
            if (dialog.Cancelled)
            {
                yield break;
            }

            // Update the thumbnail.
            Thumbnail = editor.TargetImage;
            // Turning AutoCapture off keeps UpdateThumbnail from overwriting the chosen image.
            AutoCapture = false;
        }

        /// <summary>
        /// Follows the same editor flow as the import, but the source is a screenshot of the
        /// primary view taken before the first yield, so no file dialog or read checks are
        /// involved.
        /// </summary>
        private IEnumerator CaptureImageRoutine(ICoroutineExecution execution)
        {
            var userInterface = Application.Instance.UserInterface;

            // Prepare the target image.
            ITexture2d texture = userInterface.PrimaryView.RenderScreenshot();

            yield return null;

            // Create and open an image editor.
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

            // Stop if the user cancelled the import.
            if (dialog.Cancelled)
            {
                yield break;
            }

            // Update the thumbnail.
            Thumbnail = editor.TargetImage;
            AutoCapture = false;
        }

        /// <summary>
        /// Runs when Encryption is switched on. An empty or null password sets Encryption back to
        /// false, which re-enters the handler with a value other than True and sets Password to
        /// null. Otherwise the entered password is stored.
        /// </summary>
        private IEnumerator SetPasswordRoutine(ICoroutineExecution execution)
        {
            var dialog = new DialogPassword("Encryption Password", "In order for this project to be encrypted, you need to enter a password. Please note that the password will be required to decrypt the project file when being opened later.");
            yield return dialog.Begin();

            if (string.IsNullOrEmpty(dialog.Password))
            {
                Encryption = false;
            }
            else
            {
                Password = dialog.Password;
            }
        }

        #endregion

        #region Event handler

        /// <summary>
        /// Any value other than Logical.True clears Password, so switching encryption off drops the
        /// stored password.
        /// </summary>
        private void HandleEncryptionValueChanged(object sender, ValueChangedArgs<Base.Logical> e)
        {
            if (e.CurrentValue == Base.Logical.True)
            {
                Coroutine.Run(SetPasswordRoutine, nameof(SetPasswordRoutine));
            }
            else
            {
                Password = null;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Starts every field at a default and takes a fresh id from UniqueId.CreateFromPRNG. The
        /// encryption handler is not attached here, so one of the Initialize overloads must run
        /// before switching Encryption on prompts for a password.
        /// </summary>
        public ProjectInfo() : base(Base.UniqueId.CreateFromPRNG())
        {
            // Create binding properties.
            var authorProperty = new PropertyString()
            {
                Caption = Format.Caption("Author"),
                Value = "Unknown Author"
            };

            IPropertyString propertyString = authorProperty;
            AuthorProperty = authorProperty;
            AddFeature(propertyString);

            var titleProperty = new PropertyString()
            {
                Caption = Format.Caption("Title"),
                Value = "Nameless Project"
            };

            propertyString = titleProperty;
            TitleProperty = titleProperty;
            AddFeature(propertyString);

            var descriptionProperty = new PropertyString()
            {
                Caption = Format.Caption("Description"),
                Value = "Please describe the subject of the project...",
                Multiline = true
            };

            propertyString = descriptionProperty;
            DescriptionProperty = descriptionProperty;
            AddFeature(propertyString);

            // Filepath is shown but marked not editable; it is set in code, as Initialize does.
            var filepathProperty = new PropertyString()
            {
                Caption = Format.Caption("Filepath"),
                Value = string.Empty,
                Editable = false
            };

            propertyString = filepathProperty;
            FilepathProperty = filepathProperty;
            AddFeature(propertyString);

            var passwordProperty = new PropertyPassword()
            {
                Caption = Format.Caption("Password"),
                Value = string.Empty
            };

            IPropertyPassword propPassword = passwordProperty;
            PasswordProperty = passwordProperty;
            AddFeature(propPassword);

            // Creation defaults to the time of construction; Initialize with a manifest replaces
            // it with the stored value.
            var creationProperty = new PropertyTimestamp()
            {
                Caption = Format.Caption("Creation"),
                Value = Base.Timestamp.Now
            };

            IPropertyTimestamp propertyTimestamp = creationProperty;
            CreationProperty = creationProperty;
            AddFeature(propertyTimestamp);

            var compressionProperty = new PropertyLogical()
            {
                Caption = Format.Caption("Compression"),
                Boolean = false
            };

            IPropertyLogical propertyLogical = compressionProperty;
            CompressionProperty = compressionProperty;
            AddFeature(propertyLogical);

            var encryptionProperty = new PropertyLogical()
            {
                Caption = Format.Caption("Encryption"),
                Boolean = false
            };

            propertyLogical = encryptionProperty;
            EncryptionProperty = encryptionProperty;
            AddFeature(propertyLogical);

            // AutoCapture starts on, so UpdateThumbnail renders the thumbnail until the user
            // imports or captures one.
            var autoCaptureProperty = new PropertyLogical()
            {
                Caption = Format.Caption("AutoCapture"),
                Boolean = true
            };

            propertyLogical = autoCaptureProperty;
            AutoCaptureProperty = autoCaptureProperty;
            AddFeature(propertyLogical);

            // The thumbnail property is given a Type but no Value here, so Thumbnail holds nothing
            // until a texture is assigned.
            var thumbnailProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Thumbnail"),
                Type = typeof(ITexture2d)
            };

            IPropertyEntity propertyEntity = thumbnailProperty;
            ThumbnailProperty = thumbnailProperty;
            AddFeature(propertyEntity);

            // Create binding commands.
            var importImageCommand = new Command()
            {
                Caption = Format.Caption("ImportImage"),
                Glyph = GlyphType.EditorImport,
                Action = ImportImage
            };

            // Both commands start coroutines, so executing one returns before the user has picked
            // an image.
            ICommand command = importImageCommand;
            ImportImageCommand = importImageCommand;
            AddFeature(command);

            var captureImageCommand = new Command()
            {
                Caption = Format.Caption("CaptureImage"),
                Glyph = GlyphType.ViewScreenshot,
                Action = CaptureImage
            };

            command = captureImageCommand;
            CaptureImageCommand = captureImageCommand;
            AddFeature(command);
        }

        #endregion
    }
}
