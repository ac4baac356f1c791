namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Event signature for list item changes, passing the sender and a ListItemsChangedArgs.
    /// </summary>
    public delegate void ListItemsChangedHandler(object sender, ListItemsChangedArgs e);
}
