/*
 * Presents an entity list as a table feature: columns are kept in step with the list, and entities
 * are added through a creator or a selector that runs as a coroutine. The constructor subscribes
 * to the model's item changes, which make every column re-read the model, and to its own property
 * changes. Push is routed to the push-action update, and Removing, Constructor and Selector are
 * routed to the command update. Create and Select only start coroutines, and the model changes
 * when the coroutine resumes after the creator's or selector's Begin result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
    public sealed class EntityTableView : Feature
    {
        #region Fields

        /// <summary>
        /// Called with an entity to open it; by default it shows the entity in the application's
        /// inspector panel.
        /// </summary>
        private Action<IEntity> _Push;

        /// <summary>
        /// True by default; when false, Clear leaves the model untouched.
        /// </summary>
        private bool _Removing;

        private EntityCreator _Constructor;

        private EntitySelector _Selector;

        #endregion

        #region Properties

        private IEntityList Model { get; }

        public ObservableCollection<EntityTableColumn> Columns { get; }

        public bool Removing
        {
            get { return _Removing; }
            set { Set(ref _Removing, value, nameof(Removing)); }
        }

        public EntityCreator Constructor
        {
            get { return _Constructor; }
            set { Set(ref _Constructor, value, nameof(Constructor)); }
        }

        public EntitySelector Selector
        {
            get { return _Selector; }
            set { Set(ref _Selector, value, nameof(Selector)); }
        }

        public Action<IEntity> Push
        {
            get { return _Push; }
            set { Set(ref _Push, value, nameof(Push)); }
        }

        #endregion

        #region Operations

        public void AddColumn(EntityTableColumn column)
        {
            // The column reads the model's items before it joins Columns, so it has current data
            // as soon as it appears; later item changes reach it through HandleModelItemsChanged.
            column.UpdateItems(Model);
            Columns.Add(column);
        }

        public void Create()
        {
            Coroutine.Run(new CoroutineFunction(CreateCoroutine), nameof(CreateCoroutine));
        }

        public void Select()
        {
            Coroutine.Run(new CoroutineFunction(SelectCoroutine), nameof(SelectCoroutine));
        }

        public void Remove()
        {
        }

        public void Clear()
        {
            if (Removing)
                Model.Clear();
        }

        #endregion

        #region Updating

        private void CreateItems()
        {
        }

        private void UpdatePushAction()
        {
        }

        private void UpdateCommands()
        {
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Yields the creator's Begin result to the coroutine runner, then adds the creator's
        /// entity if it produced one. Constructor is read again after resumption, so a creator
        /// swapped in meanwhile is the one whose Entity is used. The model must also implement
        /// IListViewModel&lt;IEntity&gt;, or the cast throws.
        /// </summary>
        private IEnumerator CreateCoroutine(ICoroutineExecution execution)
        {
            if (Constructor != null)
            {
                yield return Constructor.Begin();

                if (Constructor.Entity != null)
                    ((IListViewModel<IEntity>)Model).Add(Constructor.Entity);
            }
        }

        private IEnumerator SelectCoroutine(ICoroutineExecution execution)
        {
            if (Selector != null)
            {
                yield return Selector.Begin();

                // Null entries in the selection are skipped; each other entity is appended in
                // order, raising one item change per add.
                foreach (IEntity entity in Selector.Entities)
                    if (entity != null)
                        ((IListViewModel<IEntity>)Model).Add(entity);
            }
        }

        #endregion

        #region Event Handling

        private void HandleModelItemsChanged(object sender, ListItemsChangedArgs e)
        {
            foreach (EntityTableColumn column in Columns)
                column.UpdateItems(Model);
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Push))
            {
                UpdatePushAction();
                return;
            }

            if (e.PropertyName == nameof(Removing))
            {
                UpdateCommands();
                return;
            }

            if (e.PropertyName == nameof(Constructor))
            {
                UpdateCommands();
                return;
            }

            if (e.PropertyName == nameof(Selector))
                UpdateCommands();
        }

        #endregion

        #region Construction

        public EntityTableView(IEntityList model)
        {
            // Fields are written directly rather than through the properties, so no
            // PropertyChanged is raised before the handlers below are attached.
            _Push = (IEntity entity) => { Application.Instance.ShowInspectorPanel(entity); };
            _Removing = true;
            _Constructor = null;
            _Selector = null;

            Model = model;
            Columns = new ObservableCollection<EntityTableColumn>();

            CreateItems();
            UpdateCommands();

            Model.ItemsChanged += HandleModelItemsChanged;
            PropertyChanged += HandlePropertyChanged;
        }

        #endregion
    }
}
