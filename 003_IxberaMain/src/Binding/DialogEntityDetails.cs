/*
 * Shows details of one entity and lets the user rename it and, with a development license, change
 * its restricted flag. The constructor copies the entity's type name, id, name, persistence and
 * restriction into bound properties, and the wrapper properties read them back. Ok writes only the
 * name and the restricted flag to the entity and closes. Cancel closes without writing anything.
 * Capture hands the entity to the console backend and leaves the dialog open.
 */
using System;



using Ixbera.Base;

using Ixbera.Base.Binding;

using Text = Ixbera.Base.Text;



namespace Ixbera.Main.Binding

{

    public sealed class DialogEntityDetails : DialogGeneric

    {

        /// <summary>
        /// The entity being shown; Ok writes back into it, and Capture passes it to the console
        /// backend.
        /// </summary>
        private IEntity Instance

        {

            get;

        }



        public string TypeName => TypeNameProperty.Value;



        public UniqueId InstanceId => InstanceIdProperty.Value;



        public string InstanceName

        {

            get => InstanceNameProperty.Value;

            set => InstanceNameProperty.Value = value;

        }



        /// <summary>
        /// Display only: Ok never copies this value back to the entity.
        /// </summary>
        public bool PersistentData

        {

            get => PersistentDataProperty.Boolean;

            set => PersistentDataProperty.Boolean = value;

        }



        public bool RestrictedAccess

        {

            get => RestrictedAccessProperty.Boolean;

            set => RestrictedAccessProperty.Boolean = value;

        }



        public IPropertyString TypeNameProperty

        {

            get;

        }



        public IPropertyUniqueId InstanceIdProperty

        {

            get;

        }



        public IPropertyString InstanceNameProperty

        {

            get;

        }



        public IPropertyLogical PersistentDataProperty

        {

            get;

        }



        public IPropertyLogical RestrictedAccessProperty

        {

            get;

        }



        private void Cancel()

        {

            Close();

        }



        /// <summary>
        /// Edits stay in the properties until this point. The type name, id and persistence fields
        /// are display only, so they are not copied back.
        /// </summary>
        private void Ok()

        {

            Instance.Name = InstanceName;

            Instance.Restricted = RestrictedAccess;

            Close();

        }



        /// <summary>
        /// Logs the entity's runtime type and id, then loads it into the console backend under the
        /// variable name entity; the dialog stays open afterwards.
        /// </summary>
        private void Capture()

        {

            Log.Report

            (

                $"Capturing object\n" +

                $"  of type {Instance.GetType()}\n" +

                $"  with id {Instance.Id}\n" +

                $"as local variable 'entity' in the current script scope."

            );



            Application.Instance.ConsoleManager.Backend.LoadObject(Instance, "entity");

        }



        public DialogEntityDetails(IEntity instance) : base("Entity Details", GlyphType.HeaderDetails)

        {

            Instance = instance;



            // The shown type name is the runtime class name passed through Text.Format.Caption,
            // the same formatting the labels use.
            TypeNameProperty = AddFeature(new PropertyString

            {

                Caption = Text.Format.Caption(nameof(TypeName)),

                Value = Text.Format.Caption(instance.GetType().Name),

                Editable = false,

                Mutable = false

            });



            InstanceIdProperty = AddFeature(new PropertyUniqueId

            {

                Caption = Text.Format.Caption(nameof(InstanceId)),

                Value = instance.Id,

                Editable = false,

                Mutable = false

            });



            InstanceNameProperty = AddFeature(new PropertyString

            {

                Caption = Text.Format.Caption(nameof(InstanceName)),

                Value = instance.Name,

                Editable = true,

                Mutable = true

            });



            PersistentDataProperty = AddFeature(new PropertyLogical

            {

                Caption = Text.Format.Caption(nameof(PersistentData)),

                Boolean = instance.Persistent,

                Editable = false,

                Mutable = false

            });



            // The restricted flag is always shown, but it is editable only when the application
            // reports a development license. That check runs once, when the dialog is built.
            RestrictedAccessProperty = AddFeature(new PropertyLogical

            {

                Caption = Text.Format.Caption(nameof(RestrictedAccess)),

                Boolean = instance.Restricted,

                Editable = Application.Instance.HasDevelopmentLicense(),

                Mutable = true

            });



            // Three buttons are used: Ok on the left commits, Capture sits in the center, and
            // Cancel on the right discards.
            ButtonBar.LeftButtonCommand.Visible = true;

            ButtonBar.LeftButtonCommand.Caption = "Ok";

            ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.LeftButtonCommand.Action = Ok;



            ButtonBar.CenterButtonCommand.Visible = true;

            ButtonBar.CenterButtonCommand.Caption = "Capture";

            ButtonBar.CenterButtonCommand.Glyph = GlyphType.ViewScreenshot;

            ButtonBar.CenterButtonCommand.Action = Capture;



            ButtonBar.RightButtonCommand.Visible = true;

            ButtonBar.RightButtonCommand.Caption = "Cancel";

            ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogReject;

            ButtonBar.RightButtonCommand.Action = Cancel;

        }

    }

}
