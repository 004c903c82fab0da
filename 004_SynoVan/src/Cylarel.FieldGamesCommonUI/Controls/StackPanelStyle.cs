namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class StackPanelStyle : ControlStyle
    {
        /// <summary>
        /// Gets or sets the direction the children are stacked in.
        /// </summary>
        public Orientation Orientation { get; set; }
    }
}
