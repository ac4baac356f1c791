/*
 * Holds a reference to an entity and offers three commands to change it: create one through the
 * Creator, pick one through the Selector, or clear it. Each command's action starts a coroutine
 * that assigns Value once the creator or selector has finished. Every Value change refreshes Type
 * to the referenced entity's runtime type, and changes to Editable, Creator, Selector or Unlinking
 * recompute which commands are visible.
 */
using System;
using System.Collections;

using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
    /// <summary>Property interface for entity references.</summary>
    public sealed class PropertyEntity : Property<IEntity>, IPropertyEntity
    {
        #region Private Properties

        /// <summary>
        /// Runtime type of the current Value, or null when nothing is referenced; kept in step by
        /// HandleValueChanged.
        /// </summary>
        private Type             _Type;
        private EntityPresenter  _Presentation;
        private EntityCreator    _Creator;
        private EntitySelector   _Selector;
        private bool             _Unlinking;

        #endregion

        #region Public Properties

        public Type Type
        {
            get => _Type;
            set => Set(ref _Type, value); 
        }

        public EntityPresenter Presentation
        {
            get => _Presentation;
            set => Set(ref _Presentation, value);
        }

        #endregion

        #region ICommands

        public ICommand CreateCommand { get; }

        public ICommand SelectCommand { get; }

        public ICommand UnlinkCommand { get; }

        #endregion

        #region Public Properties / ICommands

        public EntityCreator Creator
        {
            get => _Creator;
            set => Set(ref _Creator, value); 
        }

        public EntitySelector Selector
        {
            get => _Selector;
            set => Set(ref _Selector, value); 
        }

        public bool Unlinking
        {
            get => _Unlinking;
            set => Set(ref _Unlinking, value); 
        } 

        #endregion

        #region Public Methods

        public void Create()
        {
            Coroutine.Run(CreateRoutine, nameof(CreateRoutine));
        }

        public void Select()
        {
            Coroutine.Run(SelectRoutine, nameof(SelectRoutine));
        }

        public void Unlink()
        {
            Coroutine.Run(UnlinkRoutine, nameof(UnlinkRoutine));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Create needs a Creator, Select a Selector and Unlink the Unlinking flag, and all three
        /// also need Editable. This dereferences all three commands, so it can only run after the
        /// constructor has built them.
        /// </summary>
        private void UpdateCommands()
        {
            CreateCommand.Visible = Editable && Creator  != null;
            SelectCommand.Visible = Editable && Selector != null;
            UnlinkCommand.Visible = Editable && Unlinking;
        }

        private IEnumerator CreateRoutine(ICoroutineExecution execution)
        {
            if (Creator != null)
            {
                // The object from Begin is yielded to the coroutine runner, and Creator.Entity is
                // read only when the routine resumes; a null Entity leaves Value unchanged.
                yield return Creator.Begin();

                if (Creator.Entity != null)
                {
                    Value = Creator.Entity;
                }
            }
        }

        private IEnumerator SelectRoutine(ICoroutineExecution execution)
        {
            if (Selector != null)
            {
                yield return Selector.Begin();

                // Value is assigned once per non-null entity, so the last one wins: for [A, null,
                // B] Value is set to A and then to B. An empty or all-null result leaves Value as
                // it was.
                foreach (var entity in Selector.Entities)
                {
                    if (entity != null)
                    {
                        Value = entity;
                    }
                }
            }
        }

        private IEnumerator UnlinkRoutine(ICoroutineExecution execution)
        {
            Value = null;
            
            yield return null;
        }

        #endregion

        #region Event Handlers

        private void HandleValueChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            // Null-conditional, so clearing the reference sets Type to null.
            Type = Value?.GetType();
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Editable":
                    UpdateCommands();
                    break;

                case "Creator":
                    UpdateCommands();
                    break;

                case "Selector":
                    UpdateCommands();
                    break;

                case "Unlinking":
                    UpdateCommands();
                    break;
            }
        }

        #endregion

        /// <summary>Initializes a new instance of the PropertyEntity class.</summary>
        public PropertyEntity()
        {
            // Fields are written directly rather than through Set; the default presenter is Link,
            // with no creator, no selector and unlinking off.
            _Type         = null;
            _Presentation = EntityPresenter.Link;
            _Creator      = null;
            _Selector     = null;
            _Unlinking    = false;

            // Each command's Action is the matching public method, which only starts a coroutine.
            CreateCommand = new Command
            {
                Caption     = Text.Format.Caption("Create"),
                Description = "Creates a new entity to be referenced.",
                Glyph       = GlyphType.EntityCreate,
                Action      = Create
            };
            SelectCommand = new Command
            {
                Caption     = Text.Format.Caption("Select"),
                Description = "Selects an existing entity to be referenced.",
                Glyph       = GlyphType.EntitySelect,
                Action      = Select
            };
            UnlinkCommand = new Command
            {
                Caption     = Text.Format.Caption("Unlink"),
                Description = "Unlinks the currently referenced entity.",
                Glyph       = GlyphType.EntityClear,
                Action      = Unlink
            };

            // Refresh the command visibility.
            UpdateCommands();

            // Assign the value changed handler.
            ValueChanged += HandleValueChanged;

            // Assign the property changed handler.
            PropertyChanged += HandlePropertyChanged;
        }
    }
}
