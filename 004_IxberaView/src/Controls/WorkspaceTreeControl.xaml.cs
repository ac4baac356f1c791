/*
 * A user control that shows a project workspace. Initialize stores the workspace and makes it the
 * DataContext for the XAML bindings. Clicking an item bound to an Entity opens that entity's
 * dialog through the application's user interface.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Base.Binding;
using Ixbera.Main;

using Application = Ixbera.Main.Application;

namespace Ixbera.View.Controls
{
    /// <summary>
    /// Interaction logic for WorkspaceTreeControl.xaml
    /// </summary>
    public partial class WorkspaceTreeControl : UserControl
    {
        /// <summary>
        /// A dependency property, so XAML can bind to the title; the constructor sets its starting
        /// text.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(WorkspaceTreeControl));

        private ProjectWorkspace _viewModel;

        public WorkspaceTreeControl()
        {
            InitializeComponent();
            Title = "Workspace Tree View";
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ProjectWorkspace ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// Until this is called, ViewModel returns null and the bindings have no data.
        /// </summary>
        public void Initialize(ProjectWorkspace viewModel)
        {
            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        /// <summary>
        /// Ignores clicks whose source is not a ContentControl with an Entity as its DataContext.
        /// </summary>
        private void HandleItemClicked(object sender, MouseButtonEventArgs e)
        {
            if ((e.Source as ContentControl) is ContentControl entityItem)
            {
                if ((entityItem.DataContext as Entity) is Entity entity)
                {
                    Application.Instance.UserInterface.ShowEntityDialog(entity);
                }
            }
        }
    }
}
