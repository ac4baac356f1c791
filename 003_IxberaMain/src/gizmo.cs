using System;

using Ixbera.Main.Input;

namespace Ixbera.Main
{
    #region EVENT ARGS

    //==================================================
    // C L A S S
    // GizmoInteractedEventArgs
    //==================================================
    public sealed class GizmoInteractedEventArgs : EventArgs
    {
        //------------------------------
        // P U B L I C   P R O P E R T I E S
        //..............................
        public InteractableEntity Entity { get; }

        //------------------------------
        // C O N S T R U C T O R S
        //..............................
        public GizmoInteractedEventArgs(InteractableEntity entity)
        {
            // Entity is the interactable that took part in the interaction this event reports.
            Entity = entity;
        }
    }

    #endregion

    //==================================================
    // C L A S S
    // GizmoEntity
    //==================================================
    public class GizmoEntity : InteractableEntity
    {
        //------------------------------
        // C O N S T R U C T O R S
        //..............................
        public GizmoEntity() { }
    }
}
