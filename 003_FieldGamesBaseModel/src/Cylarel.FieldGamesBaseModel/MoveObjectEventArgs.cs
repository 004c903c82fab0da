/*
 * Event data giving a move's origin coordinates and its direction.
 */
using System;

namespace Cylarel.FieldGamesBaseModel {
    public class MoveObjectEventArgs : EventArgs {

        public Coordinates Direction { get; set; }
        public Coordinates Origin { get; set; }
    }

}
