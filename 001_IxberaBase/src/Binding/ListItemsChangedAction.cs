/*
 * Two list change kinds, Insert and Remove, stored as ulong values 0 and 1.
 */
namespace Ixbera.Base.Binding
{
    public enum ListItemsChangedAction : ulong
    {

        Insert = 0,

        Remove = 1

    }
}
