/*
 * Holds the three button commands of a generic dialog as features of an entity with a randomly
 * generated id. All three start hidden, so a dialog shows only the slots it explicitly makes
 * visible and wires up.
 */
using Ixbera.Base;

using Ixbera.Base.Async;

using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogGenericButtonBar : Entity

    {

        public Command LeftButtonCommand

        {

            get;

        }



        public Command CenterButtonCommand

        {

            get;

        }



        public Command RightButtonCommand

        {

            get;

        }



        public DialogGenericButtonBar() : base(UniqueId.CreateFromPRNG())

        {

            LeftButtonCommand = AddFeature(new Command { Visible = false });

            CenterButtonCommand = AddFeature(new Command { Visible = false });

            RightButtonCommand = AddFeature(new Command { Visible = false });

        }

    }

}
