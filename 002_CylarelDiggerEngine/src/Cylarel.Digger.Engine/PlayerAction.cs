/*
 * Player input commands: four move directions, clearing the movement direction, and firing.
 */
namespace Cylarel.Digger.Engine
{
    public enum PlayerAction
    {
        ClearMovememtDirection,
        Fire,
        MoveDown,
        MoveLeft,
        MoveRight,
        MoveUp,
    }
}
