/*
 * Drives the demolding analysis menu. It registers toggles for three mutually exclusive view modes
 * and commands that edit the project's list of parting planes, and it keeps workspace views and
 * subdomain models set up to match. UpdateViewConfig sets the view mode and a banded draft-angle
 * color gradient on every view. UpdateModelConfig tells each subdomain model which modes apply and
 * passes it the projected parting plane or a demolding direction. Both run when the menu is shown;
 * after that, toggle changes, the four gradient settings, the choice of projected plane and that
 * plane's normal and support each trigger the matching update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Instances;

namespace Ixbera.Main.View
{
    /// <summary>
    /// Serves as both the analysis menu and its IMenuContext; Caption and Description also supply
    /// the texts of the menu toggle created in the constructor.
    /// </summary>
    public sealed class PanelDemolding : Analysis.Menu, IMenuContext
    {
        public String Caption => "Demolding";

        public String Description => "Analysis of undercuts and draft angles.";

        /// <summary>
        /// Only UpdateViewConfig sets this, rebuilding it on every call and passing it to each
        /// view's color mapping, so it stays null until that method first runs.
        /// </summary>
        public ITexture2d DraftAnglesGradient { get; private set; }

        /// <summary>
        /// The three mode properties read and write the toggle states directly, so setting one to
        /// true goes through HandleToggleStateChanged and switches the other two off.
        /// </summary>
        public Boolean ModePlaneOverview
        {
            get => ModePlaneOverviewToggle.State;
            set => ModePlaneOverviewToggle.State = value;
        }

        public Boolean ModeDirectionAngle
        {
            get => ModeDirectionAngleToggle.State;
            set => ModeDirectionAngleToggle.State = value;
        }

        public Boolean ModePlaneAngle
        {
            get => ModePlaneAngleToggle.State;
            set => ModePlaneAngleToggle.State = value;
        }

        public ICommandToggle MenuToggle { get; }

        public ICommandToggle ModePlaneOverviewToggle { get; }

        public ICommandToggle ModeDirectionAngleToggle { get; }

        public ICommandToggle ModePlaneAngleToggle { get; }

        public ICommand AddPartingPlaneCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand ShowAllCommand { get; }

        public ICommand ShowNoneCommand { get; }

        public ICommand MarkAllCommand { get; }

        public ICommand MarkNoneCommand { get; }

        public ICommand SortAscendingCommand { get; }

        public ICommand SortDescendingCommand { get; }

        public void AddPartingPlane()
        {
            var plane = Analysis.PartingPlane.Create(Project);
            plane.ShowContextPanel();
        }

        public void Remove()
        {
            // Marked planes are collected first and removed afterwards, because removing from
            // PartingPlanes while enumerating it would invalidate the enumerator. Entries that are
            // not parting planes are skipped. A removed plane is no longer projected.
            var planes = new List<Analysis.PartingPlane>();
            foreach (var entity in Project.Data.PartingPlanes)
            {
                if (entity is Analysis.PartingPlane plane && plane.Marked)
                {
                    planes.Add(plane);
                }
            }
            foreach (var plane in planes)
            {
                // Clearing the projection before Destroy lets HandlePartingPlaneChanged detach
                // this panel's handlers from the plane while it is still intact.
                if (plane == Project.Data.Demolding.ProjectedPartingPlane) { Project.Data.Demolding.ProjectedPartingPlane = null; }
                Project.Data.PartingPlanes.Remove(plane);
                plane.Destroy();
            }
        }

        public void Clear()
        {
            // Nulled before the loop for the same reason as in Remove: the change handler
            // unsubscribes from the old plane, and with no plane projected UpdateModelConfig falls
            // back to its default plane.
            Project.Data.Demolding.ProjectedPartingPlane = null;
            // The filtered planes are copied into a new list so the collection can be changed
            // inside the loop.
            foreach (var entity in new List<Analysis.PartingPlane>(Project.Data.PartingPlanes.Filter<Analysis.PartingPlane>()))
            {
                Project.Data.PartingPlanes.Remove(entity);
                entity.Destroy();
            }
        }

        public void ShowAll()
        {
            foreach (Analysis.PartingPlane plane in Project.Data.PartingPlanes)
            {
                plane.Visible = true;
            }
        }

        public void ShowNone()
        {
            foreach (Analysis.PartingPlane plane in Project.Data.PartingPlanes)
            {
                plane.Visible = false;
            }
        }

        public void MarkAll()
        {
            foreach (Analysis.PartingPlane plane in Project.Data.PartingPlanes)
            {
                plane.Marked = true;
            }
        }

        public void MarkNone()
        {
            foreach (Analysis.PartingPlane plane in Project.Data.PartingPlanes)
            {
                plane.Marked = false;
            }
        }

        public void SortAscending()
        {
            // ToList materializes the sorted sequence before Clear, since the lazy OrderBy would
            // otherwise enumerate a collection that is being emptied. OrderBy is stable, so planes
            // with equal names keep their relative order.
            var list = Project.Data.PartingPlanes.OrderBy(x => x.Name).ToList();
            Project.Data.PartingPlanes.Clear();
            foreach (var element in list)
            {
                Project.Data.PartingPlanes.Add(element);
            }
        }

        public void SortDescending()
        {
            // Same rebuild as SortAscending, with the order reversed.
            var list = Project.Data.PartingPlanes.OrderByDescending(x => x.Name).ToList();
            Project.Data.PartingPlanes.Clear();
            foreach (var element in list)
            {
                Project.Data.PartingPlanes.Add(element);
            }
        }

        /// <summary>
        /// Builds a stepped color table for draft angles, with one color per 0.1 degree from 89.9
        /// down to -90.0. The bands are nested around zero, so a smaller threshold takes precedence
        /// over a larger one.
        /// </summary>
        public static ITexture2d CreateDraftAngleGradient(Boolean absoluteAngles,
                                                          Double marginalValue,
                                                          Double functionalValue,
                                                          Double optimalValue)
        {
            Color cGreenDark = new Color(34, 177, 076, 255);
            Color cGreenBright = new Color(181, 230, 029, 255);
            Color cYellow = new Color(255, 242, 000, 255);
            Color cRed = new Color(237, 028, 036, 255);
            Color cGray = new Color(128, 128, 128, 255);

            var list = new List<Color>();
            // Example with marginal 1, functional 3 and optimal 5: angle 4.0 misses red and yellow
            // and lands in bright green, 0.5 is red, and 7.0 is dark green. Because the checks run
            // innermost first, a marginal value larger than the functional one would hide the
            // yellow band entirely.
            for (Double angle = 89.9; angle >= -90.0; angle -= 0.1)
            {
                // Without absolute angles every negative angle is gray, whatever the thresholds.
                // With them, -2.0 under the example thresholds is yellow, since each band spans
                // from minus to plus its value.
                if (angle < 0.0 && !absoluteAngles)
                {
                    list.Add(cGray);
                }
                else if (-marginalValue <= angle && angle < marginalValue)
                {
                    list.Add(cRed);
                }
                else if (-functionalValue <= angle && angle < functionalValue)
                {
                    list.Add(cYellow);
                }
                else if (-optimalValue <= angle && angle < optimalValue)
                {
                    list.Add(cGreenBright);
                }
                else
                {
                    list.Add(cGreenDark);
                }
            }
            // The list runs from the highest angle to the lowest. UpdateViewConfig pairs this
            // gradient with a -90 to 90 value range and turns color interpolation off.
            return TextureHelper.CreateColorGradient(list.ToArray(), 0x00);
        }

        /// <summary>
        /// Reapplies the active mode to all workspace views. The gradient is recomputed from the
        /// current demolding thresholds on every call, even in overview mode, where mapping is
        /// disabled.
        /// </summary>
        void UpdateViewConfig()
        {
            if (Project.ViewMenu is ViewMenu viewMenu)
            {
                viewMenu.ShowModels();
            }

            this.DraftAnglesGradient = CreateDraftAngleGradient(Project.Data.Demolding.AbsoluteAngles, Project.Data.Demolding.MarginalAngle, Project.Data.Demolding.FunctionalAngle, Project.Data.Demolding.OptimalAngle);
            IUserInterface userInterface = Application.Instance.UserInterface;
            // Only the first active toggle is applied. If all three are off, the models are shown
            // and the gradient is rebuilt, but the views keep their previous mode.
            if (ModePlaneOverview)
            {
                foreach (WorkspaceView view in userInterface.Views)
                {
                    view.Mode = ViewMode.DemoldingPlaneOverview;
                    view.PlaneProjection.Enabled = true;
                    view.Mapping.Enabled = Logical.False;
                }
            }
            else if (ModeDirectionAngle)
            {
                // Direction angle and plane angle modes share the same mapping setup and differ
                // only in the view mode they set.
                foreach (WorkspaceView view in userInterface.Views)
                {
                    view.Mode = ViewMode.DemoldingDirectionAngle;
                    view.PlaneProjection.Enabled = true;
                    view.Mapping.Enabled = Logical.True;
                    view.Mapping.ColorGradient = DraftAnglesGradient;
                    view.Mapping.InterpolateColor = Logical.False;
                    view.Mapping.MinValue = -90.0;
                    view.Mapping.MaxValue = 90.0;
                }
            }
            else if (ModePlaneAngle)
            {
                foreach (WorkspaceView view in userInterface.Views)
                {
                    view.Mode = ViewMode.DemoldingPlaneAngle;
                    view.PlaneProjection.Enabled = true;
                    view.Mapping.Enabled = Logical.True;
                    view.Mapping.ColorGradient = DraftAnglesGradient;
                    view.Mapping.InterpolateColor = Logical.False;
                    view.Mapping.MinValue = -90.0;
                    view.Mapping.MaxValue = 90.0;
                }
            }
        }

        /// <summary>
        /// Pushes per-subdomain mode settings to the models. Without a projected parting plane,
        /// plane angles use a default plane through the origin with normal +X.
        /// </summary>
        void UpdateModelConfig()
        {
            Real3 planeNormal = Real3.PositiveX3;
            Real3 planeSupport = Real3.Zero;
            Analysis.PartingPlane plane = Project.Data.Demolding.ProjectedPartingPlane;
            if (plane != null)
            {
                planeNormal = plane.Normal;
                planeSupport = plane.Support;
            }

            // Every model gets all three configure calls, so a mode switched on earlier is
            // switched off again. Plane overview is always on; castings get plane angles and
            // moldings get direction angles.
            foreach (Subdomain subdomain in Project.Data.Subdomains)
            {
                Real3 direction = Real3.PositiveX3;
                Boolean showPlaneOverview = true;
                Boolean showDirectionAngle = false;
                Boolean showPlaneAngle = false;
                if (subdomain.IsCasting)
                {
                    showPlaneAngle = true;
                }
                else if (subdomain.IsMolding)
                {
                    showDirectionAngle = true;
                    // Only a MoldSection supplies its own demolding direction; other molding
                    // subdomains keep +X.
                    if (subdomain is MoldSection moldSection)
                    {
                        direction = moldSection.DemoldingDirection;
                    }
                }

                subdomain.Model.ConfigurePlaneOverviewMode(showPlaneOverview);
                subdomain.Model.ConfigureDirectionAngleMode(showDirectionAngle, direction);
                subdomain.Model.ConfigurePlaneAngleMode(showPlaneAngle, planeNormal, planeSupport);
            }
        }

        /// <summary>
        /// Subscribe and unsubscribe must stay paired per plane. That way only the projected
        /// plane's normal and support changes trigger UpdateModelConfig, and a replaced plane no
        /// longer does.
        /// </summary>
        void UnsubscribePlane(Analysis.PartingPlane plane)
        {
            plane.NormalProperty.ValueChanged -= this.HandlePlaneParameterChanged;
            plane.SupportProperty.ValueChanged -= this.HandlePlaneParameterChanged;
        }

        void SubscribePlane(Analysis.PartingPlane plane)
        {
            plane.NormalProperty.ValueChanged += this.HandlePlaneParameterChanged;
            plane.SupportProperty.ValueChanged += this.HandlePlaneParameterChanged;
        }

        /// <summary>
        /// Both configurations are rebuilt each time the menu is shown. OnHideMenu resets nothing,
        /// so the views keep the demolding mode until something else changes them.
        /// </summary>
        public void OnShowMenu()
        {
            UpdateViewConfig();
            UpdateModelConfig();
        }

        public void OnHideMenu()
        {
        }

        /// <summary>
        /// Moves the parameter subscriptions from the old projected plane to the new one, then
        /// reconfigures the models. Either value may be null or not a parting plane, and that side
        /// is then skipped.
        /// </summary>
        void HandlePartingPlaneChanged(Object sender, ValueChangedArgs<IEntity> e)
        {
            if (e.PreviousValue is Analysis.PartingPlane planePrevious)
            {
                UnsubscribePlane(planePrevious);
            }

            if (e.CurrentValue is Analysis.PartingPlane planeCurrent)
            {
                SubscribePlane(planeCurrent);
            }

            UpdateModelConfig();
        }

        void HandlePlaneParameterChanged(Object sender, ValueChangedArgs<Real3> e)
        {
            UpdateModelConfig();
        }

        void HandleMaterialChanged(Object sender, ValueChangedArgs<IEntity> e)
        {
            UpdateModelConfig();
        }

        /// <summary>
        /// A change to any of the four threshold or absolute-angle settings rebuilds the gradient
        /// through UpdateViewConfig.
        /// </summary>
        void HandleGradientParametersChanged(Object sender, EventArgs e)
        {
            UpdateViewConfig();
        }

        /// <summary>
        /// Keeps the three mode toggles mutually exclusive. Switching one on sets the other two
        /// off, which raises PropertyChanged for them and re-enters this handler; those nested
        /// calls change no state but run UpdateViewConfig again. The event argument is not
        /// inspected, so a change to any property of a toggle triggers an update.
        /// </summary>
        void HandleToggleStateChanged(System.Object sender, PropertyChangedEventArgs e)
        {
            if (sender == ModePlaneOverviewToggle)
            {
                if (ModePlaneOverviewToggle.State)
                {
                    ModeDirectionAngleToggle.State = false;
                    ModePlaneAngleToggle.State = false;
                }
            }
            else if (sender == ModeDirectionAngleToggle)
            {
                if (ModeDirectionAngleToggle.State)
                {
                    ModePlaneOverviewToggle.State = false;
                    ModePlaneAngleToggle.State = false;
                }
            }
            else if (sender == ModePlaneAngleToggle)
            {
                if (ModePlaneAngleToggle.State)
                {
                    ModePlaneOverviewToggle.State = false;
                    ModeDirectionAngleToggle.State = false;
                }
            }
            UpdateViewConfig();
        }

        /// <summary>
        /// Registers the menu toggle and all commands as features. The overview toggle starts on,
        /// which makes plane overview the initial mode. Each mode toggle's Action only switches
        /// that toggle on, and HandleToggleStateChanged turns the others off.
        /// </summary>
        public PanelDemolding(Project project)
            : base(project)
        {
            this.AddFeature(MenuToggle = new CommandToggle()
            {
                Caption = this.Caption,
                Description = this.Description,
                Glyph = GlyphType.MenuMold,
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
                Requirements = 64ul
            });

            this.AddFeature(ModePlaneOverviewToggle = new CommandToggle()
            {
                Caption = "Overview Mode",
                Description = "Activates the Overview Mode.",
                Glyph = GlyphType.DemoldingPlaneOverview,
                Action = () => ModePlaneOverviewToggle.State = true,
                State = true
            });
            this.AddFeature(ModeDirectionAngleToggle = new CommandToggle()
            {
                Caption = "Direction Angle Mode",
                Description = "Activates the Direction Angle Mode.",
                Glyph = GlyphType.DemoldingDirectionAngle,
                Action = () => ModeDirectionAngleToggle.State = true
            });
            this.AddFeature(ModePlaneAngleToggle = new CommandToggle()
            {
                Caption = "Plane Angle Mode",
                Description = "Activates the Plane Angle Mode.",
                Glyph = GlyphType.DemoldingPlaneAngle,
                Action = () => ModePlaneAngleToggle.State = true
            });

            this.AddFeature(AddPartingPlaneCommand = new Command()
            {
                Caption = Format.Caption(nameof(AddPartingPlane)),
                Description = "Adds a parting plane.",
                Glyph = GlyphType.ItemAdd,
                Action = AddPartingPlane
            });
            this.AddFeature(RemoveCommand = new Command()
            {
                Caption = Format.Caption(nameof(Remove)),
                Description = "Removes the selected items.",
                Glyph = GlyphType.ItemRemove,
                Action = Remove
            });
            this.AddFeature(ClearCommand = new Command()
            {
                Caption = Format.Caption(nameof(Clear)),
                Description = "Clears the entire list.",
                Glyph = GlyphType.ItemClear,
                Action = Clear
            });
            this.AddFeature(ShowAllCommand = new Command()
            {
                Caption = Format.Caption(nameof(ShowAll)),
                Description = "Makes all parting planes visible.",
                Glyph = GlyphType.ItemShowAll,
                Action = ShowAll
            });
            this.AddFeature(ShowNoneCommand = new Command()
            {
                Caption = Format.Caption(nameof(ShowNone)),
                Description = "Makes all parting planes invisible.",
                Glyph = GlyphType.ItemShowNone,
                Action = ShowNone
            });
            this.AddFeature(MarkAllCommand = new Command()
            {
                Caption = Format.Caption(nameof(MarkAll)),
                Description = "Selects all parting planes in the project.",
                Glyph = GlyphType.ItemMarkAll,
                Action = MarkAll
            });
            this.AddFeature(MarkNoneCommand = new Command()
            {
                Caption = Format.Caption(nameof(MarkNone)),
                Description = "Deselects all parting planes in the project.",
                Glyph = GlyphType.ItemMarkNone,
                Action = MarkNone
            });
            this.AddFeature(SortAscendingCommand = new Command()
            {
                Caption = Format.Caption(nameof(SortAscending)),
                Description = "Sorts all parting planes by their name in ascending order.",
                Glyph = GlyphType.ItemSortAscending,
                Action = SortAscending
            });
            this.AddFeature(SortDescendingCommand = new Command()
            {
                Caption = Format.Caption(nameof(SortDescending)),
                Description = "Sorts all parting planes by their name in descending order.",
                Glyph = GlyphType.ItemSortDescending,
                Action = SortDescending
            });
            // Wired after all toggles exist, because the handler compares the sender against each
            // of them. The initial State of true was set before this point, so it raises no
            // handler call.
            this.ModePlaneOverviewToggle.PropertyChanged += this.HandleToggleStateChanged;
            this.ModeDirectionAngleToggle.PropertyChanged += this.HandleToggleStateChanged;
            this.ModePlaneAngleToggle.PropertyChanged += this.HandleToggleStateChanged;

            // The projected plane drives the model setup, and the four gradient settings drive the
            // view setup.
            project.Data.Demolding.ProjectedPartingPlaneProperty.ValueChanged += this.HandlePartingPlaneChanged;
            project.Data.Demolding.AbsoluteAnglesProperty.ValueChanged += this.HandleGradientParametersChanged;
            project.Data.Demolding.OptimalAngleProperty.ValueChanged += this.HandleGradientParametersChanged;
            project.Data.Demolding.FunctionalAngleProperty.ValueChanged += this.HandleGradientParametersChanged;
            project.Data.Demolding.MarginalAngleProperty.ValueChanged += this.HandleGradientParametersChanged;

            // A plane that is already projected at construction raises no change event, so it is
            // subscribed here directly.
            if (project.Data.Demolding.ProjectedPartingPlane != null)
            {
                SubscribePlane(project.Data.Demolding.ProjectedPartingPlane);
            }
        }

        /// <summary>
        /// Only logs that the panel has been collected.
        /// </summary>
        ~PanelDemolding()
        {
            Log.Report("PanelDemolding was finalized.");
        }
    }
}
