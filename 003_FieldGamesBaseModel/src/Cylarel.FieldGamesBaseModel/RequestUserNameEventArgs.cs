/*
 * Event data holding a user name and an Entered flag; RaiseContinueEvent invokes the Continue
 * subscribers with a null sender.
 */
using System;

namespace Cylarel.FieldGamesBaseModel {
    public class RequestUserNameEventArgs : EventArgs {
        public event EventHandler<RequestUserNameEventArgs> Continue;

        public void RaiseContinueEvent () {
            Continue?.Invoke(null, this);
        }

        public bool Entered { get; set; }
        public string UserName { get; set; }


    }
}
