/*
 * Asks a question with an accept button on the left and a reject button on the right, whose
 * captions come from the phrasing type. Choice starts null and becomes true or false when a button
 * is pressed. The matching OnAccept or OnReject event is raised after the dialog has closed.
 */
using System;

using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogQuestion : DialogGeneric

    {

        public string Message

        {

            get => MessageProperty.Value;

            set => MessageProperty.Value = value;

        }  



        public PropertyStaticText MessageProperty

        {

            get;

        }



        public bool? Choice

        {

            get;

            private set;

        }

         

        /// <summary>
        /// The explicit add and remove accessors store handlers in the private delegate fields,
        /// which Accept and Reject invoke directly.
        /// </summary>
        public event EventHandler OnAccept

        {

            add { _OnAccept += value; }

            remove { _OnAccept -= value; }

        }

         

        public event EventHandler OnReject

        {

            add { _OnReject += value; }

            remove { _OnReject -= value; }

        }



        private EventHandler _OnAccept;

        private EventHandler _OnReject;



        /// <summary>
        /// Choice is set before Close and the handler runs after it, so a handler sees both the
        /// answer and a closed dialog. With no handler attached, the null-conditional call does
        /// nothing.
        /// </summary>
        private void Reject()

        {

            Choice = false;

            Close();



            _OnReject?.Invoke(this, EventArgs.Empty);

        }



        private void Accept()

        {

            Choice = true;

            Close();



            _OnAccept?.Invoke(this, EventArgs.Empty);

        }



        public DialogQuestion(string message, QuestionPhrasingType phrasing = QuestionPhrasingType.AcceptReject) : base("Question", GlyphType.DialogQuestion)

        {

            // Null marks that no button has been pressed yet.
            Choice = null;



            MessageProperty = AddFeature(new PropertyStaticText { Value = message });



            ButtonBar.RightButtonCommand.Visible = true;

            ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogReject;

            ButtonBar.RightButtonCommand.Action = Reject;



            ButtonBar.LeftButtonCommand.Visible = true;

            ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.LeftButtonCommand.Action = Accept;



            switch (phrasing)

            {

                case QuestionPhrasingType.AcceptReject:

                    ButtonBar.LeftButtonCommand.Caption = "Accept";

                    ButtonBar.RightButtonCommand.Caption = "Reject";

                    break;



                case QuestionPhrasingType.OkCancel:

                    ButtonBar.LeftButtonCommand.Caption = "Ok";

                    ButtonBar.RightButtonCommand.Caption = "Cancel";

                    break;



                case QuestionPhrasingType.YesNo:

                    ButtonBar.LeftButtonCommand.Caption = "Yes";

                    ButtonBar.RightButtonCommand.Caption = "No";

                    break;



                // Any phrasing value not matched above gets the generic captions Positive and
                // Negative.
                default:

                    ButtonBar.LeftButtonCommand.Caption = "Positive";

                    ButtonBar.RightButtonCommand.Caption = "Negative";

                    break;

            }

        }

    }

}
