/*
 * Base for a single grid cell: it knows its row and column and the field that owns it, and it
 * saves itself as a Cell XML element. ToElement writes the Row and Column attributes and lets the
 * subclass add its own through SetAttributes. FromElement is the subclass's reverse step, which
 * the field calls when loading.
 */
using System;
using System.Xml.Linq;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// A single cell model.
    /// </summary>
    public abstract class BaseCellModel : FiniteStateMachine, IDisposable
    {
        #region Private Fields

        private Coordinates coordinates;

        #endregion Private Fields

        #region  Public Properties

        /// <summary>
        /// Returns cell coordinates.
        /// </summary>
        public Coordinates Coordinates
        {
            get { return coordinates; }
            set
            {
                coordinates = value;
                // Notifies on every set, even when the coordinates are equal.
                OnPropertyChanged("Coordinates");
            }
        }

        /// <summary>
        /// Returns the field this cell belongs to
        /// </summary>
        public BaseFieldModel Field { get; set; }

        #endregion  Public Properties

        #region Protected Constructors

        protected BaseCellModel()
        {
        }

        #endregion Protected Constructors

        #region Public Methods

        public void Dispose()
        {
            // Only drops the back-reference to the field.
            Field = null;
        }

        public virtual XElement ToElement()
        {
            var result = new XElement("Cell", new XAttribute("Row", Coordinates.Row), new XAttribute("Column", Coordinates.Column));
            SetAttributes(result);
            return result;
        }

        #endregion Public Methods

        #region Public Abstract Methods

        /// <summary>
        /// Executes the command associated with pressing this cell.
        /// </summary>
        public abstract void ExecuteCellPressedCommand();

        public abstract void FromElement(XElement element);

        #endregion Public Abstract Methods

        #region Protected Abstract Methods

        protected abstract void SetAttributes(XElement element);

        #endregion Protected Abstract Methods
    }
}
