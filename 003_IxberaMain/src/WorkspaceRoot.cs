using Ixbera.Main.Graphics;
using Ixbera.Main.Input;

using System;
using Ixbera.Main;

namespace Ixbera.Main;

/// <summary>
/// An entity representing the root of the entity tree. This cannot be removed by user.
/// </summary>
public sealed class WorkspaceRoot : WorkspaceEntity
{
   private ProjectWorkspace _workspace;

   /// <summary>
   /// Each event keeps its own private delegate field, so only the Forward methods below can raise
   /// the events; subscribers can add and remove handlers but never invoke them.
   /// </summary>
   private FrameArrangeEventHandler       _frameArrange;
   private FrameRenderEventHandler        _frameRender;

   private KeyboardEventHandler           _keyPressed;
   private KeyboardEventHandler           _keyHeld;
   private KeyboardEventHandler           _keyReleased;

   private MouseButtonEventHandler        _mouseButtonPressed;
   private MouseButtonEventHandler        _mouseButtonHeld;
   private MouseButtonEventHandler        _mouseButtonReleased;

   private MouseCursorEventHandler        _mouseCursorMoved;
   private MouseWheelEventHandler         _mouseWheelMoved;

   private SelectionChangedEventHandler   _selectionChanged;

   private TreeChangedEventHandler        _treeChanged;

   /// <summary>
   /// Occurs when the main workspace of the application needs to be arranged. Allows an entity to set
   /// visibility, opacity, and animation parameters of itself.
   /// </summary>
   public event FrameArrangeEventHandler FrameArrange
   {
      // Adding the same handler twice makes it run twice per forwarded event; removing it once
      // takes off only one of the copies.
      add
      {
         _frameArrange += value;
      }

      remove
      {
         // Removing a handler that was never added leaves the field unchanged and does not throw.
         _frameArrange -= value;
      }
   }

   /// <summary>
   /// Occurs when the main workspace of the application needs to be rendered.
   /// </summary>
   public event FrameRenderEventHandler FrameRender
   {
      add
      {
         _frameRender += value;
      }

      remove
      {
         _frameRender -= value;
      }
   }

   /// <summary>
   /// Occurs when a keyboard key has been pressed in the main workspace of the application.
   /// </summary>
   public event KeyboardEventHandler KeyPressed
   {
      add
      {
         _keyPressed += value;
      }

      remove
      {
         _keyPressed -= value;
      }
   }

   /// <summary>
   /// Occurs when a keyboard key is held in the main workspace of the application.
   /// </summary>
   public event KeyboardEventHandler KeyHeld
   {
      add
      {
         _keyHeld += value;
      }

      remove
      {
         _keyHeld -= value;
      }
   }

   /// <summary>
   /// Occurs when a keyboard key has been released in the main workspace of the application.
   /// </summary>
   public event KeyboardEventHandler KeyReleased
   {
      add
      {
         _keyReleased += value;
      }

      remove
      {
         _keyReleased -= value;
      }
   }

   /// <summary>
   /// Occurs when a mouse button has been pressed in the main workspace of the application.
   /// </summary>
   public event MouseButtonEventHandler MouseButtonPressed
   {
      add
      {
         _mouseButtonPressed += value;
      }

      remove
      {
         _mouseButtonPressed -= value;
      }
   }

   /// <summary>
   /// Occurs when a mouse button is held in the main workspace of the application.
   /// </summary>
   public event MouseButtonEventHandler MouseButtonHeld
   {
      add
      {
         _mouseButtonHeld += value;
      }

      remove
      {
         _mouseButtonHeld -= value;
      }
   }

   /// <summary>
   /// Occurs when a mouse button has been released in the main workspace of the application.
   /// </summary>
   public event MouseButtonEventHandler MouseButtonReleased
   {
      add
      {
         _mouseButtonReleased += value;
      }

      remove
      {
         _mouseButtonReleased -= value;
      }
   }

   /// <summary>
   /// Occurs when the mouse cursor has been moved in the main workspace of the application.
   /// </summary>
   public event MouseCursorEventHandler MouseCursorMoved
   {
      add
      {
         _mouseCursorMoved += value;
      }

      remove
      {
         _mouseCursorMoved -= value;
      }
   }

   /// <summary>
   /// Occurs when the mouse wheel is rolled in the main workspace of the application.
   /// </summary>
   public event MouseWheelEventHandler MouseWheelMoved
   {
      add
      {
         _mouseWheelMoved += value;
      }

      remove
      {
         _mouseWheelMoved -= value;
      }
   }

   /// <summary>
   /// Occurs when the selected entity of the project has changed.
   /// </summary>
   public event SelectionChangedEventHandler SelectionChanged
   {
      add
      {
         _selectionChanged += value;
      }

      remove
      {
         _selectionChanged -= value;
      }
   }

   /// <summary>
   /// Occurs when the entity tree has changed.
   /// </summary>
   public event TreeChangedEventHandler TreeChanged
   {
      add
      {
         _treeChanged += value;
      }

      remove
      {
         _treeChanged -= value;
      }
   }

   /// <summary>
   /// Gets the project workspace in which this entity is used.
   /// </summary>
   /// <value>The project workspace in which this entity is used.</value>
   public override ProjectWorkspace Workspace
   {
      // Overridden because the root is the top of the tree and has no parent to take its workspace
      // from; it returns the instance given to the constructor.
      get
      {
         return _workspace;
      }
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="FrameArrange"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardFrameArrangeEvent(FrameArrangeEventArgs e)
   {
      // The null-conditional call reads the field once, so with no subscribers nothing happens,
      // and a handler removed during the call still receives this event.
      _frameArrange?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="FrameRender"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardFrameRenderEvent(FrameRenderEventArgs e)
   {
      // Subscribers run synchronously in the order they were added; an exception from one stops
      // the rest and reaches the caller.
      _frameRender?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="KeyPressed"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardKeyPressedEvent(KeyboardEventArgs e)
   {
      // The sender is always this root, never the original source of the input, so handlers
      // compare against the root rather than the control that received the key.
      _keyPressed?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="KeyHeld"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardKeyHeldEvent(KeyboardEventArgs e)
   {
      _keyHeld?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="KeyReleased"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardKeyReleasedEvent(KeyboardEventArgs e)
   {
      _keyReleased?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="MouseButtonPressed"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardMouseButtonPressedEvent(MouseButtonEventArgs e)
   {
      _mouseButtonPressed?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="MouseButtonHeld"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardMouseButtonHeldEvent(MouseButtonEventArgs e)
   {
      _mouseButtonHeld?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="MouseButtonReleased"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardMouseButtonReleasedEvent(MouseButtonEventArgs e)
   {
      _mouseButtonReleased?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="MouseCursorMoved"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardMouseCursorMovedEvent(MouseCursorEventArgs e)
   {
      // The same argument object goes to every subscriber in turn, so a change one handler makes
      // to it is seen by the handlers after it.
      _mouseCursorMoved?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="MouseWheelMoved"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardMouseWheelMovedEvent(MouseWheelEventArgs e)
   {
      _mouseWheelMoved?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="SelectionChanged"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardSelectionChangedEvent(SelectionChangedEventArgs e)
   {
      // Selection and tree changes pass through the root like input events, so an entity
      // subscribes here rather than to the project directly.
      _selectionChanged?.Invoke(this, e);
   }

   /// <summary>
   /// Forwards the object passed to the <see cref="TreeChanged"/> event.
   /// </summary>
   /// <param name="e">The object that needs to be forwarded, i. e. e.</param>
   public void ForwardTreeChangedEvent(TreeChangedEventArgs e)
   {
      _treeChanged?.Invoke(this, e);
   }

   public WorkspaceRoot(ProjectWorkspace workspace)
   {
      // A null workspace is rejected here because Workspace has no setter and this field is never
      // assigned again, so the root could never reach its project.
      _workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
      // Every root gets the same fixed name, so the name alone does not tell two workspaces' roots
      // apart.
      this.Name = "Root";
   }
}
