namespace Ixbera.Main
{
    /// <summary>
    /// The delegate for an event that indicates a change of item location and/or parent item.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event parameter</param>
    public delegate void TreeChangedEventHandler(object sender, TreeChangedEventArgs e);
}
