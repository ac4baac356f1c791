/*
 * Keeps an observable list of message items in step with the messages that the builders of the
 * project's patterns and profiles currently hold. UpdateItems first drops each item whose source
 * no longer carries a message with the same Id, then adds an item for each pattern or profile
 * message whose Id is not yet listed. Each new item gets a viewing direction and a box of extents
 * 50 around its vertex, edge or profile position. The constructor registers a menu toggle that
 * opens a menu dialog for this editor, and a command that restarts the project updater's update
 * task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Design.Patterns;
using Ixbera.Main.Graphics;
using Ixbera.Main.Input;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// A mode of editing featuring warnings and failure messages.
    /// </summary>
    public class EditorMessages : EditorBase, IMenuContext
    {
        /// <summary>
        /// Returns the description of this editing mode.
        /// </summary>
        public string Description
        {
            get { return "Warnings and failure messages with regard to the casting system design."; }
        }
        /// <summary>
        /// Returns the items in this list.
        /// </summary>
        public ObservableCollection<MessageListItem> Items { get; }
        /// <summary>
        /// Returns the features available for the command menu.
        /// </summary>
        public ICommandToggle MenuToggle { get; }

        /// <summary>
        /// Returns the commands available for this editor.
        /// </summary>
        public ICommand RestartUpdateTaskCommand { get; }

        /// <summary>
        /// Updates the the items of messages.
        /// </summary>
        public void UpdateItems()
        {
            // Removals are gathered first and applied after the loop, because removing from Items
            // while enumerating it would invalidate the enumerator.
            var itemsToRemove = new List<MessageListItem>();
            foreach (var item in this.Items)
            {
                // An item stays only when its source's builder still holds a message with the same
                // Id. Items whose source is neither a Pattern nor a Profile, or whose builder is
                // null, fall through and are removed.
                if (item.Source is Pattern pattern)
                {
                    if (pattern.Builder != null)
                    {
                        var message = pattern.Builder.Message;
                        if (message != null && item.Data.Id == message.Id)
                        {
                            // item is valid.
                            continue;
                        }
                    }
                }
                else if (item.Source is Profile profile)
                {
                    if (profile.Builder != null)
                    {
                        var message = profile.Builder.Message;
                        if (message != null && item.Data.Id == message.Id)
                        {
                            // item is valid.
                            continue;
                        }
                    }
                }
                // item is not valid.
                itemsToRemove.Add(item);
            }
            foreach (var itemToRemove in itemsToRemove)
            {
                Items.Remove(itemToRemove);
            }

            // add messages of patterns
            foreach (var pattern in this.Project.Data.Subdomains.Filter<Pattern>())
            {
                // Only Link and Path patterns get an item, so a message on any other pattern type
                // is never listed. The Id check keeps a message from being added twice across
                // repeated calls.
                if (pattern.Builder.Message is IMessage message)
                {
                    // Add if not added.
                    if (Items.Count(item => item.Data.Id == message.Id) == 0)
                    {
                        if (pattern is Link link)
                        {
                            // A Link is shown at its vertex, while a Path is shown at the center
                            // of its edge.
                            Items.Add(new MessageListItem(message, pattern, message.Text,
                                FindDirection(link.Vertex), FindBounds(link.Vertex)));
                        }
                        else if (pattern is Patterns.Path path)
                        {
                            Items.Add(new MessageListItem(message, pattern, message.Text,
                                FindDirection(path.Edge), FindBounds(path.Edge)));
                        }
                    }
                }
            }

            // add messages of profiles
            foreach (Profile profile in this.Project.Data.Profiles)
            {
                // Profiles follow the same add-once-by-Id rule as patterns.
                if (profile.Builder.Message is IMessage message)
                {
                    // Add if not added.
                    if (Items.Count(item => item.Data.Id == message.Id) == 0)
                    {
                        Items.Add(new MessageListItem(message, profile, message.Text,
                            FindDirection(profile), FindBounds(profile)));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the caption of this editor.
        /// </summary>
        protected override string GetCaption()
        {
            return "Messages";
        }

        /// <summary>
        /// Vertices and edges use a fixed negative-X direction; only profiles derive a direction
        /// from their geometry.
        /// </summary>
        Real3 FindDirection(Vertex vertex)
        {
            return Real3.NegativeX3;
        }
        Real3 FindDirection(Edge edge)
        {
            return Real3.NegativeX3;
        }
        /// <summary>
        /// Aims from the profile position toward the farther end of its path's edge; on equal
        /// distances the head is chosen. Example: n = (1,0,0) with up = (0,0,1) gives u = (0,1,0)
        /// and v = (0,0,1), so the result is (2,0,-1) normalized, about (0.894, 0, -0.447), tilted
        /// away from v.
        /// </summary>
        Real3 FindDirection(Profile profile)
        {
            var t = profile.Data.Position;
            var c = Real3.Zero;
            if (Function.Distance(t, profile.Path.Edge.Head.Position) < Function.Distance(t, profile.Path.Edge.Tail.Position))
            {
                c = profile.Path.Edge.Tail.Position;
            }
            else
            {
                c = profile.Path.Edge.Head.Position;
            }
            var n = (c - t).Normalized;
            var v = Workspace.Basis.Upward;
            var u = Function.ProductCross(v, n);
            // When n is nearly parallel to up, the cross product is near zero within 1e-06, so the
            // rightward basis vector is used instead of building a perpendicular from u.
            if (Function.IsApproxZero(u, 1e-06))
            {
                v = Workspace.Basis.Rightward;
            }
            else
            {
                // Crossing twice gives a v perpendicular to n that lies in the plane of n and the
                // upward vector.
                v = Function.ProductCross(n, u);
            }
            return (2 * n - v).Normalized;
        }

        /// <summary>
        /// Every box is centered on the item's location with extents of 50 on each axis.
        /// </summary>
        AlignedBox FindBounds(Vertex vertex)
        {
            return AlignedBox.FromCenterExtents(vertex.Position, Real3.One * 50.0);
        }
        AlignedBox FindBounds(Edge edge)
        {
            return AlignedBox.FromCenterExtents(edge.Center, Real3.One * 50.0);
        }
        AlignedBox FindBounds(Profile profile)
        {
            return AlignedBox.FromCenterExtents(profile.Data.Position, Real3.One * 50.0);
        }


        /// <summary>
        /// These overrides only forward to the base class and add no behavior of their own.
        /// </summary>
        protected override void OnFrameArrange(FrameArrangeEventArgs e)
        {
            base.OnFrameArrange(e);
        }
        protected override void OnFrameRender(FrameRenderEventArgs e)
        {
            base.OnFrameRender(e);
        }

        protected override void OnKeyPressed(KeyboardEventArgs e)
        {
            base.OnKeyPressed(e);
        }
        protected override void OnKeyHeld(KeyboardEventArgs e)
        {
            base.OnKeyHeld(e);
        }
        protected override void OnKeyReleased(KeyboardEventArgs e)
        {
            base.OnKeyReleased(e);
        }
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);
        }
        protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
            base.OnMouseButtonHeld(e);
        }
        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);
        }
        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);
        }
        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            base.OnMouseWheelMoved(e);
        }
        protected override void OnEnter()
        {
            base.OnEnter();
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

        /// <summary>
        /// Creates an editing mode.
        /// </summary>
        /// <param name="project">
        /// The parent project.
        /// </param>
        public EditorMessages(Project project)
            : base(project)
        {
            // menu

            var m = new CommandToggle()
            {
                Caption = this.Caption,
                Description = this.Description,
                Glyph = GlyphType.DialogReport,
                Action = new CommandAction(() => { ShowMenu(); })
            };
            // The toggle is both exposed through MenuToggle and registered as a feature; its
            // action opens the menu dialog.
            MenuToggle = m;
            AddFeature(m);

            // Items is created here, before any call to UpdateItems, which enumerates it directly.
            Items = new ObservableCollection<MessageListItem>();


            // The command's action is bound to the updater of the project passed to the
            // constructor.
            var c = new Command()
            {
                Caption = Format.Caption("RestartUpdateTask"),
                Glyph = GlyphType.ButtonRepeat,
                Action = new CommandAction(this.Project.Updater.RestartUpdateTask)
            };
            RestartUpdateTaskCommand = c; AddFeature(c);
        }

        void ShowMenu()
        {
            // This editor is passed as the dialog's menu context.
            Application.Instance.UserInterface.ShowMenuDialog(this);
        }
    }
}
