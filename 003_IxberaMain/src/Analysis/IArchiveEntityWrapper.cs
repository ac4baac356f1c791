/*
 * Wraps an IArchiveEntity with its own name and selection flag, each paired with a property
 * object, and raises SelectionChanged with a bool argument.
 */
using System;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Analysis
{
    public interface IArchiveEntityWrapper
    {
        event EventHandler<bool> SelectionChanged;

        string Name
        {
            get; set;
        }

        bool IsSelected
        {
            get; set;
        }

        IArchiveEntity Entity
        {
            get; set;
        }

        IPropertyString NameProperty
        {
            get;
        }

        IPropertyLogical IsSelectedProperty
        {
            get;
        }
    }
}
