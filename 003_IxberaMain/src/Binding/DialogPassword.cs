/*
 * Asks for a password under a title and a message, with Ok on the left and Cancel on the right. Ok
 * refuses a null or empty entry by opening a failure dialog and leaving this one open, so it
 * closes only with a non-empty password. Cancel clears the password to null and closes. A caller
 * reading Password afterwards therefore gets null after a cancel and a non-empty value after Ok.
 */
using Ixbera.Base;

using Ixbera.Base.Binding;

using Ixbera.Base.Async;

using Ixbera.Base.Text;



namespace Ixbera.Main.Binding

{

    public class DialogPassword : DialogGeneric

    {

        public string Message

        {

            get => MessageProperty.Value;

            set => MessageProperty.Value = value;

        }



        public string Password

        {

            get => PasswordProperty.Value;

            set => PasswordProperty.Value = value;

        }



        public PropertyStaticText MessageProperty

        {

            get;

        }



        public PropertyPassword PasswordProperty

        {

            get;

        }



        private void Cancel()

        {

            Password = null;

            Close();

        }



        private void Ok()

        {

            // IsNullOrEmpty does not reject whitespace, so a password of a single space passes
            // this check.
            if (string.IsNullOrEmpty(Password))

            {

                // The return keeps this dialog open so the user can enter the password again.
                new DialogFailure("The password cannot be empty.").Open();

                return;

            }



            Close();

        }



        public DialogPassword(string title, string message) : base(title, GlyphType.SecurityEnterCode)

        {

            MessageProperty = AddFeature(new PropertyStaticText { Value = message });

            PasswordProperty = AddFeature(new PropertyPassword { Caption = Format.Caption(nameof(Password)) });



            ButtonBar.LeftButtonCommand.Visible = true;

            ButtonBar.LeftButtonCommand.Caption = Format.Caption("Ok");

            ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.LeftButtonCommand.Action = Ok;



            ButtonBar.RightButtonCommand.Visible = true;

            ButtonBar.RightButtonCommand.Caption = Format.Caption("Cancel");

            ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogReject;

            ButtonBar.RightButtonCommand.Action = Cancel;

        }

    }

}
