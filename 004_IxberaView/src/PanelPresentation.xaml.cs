/*
 * Code-behind for a panel that edits workspace views and cameras through a MenuView data context.
 * Selection changes in the view, camera and angle lists are copied into the model. The Bind
 * command assigns the selected camera to the selected view. Clicking an item that carries an
 * entity opens that entity's dialog through the shared application's user interface.
 */
using Ixbera.Base.Binding;
using Ixbera.Main;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Application = Ixbera.Main.Application;

namespace Ixbera.View
{
    public partial class PanelPresentation : UserControl
    {
        /// <summary>
        /// Set in the constructor before InitializeComponent, so markup bindings to it find it
        /// already assigned.
        /// </summary>
        public Command BindCommand
        {
            get;
        }

        public MenuView Model
        {
            get
            {
                // Null whenever the DataContext is not a MenuView; the handlers check for that.
                return DataContext as MenuView;
            }
        }

        /// <summary>
        /// Does nothing unless both a WorkspaceView and a CameraEntity are selected, and it changes
        /// the view object directly, not the model.
        /// </summary>
        public void Bind()
        {
            if (ViewItems.SelectedItem is WorkspaceView currentView)
            {
                if (CameraItems.SelectedItem is CameraEntity currentCamera)
                {
                    currentView.Camera = currentCamera;
                }
            }
        }

        private void HandleItemClicked(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose source is a ContentControl with an Entity as its DataContext open
            // a dialog; any other click is ignored.
            if (e.Source is ContentControl content)
            {
                if (content.DataContext is Entity entity)
                {
                    Application.Instance.UserInterface.ShowEntityDialog(entity);
                }
            }
        }

        /// <summary>
        /// All three lists are checked on every change, so one event can update view, camera and
        /// angle together. A list whose selection has the wrong type leaves that model field
        /// unchanged.
        /// </summary>
        private void HandleSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (ViewItems.SelectedItem is WorkspaceView currentView)
            {
                if (Model != null)
                {
                    Model.CurrentView = currentView;
                }
            }
            if (CameraItems.SelectedItem is CameraEntity currentCamera)
            {
                if (Model != null)
                {
                    Model.CurrentCamera = currentCamera;
                }
            }
            if (AngleItems.SelectedItem is CameraAngle currentAngle)
            {
                if (Model != null)
                {
                    Model.CurrentAngle = currentAngle;
                }
            }
        }

        public PanelPresentation()
        {
            BindCommand = new Command
            {
                Caption = "Bind",
                Glyph = Base.Binding.GlyphType.ItemEdit,
                Action = Bind
            };

            InitializeComponent();
        }
    }
}
