/*
 * Keeps the Name of two view models equal in both directions while active, with an optional
 * logical toggle property switching it on and off. Each side's PropertyChanged goes to one handler
 * that copies the changed side's name to the other. A FeedbackGuard stops the copy from echoing
 * back through the other side's notification. Turning it on copies Source's name onto Target, so
 * Source wins at start; Dispose or the finalizer unhooks all handlers.
 */
using System;
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
    public sealed class NameSync : IDisposable
    {
        #region Properties

        private IViewModel Target { get; set; }

        private IViewModel Source { get; set; }

        private bool _Active;

        public bool Active
        {
            get { return _Active; }
            set
            {
                // The flag is stored before the copy, so the Target notification raised by the
                // copy already sees the sync as active.
                _Active = value;

                if (_Active)
                    Target.Name = Source.Name;
            }
        }

        private IPropertyLogical Toggle { get; set; }

        private FeedbackGuard Guard { get; }

        #endregion

        #region Clearing

        public void Dispose()
        {
            ClearReferences(true);
        }

        /// <summary>
        /// Also runs from the finalizer; it skips Target and Source when they were already cleared
        /// or never set.
        /// </summary>
        private void ClearReferences(bool disposing)
        {
            // Deactivating first stops any copying while handlers are removed; setting it false
            // touches neither Target nor Source, so it also works after they are cleared.
            Active = false;

            if (Target != null)
            {
                Target.PropertyChanged -= HandleEntityPropertyChanged;
                Target = null;
            }

            if (Source != null)
            {
                Source.PropertyChanged -= HandleEntityPropertyChanged;
                Source = null;
            }

            if (Toggle != null)
            {
                Toggle.ValueChanged -= HandleToggleValueChanged;
                Toggle = null;
            }

            if (disposing)
                GC.SuppressFinalize(this);
        }

        #endregion

        #region Event Handling

        private void HandleEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TryEnter fails while a copy is in progress, so the notification raised by writing
            // the other side's Name is ignored instead of bouncing back.
            if (Guard.TryEnter())
            {
                if (Active && e.PropertyName == "Name")
                {
                    if (ReferenceEquals(sender, Target))
                        Source.Name = Target.Name;
                    else if (ReferenceEquals(sender, Source))
                        Target.Name = Source.Name;
                }

                Guard.Exit();
            }
        }

        private void HandleToggleValueChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // The new state is read from the toggle itself rather than from the event arguments.
            Active = Toggle.Boolean;
        }

        #endregion

        #region Construction

        public NameSync(IViewModel target, IViewModel source, IPropertyLogical toggle = null)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (ReferenceEquals(target, source))
                throw new ArgumentException("Arguments 'target' and 'source' may not reference the same entity.");

            Target = target;
            Source = source;
            Toggle = toggle;

            if (Toggle != null)
                Toggle.ValueChanged += HandleToggleValueChanged;

            // The guard must exist before the handlers are attached, because the Active assignment
            // below writes Target.Name and triggers them.
            Guard = new FeedbackGuard();

            Target.PropertyChanged += HandleEntityPropertyChanged;

            Source.PropertyChanged += HandleEntityPropertyChanged;

            Active = Toggle == null || Toggle.Boolean;
        }

        ~NameSync()
        {
            ClearReferences(false);
        }

        #endregion
    }
}
