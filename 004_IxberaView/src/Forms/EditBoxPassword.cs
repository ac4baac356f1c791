/*
 * Keeps a password typed into a templated PasswordBox in step, both ways, with a PropertyPassword
 * data context, and passes keyboard focus on to any IFeature data context. OnApplyTemplate finds
 * the box, hooks PasswordChanged and fills the box from the model, and HandleDataContextChanged
 * moves the ValueChanged subscription to the new model. Each sync handler unhooks the opposite
 * handler while it writes, so a change is not echoed back to where it came from.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Base.Binding;

namespace Ixbera.View.Forms
{
    /// <summary>
    /// Kapselt die Benutzereingabe von Passwörtern
    /// </summary>
    [TemplatePart(Name = PartPasswordBox, Type = typeof(PasswordBox))]
    public class EditBoxPassword : Control
    {
        // TemplatePart-Bezeichnungen
        private const string PartPasswordBox = "PartPasswordBox";

        /// <summary>
        /// Stays null until OnApplyTemplate finds the template part, so every handler that touches
        /// the box checks it for null first.
        /// </summary>
        private PasswordBox PasswordBoxControl { get; set; }

        /// <summary>
        /// Statisches Konstruktor
        /// </summary>
        static EditBoxPassword()
            => DefaultStyleKeyProperty
            .OverrideMetadata(typeof(EditBoxPassword), new FrameworkPropertyMetadata(typeof(EditBoxPassword)));


        /// <summary>
        /// Konstruktor
        /// </summary>
        public EditBoxPassword()
            => DataContextChanged += HandleDataContextChanged;

        /// <summary>
        /// Behandelt den Fokus-Erwerb.
        /// </summary>
        /// 
        /// <param name="e">Fokuseingabeereignis-Argumente.</param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Runs after the base handling and applies to any data context that implements
            // IFeature, not only PropertyPassword.
            if (this.DataContext is IFeature feature)
                feature.Focused = true;
        }

        /// <summary>
        /// Behandelt den Fokus-Verlust.
        /// </summary>
        /// 
        /// <param name="e">Ereignisdaten, die den Fokus-Verlust beschreiben.</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (this.DataContext is IFeature feature)
                feature.Focused = false;
        }

        /// <summary>
        /// Wendet das Template an.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // With no template there is no part to look up, and the box stays null.
            if (Template != null)
            {
                // The as cast gives null if the part is missing or is not a PasswordBox, and the
                // hookup below is then skipped.
                PasswordBoxControl = this.GetTemplateChild(PartPasswordBox) as PasswordBox;
                if (PasswordBoxControl != null)
                {
                    PasswordBoxControl.PasswordChanged += HandlePasswordChanged;

                    // The data context is often set before the template exists, when
                    // HandleDataContextChanged could not yet write the box, so the value is filled
                    // in here.
                    if (this.DataContext is PropertyPassword pp)
                        PasswordBoxControl.Password = pp.Value;
                }
            }
        }

        /// <summary>
        /// Behandelt die Änderung des Datenkontexts und meldet die Wertänderungen des Modells an bzw. ab.
        /// </summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the old model stops this control from reacting to a model it no longer
            // shows.
            if (e.OldValue is PropertyPassword oldPasswordProperty)
                oldPasswordProperty.ValueChanged -= HandleModelValueChanged;

            if (e.NewValue is PropertyPassword propertyPassword)
            {
                propertyPassword.ValueChanged += HandleModelValueChanged;
                // Before the template is applied there is no box to fill, and OnApplyTemplate
                // fills it later.
                if (PasswordBoxControl != null)
                {
                    PasswordBoxControl.Password = propertyPassword.Value;
                }
            }
        }

        /// <summary>
        /// Überträgt den Passwortwert in das Modell.
        /// </summary>
        private void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is PropertyPassword propertyPassword && PasswordBoxControl != null)
            {
                // Unhooked during the write so that a ValueChanged raised by this assignment does
                // not reach HandleModelValueChanged and set the box's password back again.
                propertyPassword.ValueChanged -= HandleModelValueChanged;
                propertyPassword.Value = PasswordBoxControl.Password;

                propertyPassword.ValueChanged += HandleModelValueChanged;
            }
        }

        /// <summary>
        /// Überträgt die Änderung des PropertyPassword-Modell-Werts auf das PasswordBox-Eingabefeld.
        /// </summary>
        private void HandleModelValueChanged(object sender, ValueChangedArgs<string> e)
        {
            if (PasswordBoxControl != null)
            {
                // Unhooked so that setting the password does not raise PasswordChanged and write
                // the same value back into the model.
                PasswordBoxControl.PasswordChanged -= HandlePasswordChanged;
                PasswordBoxControl.Password = e.CurrentValue;
                PasswordBoxControl.PasswordChanged += HandlePasswordChanged;
            }
        }
    }
}
