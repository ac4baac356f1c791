/*
 * Builds the "Project" menu from toggle commands that already exist on the project's parts and on
 * the application's console manager; it creates no commands of its own. The constructor reads each
 * MenuToggle once, keeps it in a read-only property for binding and registers it with AddCommand.
 * The menu entry, the property and the owning object therefore all refer to the same command
 * instance, and the menu keeps no other state.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class ProjectMenu : CommandMenu
    {
        #region Binding

        public ICommand ShowProjectCommand { get; }

        public ICommand ShowModelsCommand { get; }

        public ICommand ShowDomainsCommand { get; }

        public ICommand ShowBoundariesCommand { get; }

        public ICommand ShowLayoutCommand { get; }

        public ICommand ShowInstancesCommand { get; }

        public ICommand ShowAssetsCommand { get; }

        public ICommand ShowFeedingZonesCommand { get; }

        public ICommand ShowBasicsCommand { get; }

        public ICommand ShowMaterialsCommand { get; }

        public ICommand ShowDemoldingCommand { get; }

        public ICommand ShowOverviewCommand { get; }

        public ICommand ShowMessagesCommand { get; }

        public ICommand ShowDiscretizationCommand { get; }

        public ICommand ShowSolutionCommand { get; }

        public ICommand ShowSculptingCommand { get; }

        public ICommand ShowAnnotationsCommand { get; }

        public ICommand ShowViewCommand { get; }

        public ICommand ShowConsoleCommand { get; }

        public ICommand ShowPluginsCommand { get; }
        #endregion

        #region Initialization

        /// <summary>
        /// The project and every part read here must already exist, because each MenuToggle is
        /// dereferenced during construction. Each toggle is captured once, so a MenuToggle replaced
        /// later on its owner is not reflected in this menu.
        /// </summary>
        public ProjectMenu(Project project)
        {
            Caption = "Project";

            // The toggle behind ShowProjectCommand comes from project.File.
            var showProjectCommand = project.File.MenuToggle;
            ICommand command = showProjectCommand;
            ShowProjectCommand = showProjectCommand;
            AddCommand(command);

            var showModelsCommand = project.Models.MenuToggle;
            command = showModelsCommand;
            ShowModelsCommand = showModelsCommand;
            AddCommand(command);

            // Registration order differs from the property order: Materials is registered third,
            // right after Models, and Basics follows FeedingZones.
            var showMaterialsCommand = project.Materials.MenuToggle;
            command = showMaterialsCommand;
            ShowMaterialsCommand = showMaterialsCommand;
            AddCommand(command);

            var showDomainsCommand = project.Domains.MenuToggle;
            command = showDomainsCommand;
            ShowDomainsCommand = showDomainsCommand;
            AddCommand(command);

            var showBoundariesCommand = project.Boundaries.MenuToggle;
            command = showBoundariesCommand;
            ShowBoundariesCommand = showBoundariesCommand;
            AddCommand(command);

            var showLayoutCommand = project.Layout.MenuToggle;
            command = showLayoutCommand;
            ShowLayoutCommand = showLayoutCommand;
            AddCommand(command);

            var showInstancesCommand = project.Instances.MenuToggle;
            command = showInstancesCommand;
            ShowInstancesCommand = showInstancesCommand;
            AddCommand(command);

            var showAssetsCommand = project.Assets.MenuToggle;
            command = showAssetsCommand;
            ShowAssetsCommand = showAssetsCommand;
            AddCommand(command);

            var showFeedingZonesCommand = project.FeedingZones.MenuToggle;
            command = showFeedingZonesCommand;
            ShowFeedingZonesCommand = showFeedingZonesCommand;
            AddCommand(command);


            var showBasicsCommand = project.Basics.MenuToggle;
            command = showBasicsCommand;
            ShowBasicsCommand = showBasicsCommand;
            AddCommand(command);

            var showDemoldingCommand = project.Demolding.MenuToggle;
            command = showDemoldingCommand;
            ShowDemoldingCommand = showDemoldingCommand;
            AddCommand(command);

            var showOverviewCommand = project.Overview.MenuToggle;
            command = showOverviewCommand;
            ShowOverviewCommand = showOverviewCommand;
            AddCommand(command);

            var showMessagesCommand = project.Messages.MenuToggle;
            command = showMessagesCommand;
            ShowMessagesCommand = showMessagesCommand;
            AddCommand(command);

            var showDiscretizationCommand = project.Discretization.MenuToggle;
            command = showDiscretizationCommand;
            ShowDiscretizationCommand = showDiscretizationCommand;
            AddCommand(command);

            var showSolutionCommand = project.Solution.MenuToggle;
            command = showSolutionCommand;
            ShowSolutionCommand = showSolutionCommand;
            AddCommand(command);

            var showSculptingCommand = project.Sculpting.MenuToggle;
            command = showSculptingCommand;
            ShowSculptingCommand = showSculptingCommand;
            AddCommand(command);

            var showAnnotationsCommand = project.Annotations.MenuToggle;
            command = showAnnotationsCommand;
            ShowAnnotationsCommand = showAnnotationsCommand;
            AddCommand(command);

            // The view entry takes its toggle from project.ViewDialog.
            var showViewCommand = project.ViewDialog.MenuToggle;
            command = showViewCommand;
            ShowViewCommand = showViewCommand;
            AddCommand(command);

            // Console is the only entry not taken from the project. It comes from
            // Application.Instance.ConsoleManager, so every ProjectMenu built registers that same
            // toggle object.
            var showConsoleCommand = Application.Instance.ConsoleManager.MenuToggle;
            command = showConsoleCommand;
            ShowConsoleCommand = showConsoleCommand;
            AddCommand(command);

            // Plugins is registered last, after the console entry.
            var showPluginsCommand = project.Plugins.MenuToggle;
            command = showPluginsCommand;
            ShowPluginsCommand = showPluginsCommand;
            AddCommand(command);
        }

        #endregion
    }
}
