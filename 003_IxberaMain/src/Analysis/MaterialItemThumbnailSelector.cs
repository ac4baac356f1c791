/*
 * Offers a choice between the default thumbnail material and a new thumbnail imported from a PNG
 * or JPEG file, and reports the outcome through the coroutine execution's Result. On import, the
 * routine checks the chosen path and reads the image while a status dialog is shown. It then has
 * the user fit the image in an editor whose output is fixed at 320 by 320. Entities exposes
 * whatever the routine last stored in Selection.
 */
using System;
using System.IO;
using System.Collections;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Selector for material item thumbnails.
    /// </summary>
    public class MaterialItemThumbnailSelector : EntitySelector
    {
        public override System.Collections.Generic.IEnumerable<Ixbera.Base.Binding.IEntity> Entities
        {
            // Always a one-element array holding the current Selection, which is null before the
            // routine runs or after a cancelled edit.
            get { return new Ixbera.Main.Data.ITexture2d[] { this.Selection }; }
        }

        private Ixbera.Main.Data.ITexture2d Selection { get; set; }

        public override System.Collections.IEnumerator SelectionRoutine(Ixbera.Base.Async.ICoroutineExecution execution)
        {
            Application app = Application.Instance;
            Project data = app.ProjectManager.CurrentData;

            DialogQuestion question = new DialogQuestion("Do you want to import a new thumbnail?", QuestionPhrasingType.YesNo);
            yield return question.Begin(null);

            // Anything other than an explicit yes falls back to the default thumbnail material and
            // still counts as success.
            if (question.Choice != true)
            {
                this.Selection = app.DefaultMaterials.ThumbnailMaterial;
                execution.Result = TaskResult.Success;
                yield break;
            }

            // The file dialog starts in the user's personal documents folder.
            string currentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string filepath = Application.Instance.UserInterface.ShowOpenFileDialog("Import Thumbnail", "PNG File|*.png;*.PNG|JPEG File|*.jpeg;*.JPEG;*.jpg;*.JPG", currentDirectory);

            // A null or empty path ends the routine as a failure, after an error dialog, and
            // leaves Selection unchanged.
            if (String.IsNullOrEmpty(filepath))
            {
                DialogFailure failure = new DialogFailure("A valid filepath must be specified.");
                yield return failure.Begin(null);
                execution.Result = TaskResult.Failure;
                yield break;
            }
            else if(!File.Exists(filepath))
            {
                DialogFailure failure = new DialogFailure("The specified file does not exist.");
                yield return failure.Begin(null);
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // The routine opens the status dialog and yields before reading, because the read on
            // the next line runs in a single step without yielding.
            DialogStatus status = new DialogStatus();
            status.Message = "Reading image data...";
            status.Open();
            yield return Coroutine.Wait(500);

            ITexture2d sourceTexture = (Ixbera.Main.Data.TextureHelper.ReadFromFile(filepath));

            // The status dialog is closed before the null check, so it also closes when the file
            // could not be decoded.
            status.Close();

            if (sourceTexture == null)
            {
                DialogFailure failure = new DialogFailure("The specified file could not be read as an image.");
                yield return failure.Begin(null);
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // The target is fixed at 320x320 and the user can unlock neither its resolution nor
            // its aspect ratio. The source's resolution starts free, and its aspect ratio starts
            // locked but can be unlocked, so the user scales and crops the source into that fixed
            // frame.
            ImageEditor editor = new ImageEditor(sourceTexture);
            editor.TargetWidth = 320;
            editor.TargetHeight = 320;
            editor.TargetResolutionLocked = true;
            editor.TargetResolutionUnlockable = false;
            editor.TargetAspectRatioLocked = true;
            editor.TargetAspectRatioUnlockable = false;
            editor.SourceResolutionLocked = false;
            editor.SourceResolutionUnlockable = true;
            editor.SourceAspectRatioLocked = true;
            editor.SourceAspectRatioUnlockable = true;

            DialogImageImportEditor dialog = new DialogImageImportEditor(editor);
            yield return dialog.Begin(null);

            // A cancelled editor clears Selection, unlike the earlier failures, so Entities then
            // holds a single null.
            if (dialog.Cancelled == true)
            {
                this.Selection = null;
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // The result is the editor's target image, not the texture read from disk.
            this.Selection = editor.TargetImage;
            execution.Result = TaskResult.Success;
            yield break;
        }
    }
}
