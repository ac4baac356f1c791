/*
 * Process-wide list of locked objects: Lock returns false if the object is already present, as
 * found by Equals, and otherwise adds it; Unlock removes it.
 */
using System;
using System.Collections.Generic;

namespace Ixbera.Base {
    public static class LegacyFeedbackGuard {
        private static List<Object> LockedObjects = new List<Object>();

        public static Boolean Lock(Object o) {
            if (LockedObjects.Contains(o)) {
                return false;
            }
            LockedObjects.Add(o);
            return true;
        }

        public static void Unlock(Object o) {
            LockedObjects.Remove(o);
        }
    }
}
