/*
 * A dialog that shows a read-only message above two editable text fields, a group description and
 * a group name, and offers two buttons. The public properties only forward to the bound property
 * objects the constructor creates and adds as features, so they read and write the values the
 * dialog displays. The left button runs Reject and the right one runs Accept; each records the
 * answer in Choice, closes the dialog and then raises its event. The phrasing argument changes
 * only the button captions.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Data;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
    public sealed class DialogMaterialGroupEditor : DialogGeneric
    {
        public string Message
        {
            get => MessageProperty.Value;

            set => MessageProperty.Value = value;
        }

        public string GroupName
        {
            get => GroupNameProperty.Value;

            set => GroupNameProperty.Value = value;
        }

        public string GroupDescription
        {
            get => GroupDescriptionProperty.Value;

            set => GroupDescriptionProperty.Value = value;
        }



        /// <summary>
        /// Stays null until one of the two buttons is pressed; true means the right button, false
        /// the left one.
        /// </summary>
        public bool? Choice { get; private set; } = null;



        public event EventHandler OnAccept
        {
            add => _OnAccept += value;

            remove => _OnAccept -= value;
        }

        private EventHandler _OnAccept;



        public event EventHandler OnReject
        {
            add => _OnReject += value;

            remove => _OnReject -= value;
        }

        private EventHandler _OnReject;



        public PropertyStaticText MessageProperty { get; }

        public PropertyString GroupDescriptionProperty { get; }

        public PropertyString GroupNameProperty { get; }



        /// <summary>
        /// Choice is set before Close and the event is raised after it, so OnReject handlers see
        /// the answer on a dialog that is already closed; Accept follows the same order.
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



        public DialogMaterialGroupEditor(string message, QuestionPhrasingType phrasing = QuestionPhrasingType.AcceptReject) :
            base("Material Group Editor", GlyphType.AnalysisDataMaterialGroup)
        {
            MessageProperty = new PropertyStaticText()
            {
                Value = message
            };

            AddFeature(MessageProperty);



            // The field starts out holding the literal text of the property name,
            // "GroupDescription", and its caption comes from the same name through the Caption
            // extension.
            GroupDescriptionProperty = new PropertyString()
            {
                Editable = true,

                Value = nameof(GroupDescription),

                Caption = nameof(GroupDescription).Caption()
            };

            AddFeature(GroupDescriptionProperty);


            
            GroupNameProperty = new PropertyString()
            {
                Editable = true,

                Value = nameof(GroupName),

                Caption = nameof(GroupName).Caption()
            };

            AddFeature(GroupNameProperty);



            // The left button is the negative answer and the right button the positive one; the
            // captions set below keep that pairing.
            ButtonBar.LeftButtonCommand.Visible = true;
            ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogReject;

            ButtonBar.LeftButtonCommand.Action = Reject;



            ButtonBar.RightButtonCommand.Visible = true;
            ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.RightButtonCommand.Action = Accept;



            // For example, OkCancel puts "Ok" on the accepting right button and "Cancel" on the
            // rejecting left one. Any phrasing without its own case gets the generic Positive and
            // Negative captions.
            switch (phrasing)
            {
                case QuestionPhrasingType.AcceptReject:
                    ButtonBar.RightButtonCommand.Caption = "Accept";
                    ButtonBar.LeftButtonCommand.Caption = "Reject";
                    break;

                case QuestionPhrasingType.OkCancel:
                    ButtonBar.RightButtonCommand.Caption = "Ok";
                    ButtonBar.LeftButtonCommand.Caption = "Cancel";
                    break;

                case QuestionPhrasingType.YesNo:
                    ButtonBar.RightButtonCommand.Caption = "Yes";
                    ButtonBar.LeftButtonCommand.Caption = "No";
                    break;

                default:
                    ButtonBar.RightButtonCommand.Caption = "Positive";
                    ButtonBar.LeftButtonCommand.Caption = "Negative";
                    break;
            }
        }
    }
}
