/*
 * Event data whose RaiseContinueEvent invokes the Continue subscribers with a null sender.
 */
using System;

namespace Cylarel.FieldGamesBaseModel {
    public class WaitForUiOperationCompleteEventArgs : EventArgs {
        public event EventHandler<WaitForUiOperationCompleteEventArgs> Continue;

        public void RaiseContinueEvent () {
            Continue?.Invoke(null, this);
        }
    }
}
