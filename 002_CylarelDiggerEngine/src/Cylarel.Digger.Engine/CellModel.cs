/*
 * A grid cell whose only data is a CellState, written to and read from a State attribute on an XML
 * element; cells start as Earth and count as empty when they are Empty or Nest.
 */
using System;
using System.Xml.Linq;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class CellModel : BaseRouteCellModel
    {
        private CellState state = CellState.Empty;

        public CellModel()
        {
            State = CellState.Earth;
        }

        public override bool IsEmpty
        {
            get
            {
                return State == CellState.Empty || State == CellState.Nest;
            }
        }

        public CellState State
        {
            get
            {
                return state;
            }

            set
            {
                // Raises the State change on every assignment, even when the value is unchanged.
                state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public override void ExecuteCellPressedCommand()
        {
        }

        public override void FromElement(XElement element)
        {
            BeginBatch();
            // Parses the attribute by enum name; a missing attribute throws on .Value, and an
            // unknown name makes Enum.Parse throw.
            State = (CellState)Enum.Parse(typeof(CellState), element.Attribute(nameof(State)).Value);
            EndBatch();
            // Raised again after EndBatch, so listeners see the loaded value once the batch
            // closes.
            OnPropertyChanged(nameof(State));
        }

        protected override void SetAttributes(XElement element)
        {
            element.SetAttributeValue(nameof(State), State);
        }
    }
}
