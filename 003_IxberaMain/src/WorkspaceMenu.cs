/*
 * Builds the "Workspace" menu with four commands, each of which opens the inspector dialog for one
 * object of the project's workspace through Application.Instance.UserInterface.ShowEntityDialog.
 * Each command is stored in its matching property and then registered with AddCommand. The actions
 * capture the project, not its workspace, so the target is looked up only when a command runs.
 */
using System;

using Ixbera.Base.Binding;
using Ixbera.Base.Input;

using CommandMenu = Ixbera.Base.Binding.CommandMenu;

namespace Ixbera.Main;

/// <summary>
/// The menu for workspace commands.
/// </summary>
public sealed class WorkspaceMenu : CommandMenu
{
   /// <summary>
   /// Gets the <quote>Locator</quote> command.
   /// </summary>
   /// <value>The <quote>Locator</quote> command.</value>
   public ICommand LocatorCommand { get; }

   /// <summary>
   /// Gets the <quote>Graticule</quote> command.
   /// </summary>
   /// <value>The <quote>Graticule</quote> command.</value>
   public ICommand GraticuleCommand { get; }

   /// <summary>
   /// Gets the <quote>Tapeline</quote> command.
   /// </summary>
   /// <value>The <quote>Tapeline</quote> command.</value>
   public ICommand TapelineCommand { get; }

   /// <summary>
   /// Gets the <quote>Basis</quote> command.
   /// </summary>
   /// <value>The <quote>Basis</quote> command.</value>
   public ICommand BasisCommand { get; }

   /// <summary>
   /// Instantiates a <see cref="WorkspaceMenu"/>.
   /// </summary>
   public WorkspaceMenu(Project project)
   {
      this.Caption = "Workspace";

      // The command variable is reused for all four commands, so each one must be stored and added
      // before the next reassignment. The lambdas do not capture this variable, so reusing it does
      // not change their targets.
      var command = new Command
      {
         Caption = "Locator",
         Description = "Shows the inspector panel for the 3D locator gizmo.",
         Glyph = GlyphType.WorkspaceLocator,
         Hotkey = new Hotkey("Shift + L"),
         Action = () =>
         {
            // project.Workspace is read each time the command runs, not once at construction.
            Application.Instance.UserInterface.ShowEntityDialog(project.Workspace.Locator);
         },
      };

      this.LocatorCommand = command;
      // The registered instance is the same object exposed by LocatorCommand, so both refer to one
      // command.
      this.AddCommand(command);

      command = new Command
      {
         Caption = "Graticule",
         Description = "Shows the inspector panel for the graticule projection.",
         Glyph = GlyphType.WorkspaceGraticule,
         Hotkey = new Hotkey("Shift + G"),
         Action = () =>
         {
            Application.Instance.UserInterface.ShowEntityDialog(project.Workspace.Graticule);
         },
      };

      this.GraticuleCommand = command;
      this.AddCommand(command);

      command = new Command
      {
         Caption = "Tapeline",
         Description = "Shows the inspector panel for the tapeline measuring tool.",
         Glyph = GlyphType.WorkspaceTapeline,
         Hotkey = new Hotkey("Shift + T"),
         Action = () =>
         {
            // The Tapeline caption maps to the workspace's MeasuringTool entity.
            Application.Instance.UserInterface.ShowEntityDialog(project.Workspace.MeasuringTool);
         },
      };

      this.TapelineCommand = command;
      this.AddCommand(command);

      command = new Command
      {
         Caption = "Basis",
         Description = "Shows the inspector panel for the vector space basis.",
         Glyph = GlyphType.WorkspaceBasis,
         Hotkey = new Hotkey("Shift + B"),
         Action = () =>
         {
            Application.Instance.UserInterface.ShowEntityDialog(project.Workspace.Basis);
         },
      };

      this.BasisCommand = command;
      // Registering Basis here completes the menu.
      this.AddCommand(command);
   }
}
