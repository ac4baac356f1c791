/*
 * Maps Boolean to Logical and back; any Logical other than False, not only True, becomes true.
 */
using System;

namespace Ixbera.Base {
    public static class Conversion {
        public static Boolean ToBoolean(this Logical value) {
            return (value == Logical.False) ? false : true;
        }

        public static Logical ToLogical(this Boolean value) {
            return value ? Logical.True : Logical.False;
        }
    }
}
