using System;
using System.Collections.Generic;

namespace Ixbera.Interop.Common
{
    /// <summary>
    /// Maps native type names to factories and native instance handles to weakly held wrappers, so
    /// a native object has at most one live wrapper.
    /// </summary>
    public static class SharedTypeRegistry
    {
        public delegate SharedObject FactoryMethod(IntPtr nativeInstanceHandle);

        /// <summary>
        /// Every read and write of both dictionaries happens under this lock.
        /// </summary>
        private static object _ThreadSync;
        private static Dictionary<string, FactoryMethod> Factories { get; }
        private static Dictionary<IntPtr, WeakReference<SharedObject>> Instances { get; }

        static SharedTypeRegistry()
        {
            _ThreadSync = new object();
            Factories = new Dictionary<string, FactoryMethod>();
            Instances = new Dictionary<IntPtr, WeakReference<SharedObject>>();
        }

        /// <summary>
        /// Dictionary.Add throws if the same native type name is registered twice.
        /// </summary>
        internal static void RegisterFactory(string nativeInstanceType, FactoryMethod factoryMethod)
        {
            lock (_ThreadSync)
                Factories.Add(nativeInstanceType, factoryMethod);
        }
        /// <summary>
        /// Keyed by the derived instance handle, which is the same key CreateReference looks up.
        /// </summary>
        internal static void RegisterInstance(SharedObject instance)
        {
            lock (_ThreadSync)
                Instances.Add(SharedObject.FindDerivedHandle(instance.NativeHandle), new WeakReference<SharedObject>(instance));
        }
        internal static void UnregisterInstance(SharedObject instance)
        {
            lock (_ThreadSync)
                Instances.Remove(SharedObject.FindDerivedHandle(instance.NativeHandle));
        }

        /// <summary>
        /// An expired weak reference is removed first; then a new wrapper is made, which registers
        /// itself through the SharedObject constructor.
        /// </summary>
        public static SharedObject CreateReference(string nativeTypename, IntPtr nativeHandle)
        {
            lock (_ThreadSync)
            {
                // Retrieve a cached instance of this object if applicable
                if (Instances.TryGetValue(nativeHandle, out WeakReference<SharedObject> reference))
                {
                    // Check whether the object has already expired
                    if (reference.TryGetTarget(out SharedObject alreadyInstanciated))
                    {
                        // Return the already instanciated object
                        return alreadyInstanciated;
                    }
                    else
                    {
                        // Remove the expired reference from memory
                        Instances.Remove(nativeHandle);
                    }
                }

                // Instanciate the sharde object with the same type as on the
                //  native end using our type resolution factory
                if (Factories.TryGetValue(nativeTypename, out FactoryMethod factoryMethod))
                {
                    // The factory runs inside the lock; this works because the lock is reentrant
                    // on the same thread, which RegisterInstance relies on.
                    return factoryMethod(nativeHandle);
                }

                // If it is not registered through our factory type
                //  resolution framework, return nothing
                return null;
            }
        }
    }
}
