/*
 * Immutable event data carrying the previous and the new value of type T.
 */
using System;

namespace Cylarel.FieldGamesBaseModel {
    public class ValueChangedEventArgs<T> : EventArgs {
        public ValueChangedEventArgs(T oldValue, T newValue) {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
        public T NewValue {
            get;
        }

        public T OldValue {
            get;
        }
    }
}
