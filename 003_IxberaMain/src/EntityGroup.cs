/*
 * A workspace entity that yields the entities of its Subtree when enumerated, so foreach and LINQ
 * over a group visit those entities. The non-generic enumerator returns the same sequence.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ixbera.Main
{
    public class EntityGroup : WorkspaceEntity, IEnumerable<WorkspaceEntity>
    {
        #region Methods

        public IEnumerator<WorkspaceEntity> GetEnumerator()
        {
            foreach (var item in Subtree) yield return item;
        }

        #endregion

        #region Explicit interface implementations

        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

        #endregion
    }
}
