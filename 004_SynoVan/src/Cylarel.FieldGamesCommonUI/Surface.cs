namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// The part of the canvas the game is laid out on, in sizes relative to the canvas.
    /// </summary>
    public class Surface : MeasuredObject
    {
        /// <summary>
        /// Only code in this assembly may set the parent.
        /// </summary>
        public override MeasuredObject MeasuredParent { get; internal set; }
    }
}
