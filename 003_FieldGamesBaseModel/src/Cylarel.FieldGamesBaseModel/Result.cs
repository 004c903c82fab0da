/*
 * A name and score pair serialized as a data contract; CompareTo orders by Score and treats any
 * non-Result argument as equal.
 */
using System;
using System.Runtime.Serialization;

namespace Cylarel.FieldGamesBaseModel {
    [DataContract]
    public class Result : IComparable {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int Score { get; set; }
        public int CompareTo(object obj) {
            var other = obj as Result;
            if (other == null) {
                return 0;
            }
            return this.Score.CompareTo(other.Score);
        }
    }
}
