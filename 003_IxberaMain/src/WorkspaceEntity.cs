using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;

using Ixbera.Main.Input;
using Ixbera.Main.Binding;
using Ixbera.Main.Graphics;


namespace Ixbera.Main
{
	/// <summary>
	/// Base for elements that can be contained in a <see cref="ProjectWorkspace"/>.
	/// </summary>
	public abstract class WorkspaceEntity : PresentableEntity
	{
		private readonly ObservableCollection<WorkspaceEntity> _children = new ObservableCollection<WorkspaceEntity>();


		/// <summary>
		/// An entity with no parent has no workspace. Overrides at the root of a tree supply the
		/// actual workspace.
		/// </summary>
		public virtual ProjectWorkspace Workspace => Parent?.Workspace;


		public WorkspaceEntity Parent
		{
			get { return (WorkspaceEntity)ParentProperty.Value; }
			set { ParentProperty.Value = value; }
		}


		public ObservableCollection<WorkspaceEntity> Children => _children;


		/// <summary>
		/// Enumerates all children and their descendants recursively in depth-first order.
		/// </summary>
		public IEnumerable<WorkspaceEntity> Subtree
		{
			get
			{
				foreach (var child in Children)
				{
					yield return child;

					// Recursion is lazy, so changing Children of any node while the sequence is
					// being enumerated fails on that node's collection.
					foreach (var c in child.Subtree)
					{
						yield return c;
					}
				}
			}
		}


		public WorkspaceTransform Transform => TransformProperty.Value as WorkspaceTransform;


		public bool Active
		{
			get { return ActiveProperty.Boolean; }
			set { ActiveProperty.Boolean = value; }
		}


		public bool Selected
		{
			get { return SelectedProperty.Boolean; }
			set { SelectedProperty.Boolean = value; }
		}


		#region Properties

		public PropertyEntity ParentProperty { get; }

		public PropertyEntity TransformProperty { get; }

		public PropertyLogical ActiveProperty { get; }

		public PropertyLogical SelectedProperty { get; }

		#endregion


		#region Event callbacks

		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.FrameArrange"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnFrameArrange(FrameArrangeEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.FrameRender"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnFrameRender(FrameRenderEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.KeyPressed"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnKeyPressed(KeyboardEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.KeyHeld"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnKeyHeld(KeyboardEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.KeyReleased"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnKeyReleased(KeyboardEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.MouseButtonPressed"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.MouseButtonHeld"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnMouseButtonHeld(MouseButtonEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.MouseButtonReleased"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.MouseCursorMoved"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.MouseWheelMoved"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnMouseWheelMoved(MouseWheelEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.SelectionChanged"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
		{
		}


		/// <summary>
		/// Called when a <see cref="WorkspaceRoot.TreeChanged"/> event is raised by a
		/// containing <see cref="WorkspaceRoot"/>.
		/// </summary>
		/// 
		/// <param name="e">Event arguments.</param>
		protected virtual void OnTreeChanged(TreeChangedEventArgs e)
		{
		}

		#endregion


		#region Event handling

		private void SubscribePropertyEvents()
		{
			ParentProperty.ValueChanged += HandleParentPropertyChanged;
			ActiveProperty.ValueChanged += HandleActivePropertyChanged;
			SelectedProperty.ValueChanged += HandleSelectedPropertyChanged;
		}


		private void UnsubscribePropertyEvents()
		{
			ParentProperty.ValueChanged -= HandleParentPropertyChanged;
			ActiveProperty.ValueChanged -= HandleActivePropertyChanged;
			SelectedProperty.ValueChanged -= HandleSelectedPropertyChanged;
		}


		private void SubscribeRootEvents(WorkspaceRoot root)
		{
			root.FrameArrange         += HandleFrameArrange;
			root.FrameRender          += HandleFrameRender;
			root.KeyPressed           += HandleKeyPressed;
			root.KeyHeld              += HandleKeyHeld;
			root.KeyReleased          += HandleKeyReleased;
			root.MouseButtonPressed   += HandleMouseButtonPressed;
			root.MouseButtonHeld      += HandleMouseButtonHeld;
			root.MouseButtonReleased  += HandleMouseButtonReleased;
			root.MouseCursorMoved     += HandleMouseCursorMoved;
			root.MouseWheelMoved      += HandleMouseWheelMoved;
			root.SelectionChanged     += HandleSelectionChanged;
			root.TreeChanged          += HandleTreeChanged;
		}


		private void UnsubscribeRootEvents(WorkspaceRoot root)
		{
			root.FrameArrange         -= HandleFrameArrange;
			root.FrameRender          -= HandleFrameRender;
			root.KeyPressed           -= HandleKeyPressed;
			root.KeyHeld              -= HandleKeyHeld;
			root.KeyReleased          -= HandleKeyReleased;
			root.MouseButtonPressed   -= HandleMouseButtonPressed;
			root.MouseButtonHeld      -= HandleMouseButtonHeld;
			root.MouseButtonReleased  -= HandleMouseButtonReleased;
			root.MouseCursorMoved     -= HandleMouseCursorMoved;
			root.MouseWheelMoved      -= HandleMouseWheelMoved;
			root.SelectionChanged     -= HandleSelectionChanged;
			root.TreeChanged          -= HandleTreeChanged;
		}


		/// <summary>
		/// Attach an entity to a <see cref="ProjectWorkspace"/>.
		/// </summary>
		/// 
		/// <param name="entity">Entity to attach.</param>
		/// <param name="workspace">Attachment target workspace.</param>
		private static void Attach(WorkspaceEntity entity, ProjectWorkspace workspace)
		{
			// Subscribes before forwarding the Attach event, so the entity receives its own attach
			// notification. Parents are handled before children, so a child is attached only after
			// its parent.
			entity.SubscribeRootEvents(workspace.Root);
			workspace.Root.ForwardTreeChangedEvent(
				new TreeChangedEventArgs(
					TreeChangedAction.Attach,
					entity,
					workspace));
			
			foreach (var child in entity.Children)
			{
				Attach(child, workspace);
			}
		}


		/// <summary>
		/// Detach an entity from a <see cref="ProjectWorkspace"/>.
		/// </summary>
		/// 
		/// <param name="entity">Entity to detach.</param>
		/// <param name="workspace">Detachment source workspace.</param>
		private static void Detach(WorkspaceEntity entity, ProjectWorkspace workspace)
		{
			// Children are detached first and the entity last, the reverse of Attach. The entity
			// unsubscribes only after forwarding Detach, so it still receives its own detach
			// notification.
			foreach (var child in entity.Children)
			{
				Detach(child, workspace);
			}

			workspace.Root.ForwardTreeChangedEvent(
				new TreeChangedEventArgs(
					TreeChangedAction.Detach,
					entity,
					workspace));
			entity.UnsubscribeRootEvents(workspace.Root);
		}


		/// <summary>
		/// Relocate an entity within a <see cref="ProjectWorkspace"/>.
		/// </summary>
		/// 
		/// <param name="entity">Entity to relocate.</param>
		/// <param name="workspace">Relocation destination workspace.</param>
		private static void Relocate(WorkspaceEntity entity, ProjectWorkspace workspace)
		{
			// Raised parent first, then children. The subscriptions stay as they are because the
			// workspace, and so its root, does not change.
			workspace.Root.ForwardTreeChangedEvent(
				new TreeChangedEventArgs(
					TreeChangedAction.Relocate,
					entity,
					workspace));

			foreach (var child in entity.Children)
			{
				Relocate(child, workspace);
			}
		}


		private void HandleFrameArrange(object sender, FrameArrangeEventArgs e)
		{
			OnFrameArrange(e);
		}


		private void HandleFrameRender(object sender, FrameRenderEventArgs e)
		{
			OnFrameRender(e);
		}


		private void HandleKeyPressed(object sender, KeyboardEventArgs e)
		{
			OnKeyPressed(e);
		}


		private void HandleKeyHeld(object sender, KeyboardEventArgs e)
		{
			OnKeyHeld(e);
		}


		private void HandleKeyReleased(object sender, KeyboardEventArgs e)
		{
			OnKeyReleased(e);
		}


		private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
		{
			OnMouseButtonPressed(e);
		}


		private void HandleMouseButtonHeld(object sender, MouseButtonEventArgs e)
		{
			OnMouseButtonHeld(e);
		}


		private void HandleMouseButtonReleased(object sender, MouseButtonEventArgs e)
		{
			OnMouseButtonReleased(e);
		}


		private void HandleMouseCursorMoved(object sender, MouseCursorEventArgs e)
		{
			OnMouseCursorMoved(e);
		}


		private void HandleMouseWheelMoved(object sender, MouseWheelEventArgs e)
		{
			OnMouseWheelMoved(e);
		}


		private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OnSelectionChanged(e);
		}


		private void HandleTreeChanged(object sender, TreeChangedEventArgs e)
		{
			OnTreeChanged(e);
		}


		#region Properties

		private void HandleParentPropertyChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			var prev = e.PreviousValue as WorkspaceEntity;
			var curr = e.CurrentValue as WorkspaceEntity;

			// Keeps the parent's Children collection in step with Parent. It must run before the
			// workspace lookups below, which read the new parent chain.
			prev?.Children.Remove(this);
			curr?.Children.Add(this);

			// The transform depends on the parent, so it is refreshed before any tree event is
			// forwarded to listeners.
			Transform.Update();

			// The workspaces are read from the parents rather than from this entity. Workspace now
			// resolves through the new parent, so the old workspace could not be reached through
			// this entity anymore.
			var prevWorkspace = prev?.Workspace;
			var currWorkspace = curr?.Workspace;

			var prevAssigned = prevWorkspace != null;
			var currAssigned = currWorkspace != null;

			// A move inside one workspace only relocates, so the subscriptions are kept and no
			// Detach or Attach pair is raised.
			if (currAssigned && prevAssigned && prevWorkspace == currWorkspace)
			{
				Relocate(this, currWorkspace);
				return;
			}

			// Detach must come before Attach when moving between workspaces, so the handlers on
			// the old root are removed before new ones are added. Without a workspace on either
			// side, no tree event is raised.
			if (prevAssigned)
			{
				Detach(this, prevWorkspace);
			}

			if (currAssigned)
			{
				Attach(this, currWorkspace);
			}
		}


		private void HandleActivePropertyChanged(object sender, ValueChangedArgs<Logical> e)
		{
			// Forwarded only when the entity is inside a workspace. Otherwise the change is silent
			// and nothing is replayed on a later attach.
			if (Active == true)
			{
				Workspace?.Root.ForwardSelectionChangedEvent(
					new SelectionChangedEventArgs(
						SelectionChangedAction.Activate,
						this));
			}
			else
			{
				Workspace?.Root.ForwardSelectionChangedEvent(
					new SelectionChangedEventArgs(
						SelectionChangedAction.Deactivate,
						this));
			}
		}


		private void HandleSelectedPropertyChanged(object sender, ValueChangedArgs<Logical> e)
		{
			// Like activation, select and deselect notifications are dropped while the entity is
			// outside a workspace.
			if (Selected == true)
			{
				Workspace?.Root.ForwardSelectionChangedEvent(
					new SelectionChangedEventArgs(
						SelectionChangedAction.Select,
						this));
			}
			else
			{
				Workspace?.Root.ForwardSelectionChangedEvent(
					new SelectionChangedEventArgs(
						SelectionChangedAction.Deselect,
						this));
			}
		}

		#endregion

		#endregion

		#region Lifecycle

		public WorkspaceEntity() :
			base(UniqueId.CreateFromPRNG())
		{
			// Property initialization

			ParentProperty = new PropertyEntity()
			{
				Caption      = "Parent",
				Value        = null,
				Presentation = EntityPresenter.Link
			};
			AddFeature(ParentProperty);

			// Each entity owns its own transform, and the property is not mutable. Transform is
			// therefore non-null for the handlers that call Transform.Update.
			TransformProperty = new PropertyEntity()
			{
				Caption      = "Transform",
				Value        = new WorkspaceTransform(this),
				Presentation = EntityPresenter.Panel,
				Mutable      = false
			};
			AddFeature(TransformProperty);

			ActiveProperty = new PropertyLogical()
			{
				Caption = "Active",
				Value   = Logical.False
			};
			AddFeature(ActiveProperty);

			SelectedProperty = new PropertyLogical()
			{
				Caption = "Selected",
				Value   = Logical.False
			};
			AddFeature(SelectedProperty);


			// Event subscription

			SubscribePropertyEvents();
		}

		#endregion
	}
}
