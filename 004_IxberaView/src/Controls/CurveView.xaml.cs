/*
 * Hosts a viewport for a plotting curve model: loading hands the model's View to the viewport's
 * Initialize, and unloading calls its Destroy, with both steps logged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
using Main.Plotting;
using Base;

public partial class CurveView : UserControl
{
    public Main.Plotting.CurveView? Model => DataContext as Main.Plotting.CurveView;

    private void HandleControlLoaded(object sender,RoutedEventArgs e)
    {
        Viewport.Initialize(Model.View);

        Log.Report("Loaded");
    }

    private void HandleControlUnloaded(object sender,RoutedEventArgs e)
    {
        Viewport.Destroy();

        Log.Report("Unloaded");
    }

    public CurveView()
    {
        InitializeComponent();

        Loaded += HandleControlLoaded;
        // Loaded and Unloaded are paired, so Initialize and Destroy run once per trip into and out
        // of the visual tree.
        Unloaded += HandleControlUnloaded;
    }
}

}
