namespace Ixbera.Main
{
    /// <summary>
    /// The delegate for an event of a workspace instance whose selection has changed.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event parameter</param>
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
