/*
 * The two states a dialog can be in: active or inactive.
 */
namespace Ixbera.View.Dialogs
{
    public enum DialogState
    {
        Active,
        Inactive
    }
}
