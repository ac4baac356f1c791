/*
 * Set of values backed by a HashSet: Set adds and ignores duplicates, Unset removes and ignores
 * absent values, and Contains tests membership by the type's default equality.
 */
using System;
using System.Collections.Generic;

namespace Ixbera.Base {
    public sealed class Flags<TEnumeration> {
        private HashSet<TEnumeration> _values;

        public Boolean Contains(TEnumeration value) {
            return _values.Contains(value);
        }

        public void Set(TEnumeration value) {
            _values.Add(value);
        }

        public void Unset(TEnumeration value) {
            _values.Remove(value);
        }

        public Flags() {
            _values = new HashSet<TEnumeration>();
        }
    }
}
