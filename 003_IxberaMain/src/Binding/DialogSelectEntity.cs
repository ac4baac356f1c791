/*
 * Offers a collection of entities to choose from and records the outcome. Canceled is null until a
 * button is pressed, false after Ok and true after Cancel. Selection has a public setter that
 * nothing in this class assigns, so it holds whatever outside code stores there. MultiSelection is
 * only recorded here for readers of the dialog.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base.Async;

using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogSelectEntity : Dialog

    {

        public IEnumerable<IEntity> Assortment

        {

            get;

        }



        public IEnumerable<IEntity> Selection

        {

            get;

            set;

        }



        public bool? Canceled

        {

            get;

            private set;

        }



        public bool MultiSelection

        {
            get;
        }



        public Command OkCommand

        {

            get;

        }



        public Command CancelCommand

        {

            get;

        }



        private void Ok()

        {

            Canceled = false;

            Close();

        }



        private void Cancel()

        {

            Canceled = true;

            Close();

        }



        /// <summary>
        /// The assortment is stored as the reference given, without enumerating it, so a lazy
        /// sequence is evaluated only when something reads it.
        /// </summary>
        public DialogSelectEntity(IEnumerable<IEntity> assortment, bool multiSelection = false) : base(null)

        {

            Name = "Select Entity";

            Canceled = null;



            Assortment = assortment;



            MultiSelection = multiSelection;



            OkCommand = AddFeature(new Command

            {

                Caption = "Ok",

                Glyph = GlyphType.DialogAccept,

                Action = Ok

            });



            CancelCommand = AddFeature(new Command

            {

                Caption = "Cancel",

                Glyph = GlyphType.DialogReject,

                Action = Cancel

            });

        }

    }

}
