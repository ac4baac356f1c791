/*
 * Wraps an image editor in a dialog with Ok and Cancel commands and records in Cancelled how it
 * was left. Cancel marks the dialog cancelled and closes at once. Ok starts a coroutine that first
 * waits for the editor to capture its image, and only then clears Cancelled and closes.
 */
using System.Collections;



using Ixbera.Base;

using Ixbera.Base.Async;

using Ixbera.Base.Binding;

using Ixbera.Base.Text;



namespace Ixbera.Main.Binding

{

    public sealed class DialogImageImportEditor : Dialog

    {
        public ImageEditor Editor
        {
            get;
        }



        public bool Cancelled

        {

            get;

            private set;

        }



        public ICommand OkCommand

        {

            get;

        }



        public ICommand CancelCommand

        {

            get;

        }



        private void Ok()

        {

            Coroutine.Run(OkRoutine, nameof(OkRoutine));

        }



        private void Cancel()

        {

            Cancelled = true;

            Close();

        }



        /// <summary>
        /// Yielding the nested coroutine holds back the close until CaptureImage finishes, so the
        /// dialog does not close before the image is captured.
        /// </summary>
        private IEnumerator OkRoutine(ICoroutineExecution execution)

        {

            yield return Coroutine.Run(Editor.CaptureImage, nameof(Editor.CaptureImage));



            Cancelled = false;

            Close();

        }



        public DialogImageImportEditor(ImageEditor editor) : base(null)
        {
            Editor = editor;

            Name = Format.Caption(nameof(ImageEditor));



            OkCommand = AddFeature(new Command

            {

                Caption = "Ok",

                Glyph = GlyphType.DialogAccept,

                Action = Ok,

            });



            CancelCommand = AddFeature(new Command

            {

                Caption = "Cancel",

                Glyph = GlyphType.DialogReject,

                Action = Cancel,

            });

        }

    }

}
