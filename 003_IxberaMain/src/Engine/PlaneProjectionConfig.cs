/*
 * Holds an on/off switch and a list of plane entities as features of a PresentableEntity. The list
 * is wrapped in an EntityListView whose creator builds a new PlaneEntity, and Planes reads that
 * list filtered to PlaneEntity items.
 */
using System.Collections;
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Engine
{
    public sealed class PlaneProjectionConfig : PresentableEntity
    {
        #region Public Properties

        public bool Enabled
        {
            get { return EnabledProperty.Boolean; }
            set { EnabledProperty.Boolean = value; }
        }

        public IEnumerable<PlaneEntity> Planes
        {
            // Filters by type, so entries of any other entity type in the list are skipped.
            get { return PlaneList.Filter<PlaneEntity>(); }
        }

        public IPropertyLogical EnabledProperty { get; }

        public IEntityList PlaneList { get; }

        public EntityListView PlaneListView { get; }

        #endregion Public Properties

        #region Public Constructors

        public PlaneProjectionConfig() : base(UniqueId.CreateFromPRNG())
        {
            {
                var feature = new PropertyLogical() { Caption = Format.Caption("Enabled"), Boolean = false };
                AddFeature(feature);
                EnabledProperty = feature;
            }

            {
                PlaneList = new EntityList();
                AddFeature(PlaneListView = new EntityListView(PlaneList));
                PlaneListView.Creator = new PlaneConstructor();
            }
        }

        #endregion Public Constructors

        #region Classes

        /// <summary>
        /// Its routine does no waiting. On the first advance of the iterator it assigns a new
        /// PlaneEntity and ends, so Entity stays null until the routine is first advanced.
        /// </summary>
        private class PlaneConstructor : EntityCreator
        {
            #region Public Properties

            public override IEntity Entity { get; protected set; }

            #endregion Public Properties

            #region Public Methods

            public override IEnumerator ConstructionRoutine(ICoroutineExecution execution)
            {
                Entity = new PlaneEntity();
                yield break;
            }

            #endregion Public Methods
        }

        #endregion Classes
    }
}
