/*
 * Re-entrancy flag: TryEnter succeeds only while not entered and marks it entered, and Exit clears
 * it. Each successful TryEnter needs a matching Exit.
 */
using System;

namespace Ixbera.Base {
    public sealed class FeedbackGuard {
        private Boolean _Semaphore;

        public Boolean TryEnter() {
            if (!_Semaphore) {
                _Semaphore = true;
                return true;
            }
            return false;
        }

        public void Exit() {
            _Semaphore = false;
        }

        public FeedbackGuard() {
            _Semaphore = false;
        }
    }
}
