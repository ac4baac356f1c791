/*
 * Base for input adapters that do their work once per clock tick: a handler on Clock.Tick calls
 * the subclass's Update, and SubscribeEvents and UnsubscribeEvents add and remove that handler.
 * Window and Clock are set once in the constructor and reject null. This class never subscribes
 * itself, so a subclass must call SubscribeEvents before Update runs.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.View.Controls;

namespace Ixbera.View.Binding
{
    public abstract class InputAdapter
    {
        public Window Window { get; }
        public ICoroutineClock Clock { get; }

        protected abstract void Update();

        protected virtual void SubscribeEvents()
        {
            Clock.Tick += HandleClockTick;
        }

        protected virtual void UnsubscribeEvents()
        {
            Clock.Tick -= HandleClockTick;
        }

        /// <summary>
        /// Walks up the visual tree from child and returns the nearest EditorViewport, which may be
        /// child itself. It returns null for a null child or when the root is passed without a
        /// match. GetParent throws for objects that are not Visual or Visual3D; such an exception
        /// is logged and also gives null.
        /// </summary>
        protected EditorViewport FindParentViewport(DependencyObject child)
        {
            EditorViewport viewport = null;

            try
            {
                if (child == null)
                {
                    viewport = null;
                }
                else
                {
                    DependencyObject item = child;
                    while (item != null)
                    {
                        if (item is EditorViewport found)
                        {
                            viewport = found;
                            break;
                        }

                        item = VisualTreeHelper.GetParent(item);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);

                viewport = null;
            }

            return viewport;
        }

        private void HandleClockTick(object sender, CoroutineClockTickArgs e)
        {
            Update();
        }

        public InputAdapter(Window window, ICoroutineClock clock)
        {
            Window = window ?? throw new ArgumentNullException(nameof(window));
            Clock = clock ?? throw new ArgumentNullException(nameof(clock));
        }
    }
}
