/*
 * Bindable model of one result bar, with a title, user name, value, maximum and state. Each
 * property set raises a change notification, and the bar can be written to and read from a
 * ResultBar XML element.
 */
using System;
using System.Xml.Linq;

namespace Cylarel.FieldGamesBaseModel {
    public class ResultBarModel : ViewModelBase {
        private int max;
        /// <summary>
        /// Also raises a change for Value, so anything that depends on both properties is re-read
        /// when only the maximum changes.
        /// </summary>
        public int Max {
            get { return max; }
            set {
                max = value;
                this.OnPropertyChanged("Max");
                this.OnPropertyChanged("Value");
            }
        }

        private ResultBarState state;
        public ResultBarState State {
            get { return this.state; }
            set {
                this.state = value;
                this.OnPropertyChanged("State");
            }
        }

        private string title;
        public string Title {
            get { return this.title; }
            set {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        private string userName;
        public string UserName {
            get { return this.userName; }
            set {
                this.userName = value;
                this.OnPropertyChanged("UserName");
            }
        }

        private int value;
        public int Value {
            get { return this.value; }
            set {
                this.value = value;
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Reads State, UserName and Value from attributes; a null element changes nothing. State
        /// and Value must be present and parseable, or Enum.Parse and Int32.Parse throw, while a
        /// missing UserName gives null.
        /// </summary>
        public void FromElement(XElement elt) {
            if (elt != null) {
                this.State = (ResultBarState)Enum.Parse(typeof(ResultBarState), elt.Attribute("State").Value);
                this.UserName = elt.Attribute("UserName")?.Value;
                this.Value = Int32.Parse(elt.Attribute("Value")?.Value);
            }
        }

        /// <summary>
        /// Null Title and UserName are written as empty strings, and State is written by its enum
        /// name, which Enum.Parse reads back.
        /// </summary>
        public XElement ToElement() {
            return new XElement("ResultBar",
                new XAttribute("State", this.State),
                new XAttribute("Title", this.Title ?? ""),
                new XAttribute("UserName", this.UserName ?? ""),
                new XAttribute("Value", this.Value));
        }
    }
}
