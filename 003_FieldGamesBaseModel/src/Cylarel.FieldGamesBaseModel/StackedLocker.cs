/*
 * Nestable permission flag: each Allow pushes and each Disallow pops. IsAllowed is true while at
 * least one Allow is unmatched, and extra Disallow calls are ignored.
 */
using System.Collections.Generic;

namespace Cylarel.FieldGamesBaseModel {
    public class StackedLocker {
        private Stack<bool> valueStack = new Stack<bool>();

        public bool IsAllowed {
            get {
                if (valueStack.Count == 0) { return false; }
                return valueStack.Peek();
            }
        }

        public void Allow() {
            valueStack.Push(true);
        }

        public void Disallow() {
            if (valueStack.Count > 0) {
                valueStack.Pop();
            }
        }
    }
}
