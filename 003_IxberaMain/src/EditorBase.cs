/*
 * Base class for project editors. On construction each editor subscribes to the frame and input
 * events of the project workspace's root, and forwards each event to a protected virtual hook that
 * does nothing unless a subclass overrides it. OnShowMenu makes the editor the project's active
 * one: it calls OnExit on the previous editor, then OnEnter on this one, then OnShow. OnHideMenu
 * only calls OnHide. Root events reach every editor built on the same root, active or not, and the
 * subscriptions last until OnDestroy removes them.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Graphics;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public abstract class EditorBase : Entity
    {
        #region Properties

        /// <summary>
        /// Subclasses supply the caption, and Caption calls this on every read, so the value is
        /// never cached.
        /// </summary>
        protected abstract String GetCaption();
        public String Caption => this.GetCaption();

        public Project Project { get; }
        public ProjectWorkspace Workspace { get; }

        /// <summary>
        /// True only while the project's ActiveEditor is this editor.
        /// </summary>
        public Boolean Active => Project.ActiveEditor == this;

        #endregion

        #region Methods

        private void SubscribeRootEvents(WorkspaceRoot root)
        {
            root.FrameArrange += this.HandleFrameArrange;
            root.FrameRender += this.HandleFrameRender;

            root.KeyPressed += this.HandleKeyPressed;
            root.KeyHeld += this.HandleKeyHeld;
            root.KeyReleased += this.HandleKeyReleased;

            root.MouseButtonPressed += this.HandleMouseButtonPressed;
            root.MouseButtonHeld += this.HandleMouseButtonHeld;
            root.MouseButtonReleased += this.HandleMouseButtonReleased;
            root.MouseCursorMoved += this.HandleMouseCursorMoved;
            root.MouseWheelMoved += this.HandleMouseWheelMoved;
        }

        /// <summary>
        /// Must remove the same ten handlers that SubscribeRootEvents adds. Otherwise the root
        /// keeps delegates to this editor after it is destroyed and keeps calling its hooks.
        /// </summary>
        private void UnsubscribeRootEvents(WorkspaceRoot root)
        {
            root.FrameArrange -= this.HandleFrameArrange;
            root.FrameRender -= this.HandleFrameRender;

            root.KeyPressed -= this.HandleKeyPressed;
            root.KeyHeld -= this.HandleKeyHeld;
            root.KeyReleased -= this.HandleKeyReleased;

            root.MouseButtonPressed -= this.HandleMouseButtonPressed;
            root.MouseButtonHeld -= this.HandleMouseButtonHeld;
            root.MouseButtonReleased -= this.HandleMouseButtonReleased;
            root.MouseCursorMoved -= this.HandleMouseCursorMoved;
            root.MouseWheelMoved -= this.HandleMouseWheelMoved;
        }

        /// <summary>
        /// The order matters. The previous editor gets OnExit while it is still ActiveEditor, then
        /// this editor is set and gets OnEnter, then OnShow. If this editor was already active, it
        /// receives OnExit and OnEnter again.
        /// </summary>
        public void OnShowMenu()
        {
            if (Project.ActiveEditor != null)
            {
                Project.ActiveEditor.OnExit();
            }
            Project.ActiveEditor = this;
            Project.ActiveEditor.OnEnter();
            this.OnShow();
        }

        public void OnHideMenu()
        {
            this.OnHide();
        }

        /// <summary>
        /// These empty hooks are called by the private handlers below. Each hook gets the event
        /// args unchanged, and the sender is dropped.
        /// </summary>
        protected virtual void OnFrameArrange(FrameArrangeEventArgs e) { }
        protected virtual void OnFrameRender(FrameRenderEventArgs e) { }
        protected virtual void OnKeyPressed(KeyboardEventArgs e) { }
        protected virtual void OnKeyHeld(KeyboardEventArgs e) { }
        protected virtual void OnKeyReleased(KeyboardEventArgs e) { }
        protected virtual void OnMouseButtonPressed(MouseButtonEventArgs e) { }
        protected virtual void OnMouseButtonHeld(MouseButtonEventArgs e) { }
        protected virtual void OnMouseButtonReleased(MouseButtonEventArgs e) { }
        protected virtual void OnMouseCursorMoved(MouseCursorEventArgs e) { }
        protected virtual void OnMouseWheelMoved(MouseWheelEventArgs e) { }

        protected virtual void OnEnter() { }
        protected virtual void OnExit() { }
        protected virtual void OnShow() { }
        protected virtual void OnHide() { }

        private void HandleFrameArrange(Object sender, FrameArrangeEventArgs e)
        {
            this.OnFrameArrange(e);
        }

        private void HandleFrameRender(Object sender, FrameRenderEventArgs e)
        {
            this.OnFrameRender(e);
        }


        private void HandleKeyPressed(Object sender, KeyboardEventArgs e)
        {
            this.OnKeyPressed(e);
        }

        private void HandleKeyHeld(Object sender, KeyboardEventArgs e)
        {
            this.OnKeyHeld(e);
        }

        private void HandleKeyReleased(Object sender, KeyboardEventArgs e)
        {
            this.OnKeyReleased(e);
        }

        private void HandleMouseButtonPressed(Object sender, MouseButtonEventArgs e)
        {
            this.OnMouseButtonPressed(e);
        }

        private void HandleMouseButtonHeld(Object sender, MouseButtonEventArgs e)
        {
            this.OnMouseButtonHeld(e);
        }

        private void HandleMouseButtonReleased(Object sender, MouseButtonEventArgs e)
        {
            this.OnMouseButtonReleased(e);
        }

        private void HandleMouseCursorMoved(Object sender, MouseCursorEventArgs e)
        {
            this.OnMouseCursorMoved(e);
        }

        private void HandleMouseWheelMoved(Object sender, MouseWheelEventArgs e)
        {
            this.OnMouseWheelMoved(e);
        }

        #endregion

        #region Object model

        /// <summary>
        /// The id comes from Base.UniqueId.CreateFromPRNG. The project must not be null, because
        /// project.Workspace is read at once. The root is read from the stored Workspace both here
        /// and again in OnDestroy.
        /// </summary>
        public EditorBase(Project project) : base(Base.UniqueId.CreateFromPRNG())
        {
            this.Project = project;
            this.Workspace = project.Workspace;
            this.SubscribeRootEvents(this.Workspace.Root);
        }

        /// <summary>
        /// Unsubscribes before base.OnDestroy runs, so root events stop reaching the hooks before
        /// the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            this.UnsubscribeRootEvents(this.Workspace.Root);
            base.OnDestroy();
        }

        #endregion
    }
}
