namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// The part of the surface left to the game field by the docked panels, in sizes relative to the canvas.
    /// </summary>
    public class Viewport : MeasuredObject
    {
        /// <summary>
        /// Only code in this assembly may set the parent.
        /// </summary>
        public override MeasuredObject MeasuredParent { get; internal set; }
    }
}
