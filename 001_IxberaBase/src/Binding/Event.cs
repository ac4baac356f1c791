/*
 * Multicast event carrying an entity: only EventHandler<IEntity> handlers are stored, any other
 * handler type passed to Subscribe or Unsubscribe is ignored, and Raise does nothing without
 * subscribers.
 */
using System;

namespace Ixbera.Base.Binding
{
    public class Event : Feature, IEvent
    {
        #region Events

        private EventHandler<IEntity> _Handler;

        #endregion

        #region IEvent

        public void Subscribe<THandler>(THandler handler)
        {
            if (handler is EventHandler<IEntity> specific)
                _Handler += specific;
        }

        public void Unsubscribe<THandler>(THandler handler)
        {
            if (handler is EventHandler<IEntity> specific)
                _Handler -= specific;
        }

        public void Raise(object sender, IEntity argument)
        {
            _Handler?.Invoke(sender, argument);
        }

        #endregion
    }
}
