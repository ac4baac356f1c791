/*
 * Declares phrasing choices for two-answer questions and the handler type for dialog stack change
 * events.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Main.Binding
{
    public enum QuestionPhrasingType : int
    {
        AcceptReject,
        OkCancel,
        YesNo,
    }

    public delegate void DialogStackChangedEventHandler(object sender, DialogStackChangedEventArgs e);
}
