/*
 * Base for sculpting tools: it extends GizmoEntity with an icon that subclasses set and a
 * required, non-null MenuSculpting owner fixed at construction.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Sculpting
{
    public abstract class ToolEntity : GizmoEntity
    {
        public InteractiveIcon Icon
        {
            get;
            protected set;
        }

        public MenuSculpting Sculpting
        {
            get;
        }

        public ToolEntity(MenuSculpting sculpting)
        {
            Sculpting = sculpting ?? throw new ArgumentNullException(nameof(sculpting));
        }
    }
}
