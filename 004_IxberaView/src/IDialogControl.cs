using System;
using Ixbera.Main.Binding;

namespace Ixbera.View
{
    /// <summary>
    /// Common interface for all of our dialogs...
    /// </summary>
    public interface IDialogControl
    {
        /// <summary>
        /// The dialog model this control presents, which callers may swap out.
        /// </summary>
        Dialog Dialog { get; set; }

        event EventHandler Shown;
        event EventHandler Hidden;

        void Show();
        void Hide();
    }
}
