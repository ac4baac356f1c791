/*
 * Offers a collection of entities to choose from, with Ok and Cancel commands that close the
 * dialog and set Canceled to false or true. Before either is pressed, Canceled is null. Selection
 * has a public setter that nothing in this class assigns, so it holds whatever outside code stores
 * there.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base.Async;

using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogSelectMaterial : Dialog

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
        /// The assortment is kept as the same reference the caller passed, so later changes to a
        /// mutable collection show through.
        /// </summary>
        public DialogSelectMaterial(IEnumerable<IEntity> assortment, bool multiSelection = false) : base(null)

        {

            Name = "Select Entity";

            Canceled = null;



            Assortment = assortment;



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
