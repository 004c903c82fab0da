/*
 * Holds a panel's docking edge and derives the panel's orientation from it.
 */
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI
{
    public class DockedPanelStyle : ControlStyle
    {
        Dock docking;

        public Dock Dock
        {
            get
            {
                return this.docking;
            }

            // OnDockingChanged runs on every assignment, even when the value is unchanged.
            set
            {
                this.docking = value;
                this.OnDockingChanged();
            }
        }

        /// <summary>
        /// Left and Right give Vertical; Top, Bottom and any other Dock value give Horizontal.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                if (this.Dock == Dock.Left || this.Dock == Dock.Right)
                {
                    return Orientation.Vertical;
                }
                else
                {
                    return Orientation.Horizontal;
                }
            }
        }

        protected virtual void OnDockingChanged()
        {

        }
    }
}
