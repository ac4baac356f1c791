/*
 * Manages the model instances in the project's subdomain list and exposes each action as a
 * command. The constructor wraps every public action in a Command and registers it with
 * AddFeature; the menu toggle opens the menu dialog for this editor. Create, Replace, Remove,
 * Clear and AssignDomain run as coroutine tasks on the user interface's default clock, because
 * they wait on a dialog or yield between items. The other actions run at once. All actions work on
 * the Instance entries of Project.Data.Subdomains, and most use Sketch.Selected as the set of
 * marked instances.
 */
#region Using Directives

using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design.Instances;

#endregion

namespace Ixbera.Main.Design
{
	public class EditorInstances : EditorBase, IMenuContext
	{
#region IMenuContext Boundary

		/// <summary>
		///   Gets the basic description for this menu context.
		/// </summary>
		public string Description => "Listing of instantiated models for the current mold.";

#endregion

#region EditorBase Boundary

		protected override string GetCaption()
			=> "Instances";

		/// <summary>
		/// base.OnEnter runs first. Then every workspace view is switched to design mode, and the
		/// layout is shown only when the project's view menu is a ViewMenu.
		/// </summary>
		protected override void OnEnter()
		{
			base.OnEnter();

			foreach ( WorkspaceView view in Application.Instance.UserInterface.Views )
				view.Mode = ViewMode.Design;

			if ( this.Project.ViewMenu is ViewMenu viewMenu )
				viewMenu.ShowLayout();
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

#region EditorInstances Interface

		/// <summary>
		/// Each of these getter-only properties is set once in the constructor, in the same
		/// expression that registers it with AddFeature.
		/// </summary>
		public ICommandToggle MenuToggle { get; }
		public ICommand CreateCommand { get; }
		public ICommand ReplaceCommand { get; }
		public ICommand DuplicateCommand { get; }
		public ICommand RemoveCommand { get; }
		public ICommand ClearCommand { get; }
		public ICommand AssignDomainCommand { get; }
		public ICommand ShowAllCommand { get; }
		public ICommand ShowNoneCommand { get; }
		public ICommand MarkAllCommand { get; }
		public ICommand MarkNoneCommand { get; }
		public ICommand SortAscendingCommand { get; }
		public ICommand SortDescendingCommand { get; }

		/// <summary>
		/// Joins the bounds of all instance models; instances without a mesh add nothing, so with
		/// none the result stays AlignedBox.Empty.
		/// </summary>
		public AlignedBox FindBounds() 
		{
			AlignedBox box = AlignedBox.Empty;

			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>() )
				if ( instance.Model.Mesh != null )
					box |= AlignedBox.Transformation( instance.Model.Mesh.Bounds, instance.Model.Transform.Matrix );

			return box;
		}
		public void Create()
		{
			// CreateInstance yields on a dialog, so it is not called directly. It is wrapped in a
			// coroutine task driven by the default clock, with its method name as the task name.
			var task = new CoroutineTask( this.CreateInstance, nameof( this.CreateInstance ), Application.Instance.UserInterface.DefaultClock );
			task.Execute();
		}

		public void Replace()
		{
			var task = new CoroutineTask( this.ReplaceInstance, nameof( this.ReplaceInstance ), Application.Instance.UserInterface.DefaultClock );
			task.Execute();
		}

		/// <summary>
		/// Each marked instance is cloned onto a new origin placed, turned and scaled as its own.
		/// </summary>
		public void Duplicate()
		{
			// ToList takes a copy of the marked instances first, so the loop is not enumerating
			// the live subdomain list while clones are made.
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>().Where( x => x.Sketch.Selected ).ToList() )
			{
				var origin = Origin.Create( this.Project );
				origin.Position = instance.Origin.Position;
				origin.Rotation = instance.Origin.Rotation;
				origin.Scale = instance.Origin.Scale;
				// The clone gets the new origin, not the source instance's origin, so moving one
				// copy does not move the other.
				instance.Clone( this.Project.Workspace, this.Project.Data, origin );
			}
		}

		public void Remove()
		{
			// RemoveInstances yields once per instance, so the removal is spread over successive
			// steps of the coroutine.
			var task = new CoroutineTask( this.RemoveInstances, nameof( this.RemoveInstances ), Application.Instance.UserInterface.DefaultClock );
			task.Execute();
		}

		public void Clear()
		{
			var task = new CoroutineTask( this.ClearInstances, nameof( this.ClearInstances ), Application.Instance.UserInterface.DefaultClock );
			task.Execute();
		}

		public void AssignDomain()
		{
			// The method group this.AssignDomain resolves to the private overload that takes
			// ICoroutineExecution, since that is the one matching the task's delegate. nameof
			// gives the shared name.
			var task = new CoroutineTask( this.AssignDomain, nameof( this.AssignDomain ), Application.Instance.UserInterface.DefaultClock );
			task.Execute();
		}

		public void ShowAll()
		{
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>() )
			{
				// Model and Sketch are both set, so an instance and its marker always change
				// visibility together.
				instance.Model.Visible = true;
				instance.Sketch.Visible = true;
			}
		}

		public void ShowNone()
		{
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>() )
			{
				instance.Model.Visible = false;
				instance.Sketch.Visible = false;
			}
		}

		public void MarkAll()
		{
			// Marking only sets Sketch.Selected. This is the flag that Duplicate, Replace, Remove
			// and AssignDomain filter on.
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>() )
				instance.Sketch.Selected = true;
		}

		public void MarkNone()
		{
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>() )
				instance.Sketch.Selected = false;
		}

		/// <summary>
		/// The instances are taken out of the project list and added back in name order, after the
		/// other subdomains; the sort is stable, so equal names keep their relative order.
		/// </summary>
		public void SortAscending()
		{
			// ToList fixes the sorted order before Remove changes the list. Example: [Instance B,
			// Link L, Instance A] becomes [Link L, Instance A, Instance B].
			var list = this.Project.Data.Subdomains.Filter<Instance>().OrderBy( x => x.Name ).ToList();
			this.Project.Data.Subdomains.Remove( list );
			this.Project.Data.Subdomains.Add( list );
		}

		public void SortDescending()
		{
			// This mirrors SortAscending with the order reversed. OrderByDescending is also
			// stable, so instances with equal names keep their order.
			var list = this.Project.Data.Subdomains.Filter<Instance>().OrderByDescending( x => x.Name ).ToList();
			this.Project.Data.Subdomains.Remove( list );
			this.Project.Data.Subdomains.Add( list );
		}

		/// <summary>
		/// The user picks the model data, as for the instance options; the instance is placed on a
		/// new origin at the locator. A cancelled or empty pick creates nothing.
		/// </summary>
		private System.Collections.IEnumerator CreateInstance( ICoroutineExecution execution )
		{
			// Cast<Model> throws an InvalidCastException if any entry of Models is not a Model, so
			// every model entry must be one for the dialog to open.
			var dialog = new DialogSelectEntity( this.Project.Data.Models.Cast<Model>().Select( m => m.Data ), false );
			// The coroutine is suspended here until the dialog's Begin operation completes.
			yield return dialog.Begin( null );

			// If Selection is null, the null-conditional makes the pattern test fail, so nothing
			// is created. Only the first picked item is used.
			if ( dialog.Canceled == false && dialog.Selection?.FirstOrDefault() is IModelData model )
			{
				var origin = Origin.Create( this.Project );
				// Only the position is taken from the locator; rotation and scale keep whatever
				// Origin.Create sets.
				origin.Position = this.Workspace.Locator.Position;
				UnknownObject.Create( this.Project.Workspace, this.Project.Data, origin, model );
			}
		}

		private System.Collections.IEnumerator ReplaceInstance( ICoroutineExecution execution )
		{
			var dialog = new DialogSelectEntity( this.Project.Data.Models.Cast<Model>().Select( m => m.Data ), false );
			yield return dialog.Begin( null );

			// Every marked instance receives the same picked model data. A cancelled pick or a
			// null selection leaves all instances unchanged.
			if ( dialog.Canceled == false && dialog.Selection?.FirstOrDefault() is IModelData model )
				foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>().Where( x => x.Sketch.Selected ) )
					instance.DataProperty.Value = model;
		}

		/// <summary>
		/// Each instance is destroyed, which detaches it from the project, and its origin is kept
		/// but left without an instance.
		/// </summary>
		private System.Collections.IEnumerator RemoveInstances( ICoroutineExecution execution )
		{
			// The copy is needed because Destroy detaches each instance from the project, which
			// would change the list being filtered.
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>().Where( x => x.Sketch.Selected ).ToList() )
			{
				var origin = instance.Origin;
				instance.Destroy();
				origin.Instance = null;
				// Yielding null after each instance lets the clock advance between removals, one
				// instance per step.
				yield return null;
			}
		}

		private System.Collections.IEnumerator ClearInstances( ICoroutineExecution execution )
		{
			// This works like RemoveInstances but ignores marking, so every instance in the
			// subdomain list is destroyed.
			foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>().ToList() )
			{
				var origin = instance.Origin;
				instance.Destroy();
				origin.Instance = null;
				yield return null;
			}
		}

		/// <summary>
		/// Only the first picked entity is used; a cancelled pick changes nothing.
		/// </summary>
		private System.Collections.IEnumerator AssignDomain( ICoroutineExecution execution )
		{
			var selector = new DomainSelector();
			// The coroutine waits here until the domain selector completes.
			yield return selector.Begin();

			// If Entities is null or its first entry is not an IDomain, no instance is changed.
			if ( selector.Entities?.FirstOrDefault() is IDomain domain )
				foreach ( var instance in this.Project.Data.Subdomains.Filter<Instance>().Where( x => x.Sketch.Selected ) )
					instance.Domain = domain;
		}

		
		/// <summary>
		/// Each command's caption comes from nameof of its action passed through the Caption
		/// extension, so renaming a method also changes the caption key.
		/// </summary>
		public EditorInstances( Project project ) : base( project )
		{
			// menu toggle
			var menuToggle = new CommandToggle
			{
				Caption = this.Caption,
				Description = this.Description,
				Glyph = GlyphType.DesignComponents,
				Action = this.ShowMenuWindow
			};
			// The assignment inside the call both stores the getter-only property and registers
			// the same object as a feature.
			AddFeature( this.MenuToggle = menuToggle );

			var create = new Command
			{
				Caption = nameof( this.Create ).Caption(),
				Description = "Creates a new model instance for this discretization.",
				Glyph = GlyphType.ItemCreate,
				Action = this.Create
			};
			AddFeature( this.CreateCommand = create );

			var replace = new Command
			{
				Caption = nameof( this.Replace ).Caption(),
				Description = "Replaces the model of all marked instances with another model.",
				Glyph = GlyphType.ItemUpdate,
				Action = this.Replace
			};
			AddFeature( this.ReplaceCommand = replace );

			var duplicate = new Command
			{
				Caption = nameof( this.Duplicate ).Caption(),
				Description = "Duplicates the currently marked instances.",
				Glyph = GlyphType.ItemDuplicate,
				Action = this.Duplicate
			};
			AddFeature( this.DuplicateCommand = duplicate );

			var remove = new Command
			{
				Caption = nameof( this.Remove ).Caption(),
				Description = "Removes the currently marked instances.",
				Glyph = GlyphType.ItemRemove,
				Action = this.Remove
			};
			AddFeature( this.RemoveCommand = remove );

			var clear = new Command
			{
				Caption = nameof( this.Clear ).Caption(),
				Description = "Clears all model instances from this discretization.",
				Glyph = GlyphType.ItemClear,
				Action = this.Clear
			};
			AddFeature( this.ClearCommand = clear );

			var assignDomain = new Command
			{
				Caption = nameof( this.AssignDomain ).Caption(),
				Description = "Assigns a new domain to all marked instances.",
				Glyph = GlyphType.AnalysisDataDomain,
				Action = this.AssignDomain
			};
			AddFeature( this.AssignDomainCommand = assignDomain );

			var showAll = new Command
			{
				Caption = nameof( this.ShowAll ).Caption(),
				Description = "Makes all instances visible.",
				Glyph = GlyphType.ItemShowAll,
				Action = this.ShowAll
			};
			AddFeature( this.ShowAllCommand = showAll );

			var showNone = new Command
			{
				Caption = nameof( this.ShowNone ).Caption(),
				Description = "Makes all instances invisible.",
				Glyph = GlyphType.ItemShowNone,
				Action = this.ShowNone
			};
			AddFeature( this.ShowNoneCommand = showNone );

			var markAll = new Command
			{
				Caption = nameof( this.MarkAll ).Caption(),
				Description = "Selects all instances in the project.",
				Glyph = GlyphType.ItemMarkAll,
				Action = this.MarkAll
			};
			AddFeature( this.MarkAllCommand = markAll );

			var markNone = new Command
			{
				Caption = nameof( this.MarkNone ).Caption(),
				Description = "Deselects all instances in the project.",
				Glyph = GlyphType.ItemMarkNone,
				Action = this.MarkNone
			};
			AddFeature( this.MarkNoneCommand = markNone );

			var sortAscending = new Command
			{
				Caption = nameof( this.SortAscending ).Caption(),
				Description = "Sorts all instances by their name in ascending order.",
				Glyph = GlyphType.ItemSortAscending,
				Action = this.SortAscending
			};
			AddFeature( this.SortAscendingCommand = sortAscending );

			var sortDescending = new Command
			{
				Caption = nameof( this.SortDescending ).Caption(),
				Description = "Sorts all instances by their name in descending order.",
				Glyph = GlyphType.ItemSortDescending,
				Action = this.SortDescending
			};
			AddFeature( this.SortDescendingCommand = sortDescending );
		}

		/// <summary>
		/// The editor passes itself as the IMenuContext, so its Description supplies the dialog
		/// text.
		/// </summary>
		private void ShowMenuWindow()
		{
			Application.Instance.UserInterface.ShowMenuDialog( this );
		}
        #endregion
    }
}
