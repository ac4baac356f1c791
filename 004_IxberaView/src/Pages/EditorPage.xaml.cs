/*
 * Hosts three workspace views in a switchable viewport grid and manages three kinds of slide-in
 * side dialogs on an overlay canvas: a left menu panel, a right entity inspector and a bottom tool
 * panel. Initialize subscribes to DataContextChanged and builds the views, so it has to run before
 * a Project is assigned. When a Project arrives, CreateModelBindings wires the layout commands,
 * workspace and cameras and shows the single layout. When a Project leaves, RemoveModelBindings
 * undoes that work. Each dialog kind keeps a current and a previous dialog, and the inspector also
 * keeps a stack of weak references that acts as a back history.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Extension;
using Ixbera.Main.Sculpting;
using Ixbera.Main.View;
using Ixbera.View.Controls;
using Ixbera.View.Dialogs;
using Ixbera.View.Menus;
using Application = Ixbera.Main.Application;

namespace Ixbera.View.Pages
{
    /// <summary>
    /// Interaction logic for EditorPage.xaml
    /// </summary>
    public partial class EditorPage : UserControl
    {
        #region Constructors

        /// <summary>
        /// The page starts with no viewport grid and a None layout, so the first SetViewportLayout
        /// call takes the branch that detaches the viewports straight from MainGrid.
        /// </summary>
        public EditorPage()
        {
            this.InitializeComponent();

            this.CurrentViewportGrid = null;
            this.CurrentLayout = ViewportLayout.None;

            // The history holds weak references, so an entity that is no longer used elsewhere can
            // still be collected while it sits in the stack.
            this.InspectorStack = new Stack<WeakReference<IEntity>>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves the model that represents the current system state and defines all behaviour related to user
        /// interfaces or input devices.
        /// </summary>
        private Project Model => this.DataContext as Project;

        /// <summary>
        /// Retrieves the grid that contains the different viewport layouts.
        /// </summary>
        private Grid CurrentViewportGrid { get; set; }

        /// <summary>
        /// Retrieves the currently displayed viewport layout.
        /// </summary>
        private ViewportLayout CurrentLayout { get; set; }

        /// <summary>
        /// Retrieves the current primary workspace view.
        /// </summary>
        public WorkspaceView PrimaryView { get; private set; }

        /// <summary>
        /// Retrieves the current secondary workspace view.
        /// </summary>
        public WorkspaceView SecondaryView { get; private set; }

        /// <summary>
        /// Retrieves the current tertiary workspace view.
        /// </summary>
        public WorkspaceView TertiaryView { get; private set; }

        /// <summary>
        /// Retrieves a collection of all workspace views.
        /// </summary>
        public IEnumerable<WorkspaceView> Views
        {
            // Yields the views in a fixed order: primary, secondary, tertiary. Before Initialize
            // has run, all three values are null.
            get
            {
                yield return this.PrimaryView;
                yield return this.SecondaryView;
                yield return this.TertiaryView;
            }
        }

        /// <summary>
        /// Retrieves the currently displayed custom dialog.
        /// </summary>
        public SideDialog CurrentCustomDialog { get; private set; }

        /// <summary>
        /// Retrieves the recently displayed custom dialog.
        /// </summary>
        public SideDialog PreviousCustomDialog { get; private set; }

        /// <summary>
        /// Retrieves the currently displayed entity dialog.
        /// </summary>
        public SideDialog CurrentEntityDialog { get; private set; }

        /// <summary>
        /// Retrieves the recently displayed entity dialog.
        /// </summary>
        public SideDialog PreviousEntityDialog { get; private set; }

        /// <summary>
        /// Retrieves the currently displayed tool dialog.
        /// </summary>
        public SideDialog CurrentToolDialog { get; private set; }

        /// <summary>
        /// Retrieves the recently displayed tool dialog.
        /// </summary>
        public SideDialog PreviousToolDialog { get; private set; }

        /// <summary>
        /// Retrieves the object that relates to the current tool dialog context.
        /// </summary>
        public Object CurrentToolContext { get; private set; }

        /// <summary>
        /// Back history of entities whose inspector was replaced by another one. ShowEntityPanel
        /// pushes onto it, RestoreEntityPanel pops from it and ClearEntityStack empties it.
        /// </summary>
        private Stack<WeakReference<IEntity>> InspectorStack { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Every view shares the application keyboard and mouse but gets its own empty EntityList.
        /// The viewports are bound only after all three views exist, because Initialize hands each
        /// viewport its view.
        /// </summary>
        public void Initialize()
        {
            this.DataContextChanged += this.HandleDataContextChanged;

            // Initialize views.
            this.PrimaryView = new WorkspaceView(Application.Instance.UserInterface.Keyboard, Application.Instance.UserInterface.Mouse);
            this.PrimaryView.Initialize(new EntityList());

            this.SecondaryView = new WorkspaceView(Application.Instance.UserInterface.Keyboard, Application.Instance.UserInterface.Mouse);
            this.SecondaryView.Initialize(new EntityList());

            this.TertiaryView = new WorkspaceView(Application.Instance.UserInterface.Keyboard, Application.Instance.UserInterface.Mouse);
            this.TertiaryView.Initialize(new EntityList());

            // Initialize viewports.
            this.PrimaryViewport.Initialize(this.PrimaryView);
            // The viewports are paired one to one with the views, and SetViewportLayout later
            // moves these same viewport instances between grids.
            this.SecondaryViewport.Initialize(this.SecondaryView);
            this.TertiaryViewport.Initialize(this.TertiaryView);
        }

        /// <summary>
        /// Centres the menu from the ActualWidth and ActualHeight of the last layout pass. For
        /// example, an overlay 1200 wide and a menu 300 wide give a left offset of (1200 - 300) / 2
        /// = 450.
        /// </summary>
        public void ShowQuickMenu(Object context)
        {
            Canvas.SetTop(this.QuickMenu, (this.OverlayCanvas.ActualHeight - this.QuickMenu.ActualHeight) / 2);
            Canvas.SetLeft(this.QuickMenu, (this.OverlayCanvas.ActualWidth - this.QuickMenu.ActualWidth) / 2);

            this.QuickMenu.Show(context);
        }

        /// <summary>
        /// Maps the runtime type of the context to the panel control that displays it. In a type
        /// switch the first matching case wins, and a context matching no case shows nothing.
        /// Several names exist in both Main and Controls, and the prefixes pick the model type in
        /// the pattern and the control type in the generic argument.
        /// </summary>
        public void ShowMenuPanel(IMenuContext context)
        {
            switch (context)
            {
                case MenuView _: { this.ShowMenuPanel<PanelPresentation>(context); break; }
                case ConsoleManager _: { this.ShowMenuPanel<ConsoleControl>(context); break; }
                case Main.MenuAnnotations _: { this.ShowMenuPanel<Controls.MenuAnnotations>(context); break; }
                case Main.MenuPlugins _: { this.ShowMenuPanel<Controls.MenuPlugins>(context); break; }
                case Main.MenuProjectInfo _: { this.ShowMenuPanel<Controls.MenuProjectInfo>(context); break; }
                case Main.Design.Extension.PanelAssets _: { this.ShowMenuPanel<Controls.PanelAssets>(context); break; }
                case Main.View.PanelDemolding _: { this.ShowMenuPanel<Controls.PanelDemolding>(context); break; }
                case Main.View.PanelMaterials _: { this.ShowMenuPanel<Controls.PanelMaterials>(context); break; }
                case MenuDomains _: { this.ShowMenuPanel<MenuAnalysisDomains>(context); break; }
                case MenuBoundaryConditions _: { this.ShowMenuPanel<MenuAnalysisBoundaryConditions>(context); break; }
                case PanelDiscretization _: { this.ShowMenuPanel<MenuAnalysisDiscretization>(context); break; }
                case MenuSolution _: { this.ShowMenuPanel<MenuAnalysisComputation>(context); break; }
                case MenuSculpting _: { this.ShowMenuPanel<PanelSculpting>(context); break; }
                case EditorOverview _: { this.ShowMenuPanel<MenuDesignOverview>(context); break; }
                case EditorModels _: { this.ShowMenuPanel<MenuDesignModels>(context); break; }
                case EditorBasics _: { this.ShowMenuPanel<MenuDesignBasics>(context); break; }
                case EditorInstances _: { this.ShowMenuPanel<MenuDesignInstances>(context); break; }
                case PanelFeedingZones _: { this.ShowMenuPanel<MenuDesignFeedingZones>(context); break; }
                case EditorLayout _: { this.ShowMenuPanel<MenuDesignLayout>(context); break; }
                case EditorMessages _: { this.ShowMenuPanel<MenuDesignMessages>(context); break; }
            }
        }

        /// <summary>
        /// Acts as a toggle: if the open menu panel already shows a TControl, the call closes it.
        /// Otherwise it builds a fresh control whose DataContext is the context and titles the
        /// dialog with the context's Caption.
        /// </summary>
        public void ShowMenuPanel<TControl>(IMenuContext context) where TControl : UserControl, new()
        {
            // This check comes before the panel is built, so pressing the same menu twice closes
            // it instead of hitting the silent same-type return in the overload below.
            if (this.CurrentCustomDialog?.Content is TControl)
            {
                this.HideMenuPanel();
                return;
            }

            var control = new TControl();
            control.DataContext = context;

            this.ShowMenuPanel(control, context.Caption);
        }

        /// <summary>
        /// Rejects a request for the panel type that is already shown without toggling it.
        /// Otherwise it builds a transparent dialog, parks it off-screen on the left and then hides
        /// the old panel. Finally it animates the new dialog in and records it as current.
        /// </summary>
        public void ShowMenuPanel(UserControl control, String title)
        {
            // Make sure the current panel is not requesting to be displayed again.
            if (this.CurrentCustomDialog != null)
            {
                if (this.CurrentCustomDialog.Content?.GetType() == control.GetType())
                {
                    return;
                }
            }

            // Create the new dialog with all settings.
            var dialog = new SideDialog
            {
                Title = title,
                Position = DialogPosition.Left,
                ContentId = UniqueId.Nil,
                Content = control,
                Opacity = 0.0,
            };

            // The dialog's close button runs the same hide path as the menu toggle, so
            // notifications and previous-dialog cleanup happen the same way either way.
            dialog.CloseCommand.Action = new CommandAction(this.HideMenuPanel);

            // Add the dialog to the overlay on the top-most z-coordinate.
            this.OverlayCanvas.Children.Add(dialog);
            // Forces a measure and arrange pass so ActualWidth is real before positioning. Without
            // it ActualWidth would still be 0 and the dialog would start inside the visible area
            // rather than just beyond its left edge.
            dialog.UpdateLayout();

            // Position the dialog outside the visible area.
            Canvas.SetTop(dialog, 096);
            // A dialog 320 wide gets a left offset of -320, just outside the canvas. HideMenuPanel
            // then runs before CurrentCustomDialog is replaced, because it acts on the current
            // dialog; swapping the order would hide the new one.
            Canvas.SetLeft(dialog, - dialog.ActualWidth);

            // Hide the currently displayed menu dialog.
            this.HideMenuPanel();

            // Start animation to display the dialog.
            dialog.ExecuteAnimation(DialogPosition.Left, DialogState.Active);

            // Save reference to this dialog accordingly.
            this.CurrentCustomDialog = dialog;

            // Notify for opening and closing.
            if (this.CurrentCustomDialog?.Content is UserControl userControl)
            {
                // Only a control whose DataContext is an IMenuContext is notified and has its
                // toggle switched on. The generic overload always sets that up, but a control
                // passed in directly might not be.
                if (userControl.DataContext is IMenuContext menu)
                {
                    menu.OnShowMenu();
                    menu.MenuToggle.State = true;
                }
            }
        }

        /// <summary>
        /// Keeps at most the current dialog and one previous dialog per side on the canvas. The
        /// previous one stays so its hide animation can finish, and the one before it is removed
        /// now. For example, after showing A, B and then C, A is removed, B becomes previous and C
        /// is current.
        /// </summary>
        private void HideMenuPanel()
        {
            // With no panel open this does nothing, so CloseDialogs and RemoveModelBindings can
            // call it unconditionally.
            if (this.CurrentCustomDialog == null)
            {
                return;
            }

            // Start animation to hide the dialog.
            this.CurrentCustomDialog.ExecuteAnimation(DialogPosition.Left, DialogState.Inactive);

            // Delete the dialog that was used prior to the currently active one.
            if (this.PreviousCustomDialog != null)
            {
                // The dialog removed here had already finished its own hide animation during an
                // earlier call, since it is two dialogs old.
                this.OverlayCanvas.Children.Remove(this.PreviousCustomDialog);
            }

            // Assign the changes to the active and previous dialog property.
            this.PreviousCustomDialog = this.CurrentCustomDialog;
            // Clearing current marks the menu as closed, so the next ShowMenuPanel<TControl> with
            // the same type opens rather than toggles.
            this.CurrentCustomDialog = null;

            // Notify for opening and closing.
            if (this.PreviousCustomDialog?.Content is UserControl userControl)
            {
                // Mirrors the show notification: the menu context is told it is hidden and its
                // toggle is switched off, which keeps the menu button state in step with the
                // panel.
                if (userControl.DataContext is IMenuContext menu)
                {
                    menu.OnHideMenu();
                    menu.MenuToggle.State = false;
                }
            }
        }

        /// <summary>
        /// Opens an inspector for the entity on the right side, stacking the entity it replaces for
        /// a later back step. A request for the entity already shown returns at once, and nothing
        /// is pushed in that case.
        /// </summary>
        public void ShowEntityPanel(IEntity entity)
        {
            // Make sure the provided entity is not registered as the active dialog dialog.
            if (this.CurrentEntityDialog != null)
            {
                // Compares entity ids rather than references, so a different object with the same
                // id also counts as already shown.
                if (this.CurrentEntityDialog.ContentId == entity.Id)
                {
                    return;
                }
            }

            // Keep record of the current entity for a return step.
            if (this.CurrentEntityDialog != null)
            {
                // The dialog's DataContext is the inspected entity, so this reads which entity the
                // inspector is leaving.
                if (this.CurrentEntityDialog.DataContext is IEntity current)
                {
                    // Only a weak reference is stored, and RestoreEntityPanel has to cope with a
                    // target that has since been collected.
                    this.InspectorStack.Push(new WeakReference<IEntity>(current));
                }
            }

            // Create the control to use as dialog content.
            var userControl = new ItemsPanelUserEntity { DataContext = entity };

            // Create the new dialog with all settings.
            var dialog = new SideDialog
            {
                DataContext = entity,
                Title = entity.GetType().Name.Caption(),
                Position = DialogPosition.Right,
                ContentId = entity.Id,
                Content = userControl,
                Opacity = 0.0,
                Width = 360,
            };

            // Add the dialog to the overlay on the top-most z-coordinate.
            this.OverlayCanvas.Children.Add(dialog);
            dialog.UpdateLayout();

            // Position the dialog outside the visible area.
            Canvas.SetTop(dialog, 096);
            // Width is fixed at 360, so after UpdateLayout the dialog sits at right = -360, just
            // past the right edge, before sliding in.
            Canvas.SetRight(dialog, - dialog.ActualWidth);

            // Hide the currently displayed entity dialog.
            this.HideEntityPanel();

            // Start animation to display the dialog.
            dialog.ExecuteAnimation(DialogPosition.Right, DialogState.Active);

            // Save reference to this dialog accordingly.
            this.CurrentEntityDialog = dialog;

            // Notify for opening and closing.
            if (this.CurrentEntityDialog?.Content is ItemsPanelUserEntity control)
            {
                // The entity is told its inspector opened only after the new dialog has become
                // current and the old one has been hidden and closed.
                if (control.DataContext is IEntity data)
                {
                    data.RaiseInspectorOpen();
                }
            }
        }

        /// <summary>
        /// Same current-to-previous swap as HideMenuPanel, on the right side. The history stack is
        /// left alone, so a later RestoreEntityPanel can still go back.
        /// </summary>
        public void HideEntityPanel()
        {
            if (this.CurrentEntityDialog == null)
            {
                return;
            }

            // Start animation to hide the dialog.
            this.CurrentEntityDialog.ExecuteAnimation(DialogPosition.Right, DialogState.Inactive);

            // Delete the dialog that was used prior to the currently active one.
            if (this.PreviousEntityDialog != null)
            {
                this.OverlayCanvas.Children.Remove(this.PreviousEntityDialog);
            }

            // Assign the changes to the active and previous dialog property.
            this.PreviousEntityDialog = this.CurrentEntityDialog;
            this.CurrentEntityDialog = null;

            // Notify for opening and closing.
            if (this.PreviousEntityDialog?.Content is ItemsPanelUserEntity control)
            {
                if (control.DataContext is IEntity data)
                {
                    data.RaiseInspectorClose();
                }
            }
        }

        /// <summary>
        /// Drops the whole back history. After this, RestoreEntityPanel only closes the open
        /// inspector.
        /// </summary>
        public void ClearEntityStack()
        {
            this.InspectorStack.Clear();
        }

        /// <summary>
        /// Hides the open inspector first, so ShowEntityPanel finds no current dialog and does not
        /// push it again; each back step therefore consumes one history entry. An empty stack means
        /// the call only closes the inspector.
        /// </summary>
        public void RestoreEntityPanel()
        {
            this.HideEntityPanel();

            if (this.InspectorStack.Count > 0)
            {
                if (this.InspectorStack.Pop().TryGetTarget(out var target))
                {
                    this.ShowEntityPanel(target);
                    return;
                }

                // If the popped entity has been collected, the remaining history is discarded as
                // well, and the inspector stays closed.
                this.InspectorStack.Clear();
            }
        }

        public void ShowToolPanel(IToolBarMenu context, String title)
        {
        }

        /// <summary>
        /// Unlike the menu panel, this checks by reference, so a new instance of the same control
        /// type replaces the open one. The dialog is placed just below the bottom edge and centred
        /// horizontally before it slides up.
        /// </summary>
        public void ShowToolPanel(UserControl control, String title)
        {
            // Make sure the current panel is not requesting to be displayed again.
            if (this.CurrentToolDialog != null)
            {
                if (this.CurrentToolDialog.Content == control)
                {
                    return;
                }
            }

            // Create the new dialog with all settings.
            var dialog = new SideDialog
            {
                Title = title,
                Position = DialogPosition.Bottom,
                ContentId = UniqueId.Nil,
                Content = control,
                Opacity = 0.0,
            };

            // Closing from the dialog's own button runs the same path as any other hide, including
            // clearing CurrentToolContext.
            dialog.CloseCommand.Action = new CommandAction(this.HideToolPanel);

            // Add the dialog to the overlay on the top-most z-coordinate.
            this.OverlayCanvas.Children.Add(dialog);
            // Needed so ActualWidth and ActualHeight are measured before the two offsets below are
            // computed.
            dialog.UpdateLayout();

            // Position the dialog outside the visible area.
            Canvas.SetBottom(dialog, - dialog.ActualHeight);
            // An overlay 1200 wide and a dialog 400 wide give left = (1200 - 400) / 2 = 400 and
            // bottom = -height.
            Canvas.SetLeft(dialog, (this.OverlayCanvas.ActualWidth - dialog.ActualWidth) / 2);

            // Hide the currently displayed menu dialog.
            this.HideToolPanel();

            // Start animation to display the dialog.
            dialog.ExecuteAnimation(DialogPosition.Bottom, DialogState.Active);

            // Save reference to this dialog accordingly.
            this.CurrentToolDialog = dialog;

            // Notify for opening and closing.
            if (this.CurrentToolDialog?.Content is UserControl userControl)
            {
                // Only a control whose DataContext is an IToolBarMenu receives the show
                // notification.
                if (userControl.DataContext is IToolBarMenu menu)
                {
                    menu.OnShowToolBar();
                }
            }
        }

        /// <summary>
        /// Follows the same current-to-previous swap as the other two sides, on the bottom edge.
        /// </summary>
        public void HideToolPanel()
        {
            if (this.CurrentToolDialog != null)
            {
                // Start animation to hide the dialog.
                this.CurrentToolDialog.ExecuteAnimation(DialogPosition.Bottom, DialogState.Inactive);

                // Delete the dialog that was used prior to the currently active one.
                if (this.PreviousToolDialog != null)
                {
                    this.OverlayCanvas.Children.Remove(this.PreviousToolDialog);
                }

                // Assign the changes to the active and previous dialog property.
                this.PreviousToolDialog = this.CurrentToolDialog;
                this.CurrentToolDialog = null;

                // Notify for opening and closing.
                if (this.PreviousToolDialog?.Content is UserControl userControl)
                {
                    if (userControl.DataContext is IToolBarMenu menu)
                    {
                        menu.OnHideToolBar();
                    }
                }
            }

            // Reset runs even when no tool dialog is open, so any call leaves the tool context
            // null.
            this.CurrentToolContext = null;
        }

        /// <summary>
        /// Closes all three sides with their hide animations and notifications. The inspector
        /// history is kept.
        /// </summary>
        public void CloseDialogs()
        {
            this.HideMenuPanel();
            this.HideEntityPanel();
            this.HideToolPanel();
        }

        /// <summary>
        /// These three handlers are attached to the presentation menu's commands in
        /// CreateModelBindings and detached in RemoveModelBindings.
        /// </summary>
        private void ActionShowSingleViewport()
        {
            this.SetViewportLayout(ViewportLayout.Single);
        }

        private void ActionShowDoubleViewport()
        {
            this.SetViewportLayout(ViewportLayout.Double);
        }

        private void ActionShowTripleViewport()
        {
            this.SetViewportLayout(ViewportLayout.Triple);
        }
        
        /// <summary>
        /// Rebuilds the viewport area from scratch: it detaches the viewports from their old
        /// parent, replaces the container grid and places them for the new layout. WPF lets an
        /// element have only one parent, so each viewport must leave its old grid before it can be
        /// added to the new one. Asking for the layout already shown does nothing.
        /// </summary>
        private void SetViewportLayout(ViewportLayout layout)
        {
            if (this.CurrentLayout == layout)
            {
                return;
            }
            
            // Remove current content.
            if (this.CurrentLayout == ViewportLayout.Single)
            {
                // Each branch removes only the viewports that the old layout had added, and
                // collapses them.
                this.CurrentViewportGrid.Children.Remove(this.PrimaryViewport);

                this.PrimaryViewport.Visibility = Visibility.Collapsed;
            }
            else if (this.CurrentLayout == ViewportLayout.Double)
            {
                this.CurrentViewportGrid.Children.Remove(this.PrimaryViewport);
                this.CurrentViewportGrid.Children.Remove(this.SecondaryViewport);

                this.PrimaryViewport.Visibility = Visibility.Collapsed;
                this.SecondaryViewport.Visibility = Visibility.Collapsed;
            }
            else if (this.CurrentLayout == ViewportLayout.Triple)
            {
                this.CurrentViewportGrid.Children.Remove(this.PrimaryViewport);
                this.CurrentViewportGrid.Children.Remove(this.SecondaryViewport);
                this.CurrentViewportGrid.Children.Remove(this.TertiaryViewport);

                this.PrimaryViewport.Visibility = Visibility.Collapsed;
                this.SecondaryViewport.Visibility = Visibility.Collapsed;
                this.TertiaryViewport.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The None case covers both the first call after construction and the state after
                // teardown. The viewports are removed from MainGrid itself, where they live before
                // any layout grid exists.
                this.MainGrid.Children.Remove(this.PrimaryViewport);
                this.MainGrid.Children.Remove(this.SecondaryViewport);
                this.MainGrid.Children.Remove(this.TertiaryViewport);

                this.PrimaryViewport.Visibility = Visibility.Collapsed;
                this.SecondaryViewport.Visibility = Visibility.Collapsed;
                this.TertiaryViewport.Visibility = Visibility.Collapsed;
            }

            // Remove current container.
            this.CurrentLayout = ViewportLayout.None;
            // CurrentLayout is set to None before rebuilding, so a target of None leaves the page
            // consistently empty, with the viewports collapsed and nothing added to the new grid.
            this.MainGrid.Children.Remove(this.CurrentViewportGrid);

            // Create the viewport container with the respective layout.
            this.CurrentViewportGrid = new Grid();
            this.MainGrid.Children.Add(this.CurrentViewportGrid);

            // Pins the new container at z-index 0 within MainGrid.
            Panel.SetZIndex(this.CurrentViewportGrid, 0);
            
            if (layout == ViewportLayout.Single)
            {
                this.CurrentViewportGrid.Children.Add(this.PrimaryViewport);
                this.PrimaryViewport.Visibility = Visibility.Visible;
                this.CurrentLayout = ViewportLayout.Single;
            }
            else if (layout == ViewportLayout.Double)
            {
                // Splits the width 6.18 : 3.82 around a fixed 2-pixel gap. For example, 1002
                // pixels leave 1000 star pixels, giving 618 for the primary and 382 for the
                // secondary, a ratio of about 1.618.
                var primaryColumn = new ColumnDefinition
                {
                    Width = new GridLength(6.18, GridUnitType.Star)
                };

                var borderColumn = new ColumnDefinition
                {
                    Width = new GridLength(2.00, GridUnitType.Pixel)
                };

                var secondaryColumn = new ColumnDefinition
                {
                    Width = new GridLength(3.82, GridUnitType.Star)
                };

                this.CurrentViewportGrid.ColumnDefinitions.Add(primaryColumn);
                this.CurrentViewportGrid.ColumnDefinitions.Add(borderColumn);
                this.CurrentViewportGrid.ColumnDefinitions.Add(secondaryColumn);

                this.PrimaryViewport.Visibility = Visibility.Visible;
                this.SecondaryViewport.Visibility = Visibility.Visible;

                this.CurrentViewportGrid.Children.Add(this.PrimaryViewport);
                this.CurrentViewportGrid.Children.Add(this.SecondaryViewport);

                Grid.SetColumn(this.PrimaryViewport, 0);
                // Column 1 is left empty and forms the 2-pixel divider between the two viewports.
                Grid.SetColumn(this.SecondaryViewport, 2);

                this.CurrentLayout = ViewportLayout.Double;
            }
            else if (layout == ViewportLayout.Triple)
            {
                // Right column split into two equal rows around a 2-pixel gap; 802 pixels of
                // height give rows of 400, 2 and 400.
                var primaryRow = new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                };

                var borderRow = new RowDefinition
                {
                    Height = new GridLength(2.00, GridUnitType.Pixel)
                };

                var secondaryRow = new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                };

                var primaryColumn = new ColumnDefinition
                {
                    Width = new GridLength(6.18, GridUnitType.Star)
                };

                var borderColumn = new ColumnDefinition
                {
                    Width = new GridLength(2.00, GridUnitType.Pixel)
                };

                var secondaryColumn = new ColumnDefinition
                {
                    Width = new GridLength(3.82, GridUnitType.Star)
                };

                this.CurrentViewportGrid.RowDefinitions.Add(primaryRow);
                this.CurrentViewportGrid.RowDefinitions.Add(borderRow);
                this.CurrentViewportGrid.RowDefinitions.Add(secondaryRow);

                this.CurrentViewportGrid.ColumnDefinitions.Add(primaryColumn);
                this.CurrentViewportGrid.ColumnDefinitions.Add(borderColumn);
                this.CurrentViewportGrid.ColumnDefinitions.Add(secondaryColumn);

                this.PrimaryViewport.Visibility = Visibility.Visible;
                this.SecondaryViewport.Visibility = Visibility.Visible;
                this.TertiaryViewport.Visibility = Visibility.Visible;

                this.CurrentViewportGrid.Children.Add(this.PrimaryViewport);
                this.CurrentViewportGrid.Children.Add(this.SecondaryViewport);
                this.CurrentViewportGrid.Children.Add(this.TertiaryViewport);

                // The primary viewport fills the whole left column, while the secondary takes the
                // top right and the tertiary the bottom right.
                Grid.SetRow(this.PrimaryViewport, 0);
                Grid.SetRow(this.SecondaryViewport, 0);
                Grid.SetRow(this.TertiaryViewport, 2);

                Grid.SetColumn(this.PrimaryViewport, 0);
                Grid.SetColumn(this.SecondaryViewport, 2);
                Grid.SetColumn(this.TertiaryViewport, 2);

                // Attached Grid values stay on an element after it leaves a grid, so the spans are
                // set explicitly here rather than relying on defaults left over from an earlier
                // layout.
                Grid.SetRowSpan(this.PrimaryViewport, 3);
                Grid.SetRowSpan(this.SecondaryViewport, 1);
                Grid.SetRowSpan(this.TertiaryViewport, 1);

                Grid.SetColumnSpan(this.PrimaryViewport, 1);
                Grid.SetColumnSpan(this.SecondaryViewport, 1);
                Grid.SetColumnSpan(this.TertiaryViewport, 1);

                this.CurrentLayout = ViewportLayout.Triple;
            }
        }

        /// <summary>
        /// Points the three layout commands at this page, gives all three views the project's
        /// shared workspace and creates one camera per view under the workspace's camera
        /// collection. It ends by resetting to the single layout. Each call creates new cameras.
        /// </summary>
        private void CreateModelBindings(Project model)
        {
            // Assign viewport layout commands.
            model.ViewDialog.PresentationMenu.ShowSingleViewportCommand.Action = new CommandAction(this.ActionShowSingleViewport);
            model.ViewDialog.PresentationMenu.ShowDoubleViewportCommand.Action = new CommandAction(this.ActionShowDoubleViewport);
            model.ViewDialog.PresentationMenu.ShowTripleViewportCommand.Action = new CommandAction(this.ActionShowTripleViewport);

            // All three views share one workspace and differ only by camera.
            this.PrimaryView.Workspace = model.Workspace;
            this.SecondaryView.Workspace = model.Workspace;
            this.TertiaryView.Workspace = model.Workspace;

            // The camera's Parent is the workspace camera collection, so the camera belongs to the
            // project's workspace rather than to the page.
            var primaryCamera = new CameraExperimental();
            primaryCamera.Parent = model.Workspace.Cameras;
            primaryCamera.Name = "Camera 1";

            this.PrimaryView.Camera = primaryCamera;
            this.PrimaryView.Name = "Primary View";

            var secondaryCamera = new CameraExperimental();
            secondaryCamera.Parent = model.Workspace.Cameras;
            secondaryCamera.Name = "Camera 2";

            this.SecondaryView.Camera = secondaryCamera;
            this.SecondaryView.Name = "Secondary View";

            var tertiaryCamera = new CameraExperimental();
            tertiaryCamera.Parent = model.Workspace.Cameras;
            tertiaryCamera.Name = "Camera 3";

            this.TertiaryView.Camera = tertiaryCamera;
            this.TertiaryView.Name = "Tertiary View";

            // Reset viewport.
            this.SetViewportLayout(ViewportLayout.Single);
        }

        /// <summary>
        /// Detaches the commands so the old project's menu no longer drives this page, and unhooks
        /// the views from its workspace. It then closes the menu and entity panels and collapses
        /// every viewport by switching to the None layout.
        /// </summary>
        private void RemoveModelBindings(Project model)
        {
            // Release viewport layout commands.
            model.ViewDialog.PresentationMenu.ShowSingleViewportCommand.Action = null;
            model.ViewDialog.PresentationMenu.ShowDoubleViewportCommand.Action = null;
            model.ViewDialog.PresentationMenu.ShowTripleViewportCommand.Action = null;

            this.PrimaryView.Workspace = null;
            this.SecondaryView.Workspace = null;
            this.TertiaryView.Workspace = null;

            // Reset closings
            this.HideMenuPanel();
            this.HideEntityPanel();
            this.SetViewportLayout(ViewportLayout.None);
        }

        /// <summary>
        /// Opens a modal report dialog with a fixed notice text.
        /// </summary>
        public void ShowFeatureDeactivatedDialog()
        {
            new DialogReport("This feature has been temporarily deactivated for users of the early access license. We are currently working on the implementation and you will be notified when it is complete.\n\nWe are sorry for the inconvenience.").Open();
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Tears down the old model before binding the new one, so commands end up pointing only at
        /// the new project and the layout is reset. A change to null or to a non-Project value only
        /// tears down.
        /// </summary>
        private void HandleDataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is Project oldModel)
            {
                this.RemoveModelBindings(oldModel);
            }

            if (e.NewValue is Project newModel)
            {
                this.CreateModelBindings(newModel);
            }
        }

        /// <summary>
        /// Any mouse-up routed to this handler closes the quick menu, whichever element was
        /// clicked.
        /// </summary>
        private void HandleMouseUp(Object sender, MouseButtonEventArgs e)
        {
            this.QuickMenu.Hide();
        }

        #endregion
    }
}
