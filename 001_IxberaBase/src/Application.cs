/*
 * Abstract base for a process-wide application object that exposes a default coroutine clock, a
 * platform service, a feature check and an inspector panel. A derived class stores the instance
 * once through the protected Instance setter, and any code then reads it through the static
 * Instance property.
 */
using System;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Base {
    public abstract class Application {
        private static Application _Instance;

        #region Public Properties

        public abstract ICoroutineClock DefaultClock { get; }

        public abstract IPlatformService Platform { get; }

        #endregion
        #region Public Methods

        public abstract bool CheckFeature(UInt64 featureSet);

        public abstract void ShowInspectorPanel(IEntity entity);

        #endregion
        #region Cross-Cutting API

        /// <summary>
        /// Reading before any derived class has assigned it throws ApplicationException, and a
        /// second assignment also throws, so the first value stays.
        /// </summary>
        public static Application Instance {
            get {
                if (_Instance == null) {
                    throw new ApplicationException("Initialization order violation.");
                }
                return _Instance;
            }
            protected set {
                if (_Instance == null) {
                    _Instance = value;
                } else {
                    throw new ApplicationException("Application may not be initialized twice.");
                }
            }
        }

        #endregion
        #region Construction

        protected Application() {}

        #endregion
    }
}
