#region Using Directives

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Design.Patterns;
using Ixbera.Base.Text;

#endregion

namespace Ixbera.Main.Design
{
	/// <summary>
	/// Editor panel for the basic mold settings; owns the selection filter, the margin percentage
	/// and the command that rewrites the mold bounds from the placed subdomains.
	/// </summary>
	public class EditorBasics : EditorBase, IMenuContext
	{
#region IMenuContext Boundary

		/// <summary>
		///   Gets the basic description for this menu context.
		/// </summary>
		public string Description => "Settings for the current mold and simulation setup.";

#endregion

#region EditorBase Boundary

		protected override string GetCaption()
			=> "Basic Settings";

		protected override void OnEnter()
		{
			base.OnEnter();

			// Every workspace view is switched to design mode on entry, so the bounds are shown
			// against the layout rather than a simulation view.
			foreach ( WorkspaceView view in Application.Instance.UserInterface.Views )
				view.Mode = ViewMode.Design;

			// Bounds are shown only when the project's view menu is the concrete ViewMenu type;
			// otherwise entering the editor leaves the view menu alone.
			if ( this.Project.ViewMenu is ViewMenu viewMenu )
				viewMenu.ShowBounds();
		}

		protected override void OnExit()
		{
			base.OnExit();
		}

		protected override void OnShow()
		{
			base.OnShow();
		}

		protected override void OnHide()
		{
			base.OnHide();
		}

#endregion

#region EditorBasics Interface

		/// <summary>
		///   Gets or sets whether the boundiung box dimensions are to be calculated from the selected objects only.
		/// </summary>
		public bool SelectionOnly
		{
			get { return SelectionOnlyProperty.Boolean; }
			set { SelectionOnlyProperty.Boolean = value; }
		}

		/// <summary>
		///   Gets or sets the margin for the bounding box as a percentage of it's diagonal length.
		/// </summary>
		public double Margin
		{
			get { return MarginProperty.Value; }
			set { MarginProperty.Value = value; }
		}

		public ICommandToggle MenuToggle { get; }
		public IPropertyLogical SelectionOnlyProperty { get; }
		public IPropertyReal MarginProperty { get; }
		public ICommand UpdateDimensionsCommand { get; }

		/// <summary>
		/// Replaces the global mold bounds in one assignment. With no matching subdomains the box
		/// passed on is AlignedBox.Empty, so the margin is applied to an empty box.
		/// </summary>
		public void UpdateDimensions() 
		{
			// determine bounding box
			var bounds = this.FindBounds(this.SelectionOnly);

			// add margin around the bounds
			var delta = bounds.Diagonal * this.Margin / 100.0;
			// The same absolute offset goes on every axis, taken from the diagonal: with a
			// diagonal of 200 and a margin of 10 %, delta is 20, so each face moves out by 20.
			var lower = bounds.Min - Real3.One * delta;
			var upper = bounds.Max + Real3.One * delta;
			
			// update box dimensions
			this.Project.Data.Globals.MoldBounds = AlignedBox.FromLimits( lower, upper );
        }

		/// <summary>
		///   Finds the accumulated bounds of all patterns (nodes, paths, mesh) in the currently active discretization or diagram.
		/// </summary>
		/// <param name="selectionOnly">
		///   Defines whether only the selected instances are to be considered.
		/// </param>
		public AlignedBox FindBounds( bool selectionOnly )
		{
			// The result starts empty and is widened by union, so the order of the subdomains does
			// not change the result.
			AlignedBox box = AlignedBox.Empty;
			foreach ( var entity in this.Project.Data.Subdomains ) 
			{
				if (entity is Instance instance )
				{
					// With selectionOnly set, each kind is filtered by its own gizmo: instances by
					// their origin, links by their vertex, paths by their edge.
					if ( selectionOnly && !(instance.Origin.Gizmo.Selected ) )
						continue;

					// An instance without data has no mesh to measure and adds nothing to the box.
					if ( instance.Data == null )
						continue;

					// create model-to-world transformation
					var pos = instance.Origin.Position + instance.Data.Translation;
					// The origin and instance data are combined by adding positions and
					// multiplying rotations and scales before one affine matrix is built from
					// them.
					var rot = instance.Origin.Rotation * instance.Data.Rotation;
					var scale = instance.Origin.Scale * instance.Data.Scale;
					var affine = Real4x4.AffineTransformation( scale, rot, pos );
					
					// update bounding box
					box |= AlignedBox.Transformation( instance.Data.Mesh.Bounds, affine );
				}
				else if ( entity is Link link )
				{
					// Links and paths use their model's own transform. A model without a mesh adds
					// an empty box, so it never widens the result.
					if ( selectionOnly && !link.Vertex.Gizmo.Selected )
						continue;

					// update model bounds to model space
					box |= AlignedBox.Transformation( link.Model.Mesh?.Bounds ?? AlignedBox.Empty, link.Model.Transform.Matrix );
				}
				else if ( entity is Path path )
				{
					if ( selectionOnly && !path.Edge.Gizmo.Selected )
						continue;

					// update model bounds to model space
					box |= AlignedBox.Transformation( path.Model.Mesh?.Bounds ?? AlignedBox.Empty, path.Model.Transform.Matrix );
				}
			}
			return box;
		}

		/// <summary>
		/// Registers the menu toggle, the two properties and the update command as features.
		/// SelectionOnly starts false and Margin starts at 10 % with one decimal shown.
		/// </summary>
		public EditorBasics( Project project ) : base( project )
		{
			// menu toggle
			var menuToggle = new CommandToggle
			{
				Caption = this.Caption,
				Description = this.Description,
				Glyph = GlyphType.DesignEditorBasics,
				Action = this.ShowMenuWindow
			};
			AddFeature( this.MenuToggle = menuToggle );

			var selectionOnlyProperty = new PropertyLogical
			{
				Caption = "SelectionOnly".Caption(),
				Boolean = false
			};
			AddFeature( this.SelectionOnlyProperty = selectionOnlyProperty );

			var margin = new PropertyReal
			{
				Caption = "Margin".Caption(),
				Precision = 1,
				Value = 10.0,
				Unit = "%"
			};
			AddFeature( this.MarginProperty = margin );

			var command = new Command
			{
				Caption = "UpdateDimensions".Caption(),
				Action = this.UpdateDimensions,
				Glyph = GlyphType.BoundsAdjust
			};
			AddFeature( this.UpdateDimensionsCommand = command );
		}

		private void ShowMenuWindow()
		{
			Application.Instance.UserInterface.ShowMenuDialog( this );
		}
        #endregion
    }
}
