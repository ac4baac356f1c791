/*
 * Turns the selected parts of the project layout into pattern components, one command per pattern
 * type, all gathered in a "Patterns" command menu. The constructor builds each command and links
 * its Action to a matching Set method. Each edge-based Set method walks every Design.Edge under
 * Project.Data.LayoutRoot. For each selected one it turns off AutoAssign, destroys any existing
 * Path and asks a pattern class to create a new one. The vertex-based methods do the same for
 * Design.Vertex, destroying the existing Link instead.
 */
using System;

using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Design.Patterns;


namespace Ixbera.Main.Design
{
	/// <summary>
	/// Menu whose commands all act on the current selection in Project, so it holds no selection
	/// state of its own.
	/// </summary>
	public sealed class PatternOptions : CommandMenu
	{

		/// Gets the current Project.
		public Project Project { get; }



		/// <summary>
		/// Each command property is assigned once in the constructor and added to the menu there,
		/// so the property and the menu entry refer to the same Command object.
		/// </summary>
		public ICommand SetStraightCommand { get; }

		public ICommand SetCurveCommand { get; }

		public ICommand SetFilterCommand { get; }

		public ICommand SetDownsprueCommand { get; }

		public ICommand SetEndCommand { get; }

		public ICommand SetJointCommand { get; }

		public ICommand SetSlopeCommand { get; }

		public ICommand SetFunnelCommand { get; }

		public ICommand SetFeederConeCommand { get; }

		public ICommand SetFeederVerticalCommand { get; }

		public ICommand CreateInstanceCommand { get; }



		// SET WIRE COMPONENT ------------------------------------

		public void SetStraight()
		{
			// Every edge in the layout is visited, but only those whose Gizmo is selected are
			// changed. With nothing selected the method returns without effect.
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Edge>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					// An edge with no Path yet is allowed: the null-conditional skips Destroy and
					// the new Straight pattern is still created.
					entity.Path?.Destroy();
					// The pattern class receives the workspace, the project data and the edge, and
					// builds the new component from them.
					Patterns.Straight.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		public void SetCurve()
		{
			var dial = new DialogReport("The \'Curve\' component is currently under development.");
			dial.Open();
		}


		/// <summary>
		/// Same steps as SetStraight over selected edges, creating a Filter pattern in place of any
		/// existing Path.
		/// </summary>
		public void SetFilter()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Edge>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Path?.Destroy();
					Patterns.Filter.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Same steps as SetStraight over selected edges, creating a Downsprue pattern.
		/// </summary>
		public void SetDownsprue()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Edge>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Path?.Destroy();
					Patterns.Downsprue.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Vertex counterpart of the edge methods: it filters the layout for Design.Vertex and
		/// replaces the vertex's Link rather than a Path.
		/// </summary>
		public void SetEnd()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Vertex>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					// A vertex without a Link is skipped by the null-conditional, so End is
					// created whether or not a component existed before.
					entity.Link?.Destroy();
					Patterns.End.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Replaces the Link of each selected vertex with a Joint pattern, following the same steps
		/// as SetEnd.
		/// </summary>
		public void SetJoint()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Vertex>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Link?.Destroy();
					Patterns.Joint.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Replaces the Link of each selected vertex with a Slope pattern.
		/// </summary>
		public void SetSlope()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Vertex>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Link?.Destroy();
					Patterns.Slope.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Replaces the Link of each selected vertex with a Funnel pattern.
		/// </summary>
		public void SetFunnel()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Vertex>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Link?.Destroy();
					Patterns.Funnel.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Replaces the Link of each selected vertex with a FeederCone pattern.
		/// </summary>
		public void SetFeederCone()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Vertex>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Link?.Destroy();
					Patterns.FeederCone.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


		/// <summary>
		/// Replaces the Link of each selected vertex with a FeederVertical pattern.
		/// </summary>
		public void SetFeederVertical()
		{
			foreach (var entity in (Project.Data.LayoutRoot.Filter<Design.Vertex>()))
			{
				if (entity.Gizmo.Selected)
				{
					entity.AutoAssign = false;
					entity.Link?.Destroy();
					Patterns.FeederVertical.Create(Project.Workspace, Project.Data, entity);
				}
			}
		}


        public void OnShowToolBar()
        {
        }

        public void OnHideToolBar()
        {
        }



		// NEW -------------------------------------------------


		public PatternOptions(Project project)
		{

			// Menu title, set before any command is added.
			Caption = "Patterns";

			// Set the Project.
			Project = project ?? throw new ArgumentNullException(nameof(project));

			// Every command needs the gating and feeding design feature (2). Each one
			// is added right after it is built, so the menu lists them in the order written here.
			SetStraightCommand = (new Command()
			{
				Caption = Format.Caption("Straight"),
				Description = "Sets the selected edges to have a Straight component.",
				Glyph = GlyphType.DesignPathStraight,
                Icon = Design.Patterns.Straight.Icon,
				Action = SetStraight,
				Requirements = 2,
			}); AddCommand(SetStraightCommand);

			SetCurveCommand = (new Command()
			{
				Caption = Format.Caption("Curve"),
				Description = "Sets the selected edges to have a Curve component.",
				Glyph = GlyphType.DesignPathCurve,
                Icon = Design.Patterns.Curve.Icon,
				Action = SetCurve,
				Requirements = 2,
			}); AddCommand(SetCurveCommand);

			SetFilterCommand = (new Command()
			{
				Caption = Format.Caption("Filter"),
				Description = "Sets the selected edges to have a Filter component.",
				Glyph = GlyphType.DesignPathFilter,
                Icon = Design.Patterns.Filter.Icon,
				Action = SetFilter,
				Requirements = 2,
			}); AddCommand(SetFilterCommand);

			SetDownsprueCommand = (new Command()
			{
				Caption = Format.Caption("Downsprue"),
				Description = "Sets the selected edges to have a Downsprue component.",
				Glyph = GlyphType.DesignPathDownsprue,
                Icon = Design.Patterns.Downsprue.Icon,
				Action = SetDownsprue,
				Requirements = 2,
			}); AddCommand(SetDownsprueCommand);

			// From here on, the commands act on selected vertices. The four commands above use
			// DesignPath glyphs and act on edges.
			SetEndCommand = (new Command()
			{
				Caption = Format.Caption("End"),
				Description = "Sets the selected vertices to have an End component.",
				Glyph = GlyphType.DesignLinkEnd,
                Icon = Design.Patterns.End.Icon,
				Action = SetEnd,
				Requirements = 2,
			}); AddCommand(SetEndCommand);

			SetJointCommand = (new Command()
			{
				Caption = Format.Caption("Joint"),
				Description = "Sets the selected vertices to have a Joint component.",
				Glyph = GlyphType.DesignLinkJoint,
                Icon = Design.Patterns.Joint.Icon,
				Action = SetJoint,
				Requirements = 2,
			}); AddCommand(SetJointCommand);

			SetSlopeCommand = (new Command()
			{
				Caption = Format.Caption("Slope"),
				Description = "Sets the selected vertices to have a Slope component.",
				Glyph = GlyphType.DesignLinkSlope,
                Icon = Design.Patterns.Slope.Icon,
				Action = SetSlope,
				Requirements = 2,
			}); AddCommand(SetSlopeCommand);

			SetFunnelCommand = (new Command()
			{
				Caption = Format.Caption("Funnel"),
				Description = "Sets the selected vertices to have a Funnel component.",
				Glyph = GlyphType.DesignLinkFunnel,
                Icon = Design.Patterns.Funnel.Icon,
				Action = SetFunnel,
				Requirements = 2,
			}); AddCommand(SetFunnelCommand);

			SetFeederConeCommand = (new Command()
			{
				Caption = Format.Caption("FeederCone"),
				Description = "Sets the selected vertices to have a Cone Feeder component.",
				Glyph = GlyphType.DesignFeederCone,
                Icon = Design.Patterns.FeederCone.Icon,
				Action = SetFeederCone,
				Requirements = 2,
			}); AddCommand(SetFeederConeCommand);

			// The glyph is DesignFeederSideTrapezoid, while the icon comes from FeederVertical, so
			// the two pictures come from different sources.
			SetFeederVerticalCommand = (new Command()
			{
				Caption = Format.Caption("FeederVertical"),
				Description = "Sets the selected vertices to have a Vertical Feeder component.",
				Glyph = GlyphType.DesignFeederSideTrapezoid,
                Icon = Design.Patterns.FeederVertical.Icon,
				Action = SetFeederVertical,
				Requirements = 2,
			}); AddCommand(SetFeederVerticalCommand);

		}


	}

}
