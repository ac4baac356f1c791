/*
 * Connects the image editor panel to its model. When the panel loads, the viewport is initialized
 * with the model's View and the editor centers its view. When it unloads, the viewport is
 * destroyed. The constructor subscribes both handlers, and UnsubscribeEvents detaches them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    using Main;

/// <summary>
/// Control panel of image editor.
/// </summary>
public partial class ImageEditor : UserControl
{
    Main.ImageEditor? Model => DataContext as Main.ImageEditor;

    void SubscribeEvents()
    {
        Loaded += HandleLoaded;
        Unloaded += HandleUnloaded;
    }

    void UnsubscribeEvents()
    {
        Loaded -= HandleLoaded;
        Unloaded -= HandleUnloaded;
    }

    void HandleLoaded(object sender,RoutedEventArgs e)
    {
        Viewport.Initialize(Model!.View);

        // Center view if is a valid model
        if(DataContext is Main.ImageEditor editor) {
            // Centering comes after Initialize, so the viewport is already bound to the view when
            // it is recentered.
            editor.CenterView();
        }
    }

    void HandleUnloaded(object sender,RoutedEventArgs e)
    {
        Viewport.Destroy();
    }

    ///<summary>
    /// Constructor.
    ///</summary>
    public ImageEditor()
    {
        InitializeComponent();
        SubscribeEvents();
    }
}

}
