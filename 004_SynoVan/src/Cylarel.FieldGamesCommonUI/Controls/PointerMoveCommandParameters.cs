/*
 * Carries the pointer's current and previous positions for a move command; receivers subtract them
 * to get the movement.
 */
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class PointerMoveCommandParameters
    {
        public Vector2 Location { get; set; }

        public Vector2 PreviousLocation { get; set; }
    }
}
