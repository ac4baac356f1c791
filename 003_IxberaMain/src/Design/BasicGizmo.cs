/*
 * Gives a gizmo entity a hidden flag, a faint flag and one derived visual state. The constructor
 * registers these as properties and subscribes to them and to the inherited selected, active,
 * hovered and pushed properties. A change to any of the six recomputes VisualState.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
    public class BasicGizmo : GizmoEntity
    {
        // Public Properties
        
        public bool Modified { get; set; }
        
        public bool Hidden { get => HiddenProperty.Boolean; set => HiddenProperty.Boolean = value; }
        
        public bool Faint { get => FaintProperty.Boolean; set => FaintProperty.Boolean = value; }

        /// <summary>
        /// The state is held as a UInt64 in an enumeration property and cast to and from
        /// BasicVisualState.
        /// </summary>
        public BasicVisualState VisualState { get => (BasicVisualState)VisualStateProperty.Value; set => VisualStateProperty.Value = (UInt64)value; }

        // Internal Properties

        public IPropertyLogical HiddenProperty { get; }

        public IPropertyLogical FaintProperty { get; }

        public IPropertyEnumeration VisualStateProperty { get; }

        // Public Methods

        public void UpdateVisualState()
        {
            // Precedence is Hidden, then Faint, then Active, then Selected, then idle, and within
            // the last three Pushed beats Hovered beats Base. For example, a faint, selected,
            // hovered gizmo becomes GeneralFaint.
            if (Hidden)
            {
                VisualState = BasicVisualState.GeneralHidden;
            }
            else if (Faint)
            {
                VisualState = BasicVisualState.GeneralFaint;
            }
            else if (Active)
            {
                if (Pushed)
                {
                    VisualState = BasicVisualState.ActivePushed;
                }
                else if (Hovered)
                {
                    VisualState = BasicVisualState.ActiveHovered;
                }
                else
                {
                    VisualState = BasicVisualState.ActiveBase;
                }
            }
            else if (Selected)
            {
                if (Pushed)
                {
                    VisualState = BasicVisualState.SelectedPushed;
                }
                else if (Hovered)
                {
                    VisualState = BasicVisualState.SelectedHovered;
                }
                else
                {
                    VisualState = BasicVisualState.SelectedBase;
                }
            }
            else
            {
                if (Pushed)
                {
                    VisualState = BasicVisualState.IdlePushed;
                }
                else if (Hovered)
                {
                    VisualState = BasicVisualState.IdleHovered;
                }
                else
                {
                    VisualState = BasicVisualState.IdleBase;
                }
            }
        }

        // Private Methods

        void HandlePropertyValueChanged(object sender, EventArgs e)
        {
            UpdateVisualState();
        }

        // Construction and Destruction

        public BasicGizmo()
        {
            var hiddenProperty = new PropertyLogical { Caption = Format.Caption("Hidden"), Boolean = false };

            this.AddFeature(HiddenProperty = hiddenProperty);

            var faintProperty = new PropertyLogical { Caption = Format.Caption("Faint"), Boolean = false };

            this.AddFeature(FaintProperty = faintProperty);

            // The visual state starts as IdleBase, which matches the initial false flags, before
            // any change event has fired.
            var visualStateProperty = new PropertyEnumeration { Caption = Format.Caption("VisualState"), Type = typeof(BasicVisualState), Value = (UInt64)BasicVisualState.IdleBase };

            this.AddFeature(VisualStateProperty = visualStateProperty);

            // Every flag that UpdateVisualState reads is wired to the same handler, so the state
            // never lags behind a flag change.
            SelectedProperty.ValueChanged += HandlePropertyValueChanged;
            ActiveProperty.ValueChanged += HandlePropertyValueChanged;
            HoveredProperty.ValueChanged += HandlePropertyValueChanged;
            PushedProperty.ValueChanged += HandlePropertyValueChanged;
            HiddenProperty.ValueChanged += HandlePropertyValueChanged;
            FaintProperty.ValueChanged += HandlePropertyValueChanged;

            // A new gizmo starts out marked as modified.
            Modified = true;
        }
    }
}
